// Stand-in for Unity's UnityEngine.Transform and RectTransform (engine not available outside Unity).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform m_Parent;
        Vector3 m_Position, m_Scale = Vector3.one;
        Quaternion m_Rotation = Quaternion.identity;

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Vector3 localPosition { get => m_Position; set => m_Position = value; }
        public Quaternion localRotation { get => m_Rotation; set => m_Rotation = value; }
        public Vector3 localScale { get => m_Scale; set => m_Scale = value; }
        public Vector3 lossyScale => m_Parent is null ? m_Scale : Vector3.Scale(m_Parent.lossyScale, m_Scale);

        public Vector3 position
        {
            get => m_Parent is null ? m_Position : m_Parent.TransformPoint(m_Position);
            set => m_Position = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent is null ? m_Rotation : m_Parent.rotation * m_Rotation;
            set => m_Rotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 w = m_Position + m_Rotation * Vector3.Scale(m_Scale, p);
            return m_Parent is null ? w : m_Parent.TransformPoint(w);
        }

        public Vector3 InverseTransformPoint(Vector3 w)
        {
            if (!(m_Parent is null))
            {
                w = m_Parent.InverseTransformPoint(w);
            }
            return Divide(Quaternion.Inverse(m_Rotation) * (w - m_Position), m_Scale);
        }

        static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent))
            {
                return;
            }
            for (Transform t = p; !(t is null); t = t.m_Parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot make " + name + " a child of itself.");
                    return;
                }
            }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (m_Parent is null)
            {
                Host.roots.Remove(gameObject);
            }
            else
            {
                m_Parent.children.Remove(this);
            }
            m_Parent = p;
            if (p is null)
            {
                if (!gameObject.inert && !gameObject.m_Destroyed)
                {
                    Host.roots.Add(gameObject);
                }
            }
            else
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                m_Scale = p is null ? ws : Divide(ws, p.lossyScale);
            }
            Host.Refresh(gameObject);
        }

        internal void Detach()
        {
            if (m_Parent is null)
            {
                Host.roots.Remove(gameObject);
            }
            else
            {
                m_Parent.children.Remove(this);
            }
        }

        internal virtual void CopyFrom(Transform s)
        {
            m_Position = s.m_Position;
            m_Rotation = s.m_Rotation;
            m_Scale = s.m_Scale;
        }

        /// <summary>
        /// Indexing past the last child here throws the list's ArgumentOutOfRangeException, whereas
        /// Unity throws a UnityException reporting that the transform child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length > 0)
                {
                    t = t.children.FirstOrDefault(c => c.name == part);
                    if (t is null)
                    {
                        return null;
                    }
                }
            }
            return t;
        }

        List<Transform> Siblings => m_Parent?.children ?? Host.roots.Select(g => g.transform).ToList();

        public int GetSiblingIndex() => Siblings.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (m_Parent is null)
            {
                Host.roots.Remove(gameObject);
                Host.roots.Insert(System.Math.Clamp(index, 0, Host.roots.Count), gameObject);
                return;
            }
            m_Parent.children.Remove(this);
            m_Parent.children.Insert(System.Math.Clamp(index, 0, m_Parent.children.Count), this);
        }
    }

    /// <summary>
    /// This RectTransform carries only sizeDelta, and CopyFrom copies it. Unity's RectTransform
    /// also has anchors, a pivot and an anchored position, and its layout uses them. None of these
    /// exist here.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        internal override void CopyFrom(Transform s)
        {
            base.CopyFrom(s);
            if (s is RectTransform r)
            {
                sizeDelta = r.sizeDelta;
            }
        }
    }
}
