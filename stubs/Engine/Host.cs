// Stand-in for Unity's player loop, coroutines, Time and SceneManager, with the host API that drives frames (engine not available outside Unity).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 30f;
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static event Action AfterCoroutines;
        public static string ActiveSceneName { get; private set; }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static int suspend, prefabDepth;
        internal static long frame;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour b, MethodInfo m, double due)> invokes = new List<(MonoBehaviour, MethodInfo, double)>();
        static readonly List<(Object o, double due)> destroys = new List<(Object, double)>();
        static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static readonly Dictionary<Type, Messages> messages = new Dictionary<Type, Messages>();
        static string pendingScene;

        internal static double Now => frame / 30.0;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            prefabBuilders[path] = build;
            prefabs.Remove(path);
        }

        public static void LoadFirstScene(string name) => SwitchScene(name);

        public static List<GameObject> Roots() => roots.Where(g => g).ToList();

        public static void Run(float seconds)
        {
            for (long n = (long)Math.Round(seconds / (double)FrameTime); n > 0; n--)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            // Frames are paced to at most one a millisecond of real time, so a worker thread (the hint
            // solver) gets real time to run while game time passes, as on a device.
            System.Threading.Thread.Sleep(1);
            frame++;
            while (pendingStart.Count > 0)
            {
                Behaviour[] starts = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (Behaviour b in starts)
                {
                    if (b.m_Live && !b.m_Started && !b.m_Destroyed)
                    {
                        b.m_Started = true;
                        Call(b, Msgs(b).Start, null);
                    }
                }
            }
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.m_Live && b.m_Started && !b.m_Destroyed && Msgs(b).Update != null)
                {
                    Call(b, b.m_Msgs.Update, null);
                }
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.Ready)
                {
                    c.Step();
                }
            }
            foreach (var inv in invokes.ToArray())
            {
                if (inv.due <= Now + 1e-4)
                {
                    invokes.Remove(inv);
                    if (!inv.b.m_Destroyed)
                    {
                        Call(inv.b, inv.m, null);
                    }
                }
            }
            try
            {
                AfterCoroutines?.Invoke();
            }
            catch (Exception e)
            {
                LogException(e);
            }
            foreach (var d in destroys.ToArray())
            {
                if (d.due <= Now + 1e-4)
                {
                    destroys.Remove(d);
                    DestroyNow(d.o);
                }
            }
            string next = pendingScene;
            pendingScene = null;
            AsyncOperation op = next == null ? loads.FirstOrDefault(l => l.allowSceneActivation) : null;
            if (op != null)
            {
                loads.Remove(op);
                next = op.scene;
            }
            if (next != null)
            {
                SwitchScene(next);
                if (op != null)
                {
                    op.isDone = true;
                }
            }
            behaviours.RemoveAll(b => b.m_Destroyed);
        }

        // Scenes and prefabs

        internal static void RequestScene(string name, AsyncOperation op)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (op == null)
            {
                pendingScene = name;
            }
            else
            {
                op.scene = name;
                loads.Add(op);
            }
        }

        static void SwitchScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' is not registered.");
                return;
            }
            foreach (GameObject g in roots.ToArray())
            {
                if (!g.keep)
                {
                    DestroyNow(g);
                }
            }
            ActiveSceneName = name;
            suspend++;
            try
            {
                build();
            }
            finally
            {
                suspend--;
            }
            foreach (GameObject g in roots.ToArray())
            {
                Refresh(g);
            }
        }

        internal static GameObject Prefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject go))
            {
                return go;
            }
            if (!prefabBuilders.TryGetValue(path, out Func<GameObject> build))
            {
                return null;
            }
            prefabDepth++;
            try
            {
                go = build();
            }
            finally
            {
                prefabDepth--;
            }
            go.name = Path.GetFileName(path);
            return prefabs[path] = go;
        }

        // Lifecycle

        internal sealed class Messages
        {
            internal MethodInfo Awake, OnEnable, Start, Update, OnDisable, OnDestroy;
        }

        static Messages Msgs(Behaviour b)
        {
            if (b.m_Msgs == null)
            {
                Type t = b.GetType();
                if (!messages.TryGetValue(t, out Messages m))
                {
                    messages[t] = m = new Messages
                    {
                        Awake = FindMethod(t, "Awake", null, false),
                        OnEnable = FindMethod(t, "OnEnable", null, false),
                        Start = FindMethod(t, "Start", null, false),
                        Update = FindMethod(t, "Update", null, false),
                        OnDisable = FindMethod(t, "OnDisable", null, false),
                        OnDestroy = FindMethod(t, "OnDestroy", null, false),
                    };
                }
                b.m_Msgs = m;
            }
            return b.m_Msgs;
        }

        internal static MethodInfo FindMethod(Type type, string name, object arg, bool hasArg)
        {
            const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo[] ms = t.GetMethods(All).Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
                MethodInfo one = !hasArg ? null : ms.FirstOrDefault(m =>
                {
                    ParameterInfo[] ps = m.GetParameters();
                    return ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg));
                });
                MethodInfo found = one ?? ms.FirstOrDefault(m => m.GetParameters().Length == 0);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal static void Call(Behaviour b, MethodInfo m, object[] args)
        {
            if (m == null)
            {
                return;
            }
            try
            {
                object r = m.Invoke(b, args);
                if (r is IEnumerator e && b is MonoBehaviour mb && m.Name == "Start")
                {
                    StartCoroutine(mb, e);
                }
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
            }
        }

        internal static void LogException(Exception e)
        {
            // Writes the exception as one error line with its stack joined by bars, where Unity
            // logs uncaught exceptions as exceptions.
            Debug.LogError(e.GetType().Name + ": " + e.Message + " | " + (e.StackTrace ?? "").Replace(Environment.NewLine, " |").Trim());
        }

        internal static void Refresh(GameObject g)
        {
            if (suspend > 0 || g.inert || g.m_Destroyed)
            {
                return;
            }
            foreach (Component c in g.components.ToArray())
            {
                if (c is Behaviour b)
                {
                    Sync(b);
                }
            }
            if (!g.activeInHierarchy)
            {
                StopCoroutines(c => ReferenceEquals(c.owner.gameObject, g));
            }
            foreach (Transform t in g.transform.children.ToArray())
            {
                Refresh(t.gameObject);
            }
        }

        internal static void Sync(Behaviour b)
        {
            if (suspend > 0 || b.m_Destroyed || b.gameObject.inert)
            {
                return;
            }
            if (!b.m_Awoken && b.gameObject.activeInHierarchy)
            {
                b.m_Awoken = true;
                Call(b, Msgs(b).Awake, null);
            }
            bool on = !b.m_Destroyed && b.enabled && b.gameObject.activeInHierarchy;
            if (on && !b.m_Live)
            {
                b.m_Live = true;
                Call(b, Msgs(b).OnEnable, null);
                if (!b.m_Started)
                {
                    pendingStart.Add(b);
                }
            }
            else if (!on && b.m_Live)
            {
                b.m_Live = false;
                Call(b, Msgs(b).OnDisable, null);
            }
        }

        internal static void ScheduleDestroy(Object o, float t) => destroys.Add((o, Now + Math.Max(0f, t)));

        static void DestroyNow(Object o)
        {
            if (o is null || o.m_Destroyed)
            {
                return;
            }
            if (o is GameObject g)
            {
                var tree = new List<GameObject>();
                Gather(g, tree);
                foreach (GameObject x in tree)
                {
                    foreach (Behaviour b in x.components.OfType<Behaviour>())
                    {
                        Disable(b);
                    }
                }
                foreach (GameObject x in tree)
                {
                    foreach (Component c in x.components.ToArray())
                    {
                        Teardown(c);
                    }
                    x.m_Destroyed = true;
                }
                g.transform.Detach();
            }
            else if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
            }
            else if (o is Component c)
            {
                if (c is Behaviour b)
                {
                    Disable(b);
                }
                Teardown(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                o.m_Destroyed = true;
            }
        }

        static void Gather(GameObject g, List<GameObject> tree)
        {
            tree.Add(g);
            foreach (Transform t in g.transform.children)
            {
                Gather(t.gameObject, tree);
            }
        }

        static void Disable(Behaviour b)
        {
            StopCoroutines(c => ReferenceEquals(c.owner, b));
            if (b.m_Live && !b.m_Destroyed)
            {
                b.m_Live = false;
                Call(b, Msgs(b).OnDisable, null);
            }
        }

        static void Teardown(Component c)
        {
            if (c is Behaviour b && b.m_Awoken && !b.m_Destroyed)
            {
                Call(b, Msgs(b).OnDestroy, null);
            }
            c.m_Destroyed = true;
        }

        // Coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.gameObject.activeInHierarchy || owner.m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(which).ToArray())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        internal static void Finished(Coroutine c)
        {
            coroutines.Remove(c);
            foreach (Coroutine w in coroutines.ToArray())
            {
                if (ReferenceEquals(w.waitOn, c) && !w.done)
                {
                    w.Step();
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour b, string name, float time)
        {
            MethodInfo m = FindMethod(b.GetType(), name, null, false);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            invokes.Add((b, m, Now + time));
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal Coroutine waitOn;
        AsyncOperation waitOp;
        long resumeFrame;
        double resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready => Host.frame >= resumeFrame && Host.Now >= resumeTime - 1e-4
            && (waitOn == null || waitOn.done) && (waitOp == null || waitOp.isDone);

        internal void Step()
        {
            if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
            {
                Host.StopCoroutines(c => c == this);
                return;
            }
            bool more;
            waitOn = null;
            waitOp = null;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Host.LogException(e);
                more = false;
            }
            if (done)
            {
                return;
            }
            if (!more)
            {
                done = true;
                Host.Finished(this);
                return;
            }
            object y = routine.Current;
            resumeFrame = Host.frame + 1;
            resumeTime = 0;
            switch (y)
            {
                case WaitForSeconds w:
                    resumeTime = Host.Now + w.seconds;
                    break;
                case Coroutine c:
                    waitOn = c.done ? null : c;
                    break;
                case AsyncOperation a:
                    waitOp = a;
                    break;
                case IEnumerator e:
                    Coroutine sub = Host.StartCoroutine(owner, e);
                    waitOn = sub == null || sub.done ? null : sub;
                    break;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;

        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        /// <summary>
        /// Constant here, where Unity's deltaTime is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => Host.FrameTime;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.RequestScene(sceneName, null);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Host.RequestScene(sceneName, op);
            return op;
        }
    }
}
