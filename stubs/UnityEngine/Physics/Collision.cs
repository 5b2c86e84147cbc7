// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
namespace UnityEngine
{
    // What one side of a contact is told about the other side.
    public class Collision
    {
        internal Collider m_Collider;
        internal Rigidbody m_Rigidbody;
        internal ContactPoint[] m_Contacts;
        internal Vector3 m_RelativeVelocity;

        public Collider collider { get { return m_Collider; } }
        public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider.gameObject; } }
        public Transform transform { get { return m_Rigidbody != null ? m_Rigidbody.transform : m_Collider.transform; } }
        public ContactPoint[] contacts { get { return m_Contacts; } }
        // The other body's velocity minus this one's, before the step's contacts stopped them.
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
    }

    // normal points from the other collider towards this one.
    public struct ContactPoint
    {
        internal Vector3 m_Point, m_Normal;
        internal Collider m_OtherCollider;

        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public Collider otherCollider { get { return m_OtherCollider; } }
    }

    public struct RaycastHit
    {
        internal Vector3 m_Normal;
        internal float m_Distance;
        internal Collider m_Collider;

        public Vector3 normal { get { return m_Normal; } }
        public Collider collider { get { return m_Collider; } }

        // The body's transform when the collider has one, else the collider's.
        public Transform transform
        {
            get
            {
                if (m_Collider == null) return null;
                Rigidbody rb = m_Collider.attachedRigidbody;
                return rb != null ? rb.transform : m_Collider.transform;
            }
        }
    }
}
