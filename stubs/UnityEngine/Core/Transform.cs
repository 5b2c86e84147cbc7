// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
// Local position, rotation and scale under a parent; world values go up the parent chain.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        protected internal Transform() { }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 position
        {
            get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        // Scale of the chain without its skew, as Unity's.
        public Vector3 lossyScale
        {
            get { return (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        // The columns are where the axes go, with scale; the last one is where the origin goes.
        public Matrix4x4 localToWorldMatrix
        {
            get { return Matrix4x4.Affine(TransformVector(Vector3.right), TransformVector(Vector3.up), TransformVector(Vector3.forward), position); }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                return Matrix4x4.Affine(InverseTransformVector(Vector3.right), InverseTransformVector(Vector3.up),
                    InverseTransformVector(Vector3.forward), InverseTransformPoint(Vector3.zero));
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
            return (object)m_Parent == null ? v : m_Parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = (object)m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            return ToLocal(v - m_LocalPosition);
        }

        // Like TransformDirection, but the scale applies too.
        private Vector3 TransformVector(Vector3 d)
        {
            Vector3 v = m_LocalRotation * Vector3.Scale(m_LocalScale, d);
            return (object)m_Parent == null ? v : m_Parent.TransformVector(v);
        }

        private Vector3 InverseTransformVector(Vector3 d)
        {
            return ToLocal((object)m_Parent == null ? d : m_Parent.InverseTransformVector(d));
        }

        // Undoes this transform's own rotation and scale (a zero scale gives 0 on its axis).
        private Vector3 ToLocal(Vector3 v)
        {
            v = Quaternion.Inverse(m_LocalRotation) * v;
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }

        private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        // In the object's own space (Space.Self), the only one the game uses.
        public void Translate(Vector3 translation) { position += TransformDirection(translation); }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        public void Rotate(Vector3 eulers) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        /// <summary>
        /// relativeTo is ignored, so the turn is always about the axis in the object's own space;
        /// Unity with Space.World turns about the world axis instead.
        /// </summary>
        public void Rotate(Vector3 axis, float angle, Space relativeTo) { m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis); }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == (object)m_Parent) return;
            if ((object)p != null && (p == this || p.IsChildOf(this)))
            {
                Debug.LogError("Can't set a transform's parent to itself or to one of its children.");
                return;
            }
            GameObject go = m_GameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            if ((object)m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if ((object)p != null) p.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            PlayerLoop.ActiveChanged(go, wasActive);
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; (object)t != null; t = t.m_Parent)
                if ((object)t == (object)p) return true;
            return false;
        }

        // Inactive children are found too; "a/b" goes down a path.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.m_Children)
                    if (c.m_GameObject.name == part) { next = c; break; }
                if ((object)next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string n) { return Find(n); }
    }
}
