// Stand-in for Unity's object model: UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour (engine not available outside Unity).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string m_Name;
        internal bool m_Destroyed;

        public virtual string name { get => m_Name; set => m_Name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.m_Destroyed, bn = b is null || b.m_Destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o is null) && !o.m_Destroyed;

        public override bool Equals(object o) => o is Object x ? ReferenceEquals(this, x) : o == null && m_Destroyed;

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Uses the short type name; Unity prints the full one, as in Cube
        /// (UnityEngine.GameObject).
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!(obj is null))
            {
                Host.ScheduleDestroy(obj, t);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null)
            {
                return;
            }
            if (!(go.transform.parent is null))
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.keep = true;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        static Object Clone(Object original, Transform parent)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null)
            {
                // Any other object gets a shallow member copy that shares its arrays, lists and
                // nested objects with the original, where Unity copies their serialised data.
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<Component>();
            GameObject root;
            Host.suspend++;
            try
            {
                root = CloneTree(src, map, pairs);
                foreach (Component c in pairs)
                {
                    Serial.CopyFields(c, map[c], map);
                }
                root.name = src.name + "(Clone)";
                if (parent is null)
                {
                    root.transform.localPosition = src.transform.position;
                    root.transform.localRotation = src.transform.rotation;
                }
                else
                {
                    root.transform.SetParent(parent, false);
                }
            }
            finally
            {
                Host.suspend--;
            }
            Host.Refresh(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject g, Dictionary<Object, Object> map, List<Component> pairs)
        {
            var c = new GameObject(g.name) { tag = g.tag };
            c.active = g.active;
            map[g] = c;
            map[g.transform] = c.transform;
            c.transform.CopyFrom(g.transform);
            foreach (Component comp in g.components)
            {
                if (comp is Transform)
                {
                    continue;
                }
                var n = (Component)Activator.CreateInstance(comp.GetType(), true);
                c.Attach(n);
                map[comp] = n;
                pairs.Add(comp);
            }
            foreach (Transform child in g.transform.children)
            {
                CloneTree(child.gameObject, map, pairs).transform.SetParent(c.transform, false);
            }
            return c;
        }
    }

    // Copies serialised fields as Unity's Instantiate does.
    static class Serial
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(All))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
                    {
                        f.SetValue(to, Copy(f.GetValue(from), map, depth));
                    }
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            // Arrays of arrays and lists of lists pass this check and are copied, though Unity's
            // serializer skips such nested collections.
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            if (t.Namespace == "UnityEngine" && t.IsValueType)
            {
                return true;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                // A null field stays null in the copy, where Unity's serializer gives a field of a
                // serializable class a new instance.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object m) ? m : o;
                case string _:
                    return v;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        na.SetValue(Copy(a.GetValue(i), map, depth), i);
                    }
                    return na;
                case IList l:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object x in l)
                    {
                        nl.Add(Copy(x, map, depth));
                    }
                    return nl;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.Namespace == "UnityEngine")
            {
                return v;
            }
            if (depth >= 10)
            {
                return null;
            }
            object n = t.IsValueType ? v : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, inert, keep;
        readonly RectTransform m_Transform;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            inert = Host.prefabDepth > 0;
            // Every game object gets a RectTransform here, where Unity gives a plain Transform to
            // objects outside a UI.
            m_Transform = new RectTransform();
            Attach(m_Transform);
            if (!inert)
            {
                Host.roots.Add(this);
            }
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (m_Transform.parent is null || m_Transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active != value)
            {
                active = value;
                Host.Refresh(this);
            }
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            components.Add(c);
            if (c is Behaviour b && !inert)
            {
                Host.behaviours.Add(b);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Adds no components named by RequireComponent, which Unity adds along with the requested
        /// one.
        /// </summary>
        public Component AddComponent(Type t)
        {
            if (typeof(Transform).IsAssignableFrom(t))
            {
                return transform;
            }
            var c = (Component)Activator.CreateInstance(t, true);
            Attach(c);
            if (c is Behaviour b)
            {
                Host.Sync(b);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive, false);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool inactive, bool first)
        {
            if (!inactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    list.Add(t);
                    if (first)
                    {
                        return;
                    }
                }
            }
            foreach (Transform ch in m_Transform.children)
            {
                ch.gameObject.Collect(list, inactive, first);
                if (first && list.Count > 0)
                {
                    return;
                }
            }
        }

        public void SendMessage(string methodName) => Send(methodName, null, false);

        public void SendMessage(string methodName, object value) => Send(methodName, value, true);

        void Send(string methodName, object value, bool hasArg)
        {
            bool taken = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour b && !b.m_Destroyed)
                {
                    MethodInfo m = Host.FindMethod(b.GetType(), methodName, value, hasArg);
                    if (m != null)
                    {
                        taken = true;
                        Host.Call(b, m, m.GetParameters().Length == 1 ? new[] { value } : null);
                    }
                }
            }
            if (!taken)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
            }
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return null;
            }
            foreach (GameObject r in Host.roots.ToArray())
            {
                GameObject g = r.FindActive(parts, name.StartsWith("/"));
                if (g != null)
                {
                    return g;
                }
            }
            return null;
        }

        GameObject FindActive(string[] parts, bool rootOnly)
        {
            if (!active || m_Destroyed)
            {
                return null;
            }
            if (this.name == parts[0])
            {
                Transform t = m_Transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                {
                    t = t.children.FirstOrDefault(c => c.gameObject.active && c.name == parts[i]);
                }
                if (t != null)
                {
                    return t.gameObject;
                }
            }
            if (rootOnly)
            {
                return null;
            }
            foreach (Transform ch in m_Transform.children)
            {
                GameObject g = ch.gameObject.FindActive(parts, false);
                if (g != null)
                {
                    return g;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public override string name { get => m_GameObject?.name; set => m_GameObject.name = value; }
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_GameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        [SerializeField]
        bool m_Enabled = true;
        internal bool m_Awoken, m_Live, m_Started;
        internal Host.Messages m_Msgs;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    Host.Sync(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);

        public void StopCoroutine(IEnumerator routine) => Host.StopCoroutines(c => c.owner == this && ReferenceEquals(c.routine, routine));

        public void Invoke(string methodName, float time) => Host.AddInvoke(this, methodName, time);
    }
}
