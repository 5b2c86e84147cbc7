// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5,
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotation = 112,
    }

    // Forces are gathered and applied on the next Physics.Simulate step, as in Unity; torque uses
    // the mass as a plain scalar inertia.
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        internal float angularDrag = 0.05f;
        internal Vector3 accel, deltaV, angularAccel, deltaW;   // pending until the next step

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void MoveRotation(Quaternion rot)
        {
            transform.rotation = rot;
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            Add(force, mode, ref accel, ref deltaV);
        }

        public void AddForce(float x, float y, float z, ForceMode mode)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            if (isKinematic) return;
            AddForce(force, mode);
            Collider c = GetComponent<Collider>();
            Vector3 center = c != null ? c.bounds.center : transform.position;
            AddTorque(Vector3.Cross(position - center, force), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematic) return;
            Add(torque, mode, ref angularAccel, ref deltaW);
        }

        public void AddTorque(float x, float y, float z, ForceMode mode)
        {
            AddTorque(new Vector3(x, y, z), mode);
        }

        void Add(Vector3 v, ForceMode mode, ref Vector3 perSecond, ref Vector3 instant)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: perSecond += v / m; break;
                case ForceMode.Acceleration: perSecond += v; break;
                case ForceMode.Impulse: instant += v / m; break;
                default: instant += v; break;
            }
        }

        internal bool Frozen(int axis)
        {
            return ((int)constraints & (2 << axis)) != 0;
        }
    }

    // A joint on this object's Rigidbody; connectedBody null means the world. Connected bodies
    // don't collide with each other (Unity's default).
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;

        // The other end, taken in the connected body's space (or the world) at the first step.
        internal bool captured, broken;
        internal Rigidbody capturedBody;
        internal Vector3 capturedPoint;

        // The connected body's pose is its position and rotation, as a physics body has no scale.
        internal Vector3 ConnectedPoint()
        {
            if (connectedBody == null) return capturedPoint;
            Transform t = connectedBody.transform;
            return t.position + t.rotation * capturedPoint;
        }

        internal void Capture(Vector3 worldPoint)
        {
            if (captured && ReferenceEquals(capturedBody, connectedBody)) return;
            captured = true;
            capturedBody = connectedBody;
            capturedPoint = worldPoint;
            if (connectedBody != null)
            {
                Transform t = connectedBody.transform;
                capturedPoint = Quaternion.Inverse(t.rotation) * (worldPoint - t.position);
            }
        }
    }

    // Holds its body where it was, relative to the connected body, when the joint first stepped.
    public class FixedJoint : Joint
    {
    }

    // Pulls the anchors back within [minDistance, maxDistance] with spring and damper.
    public class SpringJoint : Joint
    {
        public float spring { get; set; } = 10f;
        public float damper { get; set; } = 0.2f;
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
    }
}
