// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Colliders reduce to world axis-aligned boxes built from a local box and the transform
    /// matrix; PhysicMaterial has no friction or bounciness settings, unlike Unity's.
    /// </summary>
    public class PhysicMaterial : Object
    {
    }

    // A collider is a box in its transform's space; its world shape is that box's axis-aligned bounds.
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }

        public Bounds bounds
        {
            get
            {
                Vector3 min, max;
                GetBox(out min, out max);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Vector3 min, max;
            GetBox(out min, out max);
            return Vector3.Min(Vector3.Max(position, min), max);
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Physics.RayTest(this, ray.origin, ray.direction.normalized, maxDistance, out hitInfo);
        }

        // The nearest Rigidbody on this object or above it, as Unity attaches colliders to bodies.
        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal virtual void GetLocalBox(out Vector3 center, out Vector3 halfSize)
        {
            center = Vector3.zero;
            halfSize = Vector3.zero;
        }

        // World axis-aligned box of the local box under the transform's matrix.
        internal virtual void GetBox(out Vector3 min, out Vector3 max)
        {
            Vector3 c, h;
            GetLocalBox(out c, out h);
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 wc = m.MultiplyPoint3x4(c);
            Vector3 we = new Vector3(
                Math.Abs(m.m00) * h.x + Math.Abs(m.m01) * h.y + Math.Abs(m.m02) * h.z,
                Math.Abs(m.m10) * h.x + Math.Abs(m.m11) * h.y + Math.Abs(m.m12) * h.z,
                Math.Abs(m.m20) * h.x + Math.Abs(m.m21) * h.y + Math.Abs(m.m22) * h.z);
            min = wc - we;
            max = wc + we;
        }

        internal bool IsActive
        {
            get { return this != null && enabled && gameObject.activeInHierarchy; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override void GetLocalBox(out Vector3 c, out Vector3 halfSize)
        {
            c = center;
            halfSize = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f;
        }
    }

    // Tests as a sphere in queries and trigger overlaps; blocks as its bounds.
    public class SphereCollider : Collider
    {
        /// <summary>
        /// This stub has no center, so the sphere sits on the transform's origin; Unity's
        /// SphereCollider has a center offset.
        /// </summary>
        public float radius { get; set; } = 0.5f;

        internal override void GetBox(out Vector3 min, out Vector3 max)
        {
            Vector3 c;
            float r;
            GetSphere(out c, out r);
            min = c - Vector3.one * r;
            max = c + Vector3.one * r;
        }

        internal void GetSphere(out Vector3 c, out float r)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            c = m.MultiplyPoint3x4(Vector3.zero);
            float s = Math.Max(new Vector3(m.m00, m.m10, m.m20).magnitude,
                Math.Max(new Vector3(m.m01, m.m11, m.m21).magnitude, new Vector3(m.m02, m.m12, m.m22).magnitude));
            r = Math.Abs(radius) * s;
        }
    }

    // Upright (y axis) capsule, taken as its box.
    public class CapsuleCollider : Collider
    {
        /// <summary>
        /// No center or direction here: the capsule is always upright on local y, unlike Unity's,
        /// which can lie along x or z.
        /// </summary>
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        internal override void GetLocalBox(out Vector3 c, out Vector3 halfSize)
        {
            float r = Math.Abs(radius);
            c = Vector3.zero;
            halfSize = new Vector3(r, Math.Max(Math.Abs(height) * 0.5f, r), r);
        }
    }
}
