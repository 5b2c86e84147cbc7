// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // Queries and a fixed step over the colliders' world axis-aligned boxes (spheres as spheres in
    // queries and trigger tests). PlayerLoop calls Simulate once per fixed step after FixedUpdate.
    public static class Physics
    {
        const float Skin = 1e-4f;           // overlaps this thin count as touching, not as inside
        const float ContactOffset = 0.01f;  // solids this close are in contact (Unity's default)
        const float MaxAngularVelocity = 7f;
        const int DefaultRaycastLayers = ~(1 << 2);

        static Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);
        static readonly HashSet<(Object, Object)> s_IgnoredPairs = new HashSet<(Object, Object)>(PairComparer.Instance);
        static List<Contact> s_Contacts = new List<Contact>();

        public static Vector3 gravity { get { return s_Gravity; } set { s_Gravity = value; } }

        // ---- settings ----

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null) return;
            if (ignore) s_IgnoredPairs.Add((collider1, collider2));
            else s_IgnoredPairs.Remove((collider1, collider2));
        }

        // Every layer collides with every other: the layer matrix starts so and the game never
        // calls IgnoreLayerCollision.
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return false; }

        // Back to a fresh program's state, for PlayerLoop.Reset.
        internal static void ResetState()
        {
            s_Gravity = new Vector3(0f, -9.81f, 0f);
            s_IgnoredPairs.Clear();
            s_Contacts = new List<Contact>();
        }

        // ---- queries: enabled colliders of active objects on the mask's layers, triggers included ----

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        // The nearest hit; a ray starting inside a collider doesn't hit it.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool any = false;
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude == 0f) return false;
            foreach (Collider c in ActiveColliders())
            {
                RaycastHit h;
                if (InMask(c, layerMask) && RayTest(c, origin, dir, maxDistance, out h) && (!any || h.m_Distance < hitInfo.m_Distance))
                {
                    hitInfo = h;
                    any = true;
                }
            }
            return any;
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
        {
            Vector3 d = end - start;
            return Raycast(start, d, d.magnitude, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return OverlapSphere(position, radius, -1);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in ActiveColliders())
            {
                if (InMask(c, layerMask) && SphereTouches(c, position, radius)) found.Add(c);
            }
            return found.ToArray();
        }

        static bool InMask(Collider c, int layerMask)
        {
            int layer = c.gameObject.layer;
            return (uint)layer < 32 && (layerMask & (1 << layer)) != 0;
        }

        internal static bool RayTest(Collider c, Vector3 o, Vector3 d, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            float t;
            Vector3 normal;
            SphereCollider sc = c as SphereCollider;
            if (sc != null)
            {
                Vector3 center;
                float r;
                sc.GetSphere(out center, out r);
                Vector3 oc = o - center;
                float b = Vector3.Dot(oc, d), cc = Vector3.Dot(oc, oc) - r * r;
                float disc = b * b - cc;
                if (cc <= 0f || disc < 0f) return false;
                t = -b - (float)Math.Sqrt(disc);
                if (t < 0f) return false;
                normal = (o + d * t - center).normalized;
            }
            else
            {
                Vector3 min, max;
                c.GetBox(out min, out max);
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                int axis = -1;
                for (int k = 0; k < 3; k++)
                {
                    if (Math.Abs(d[k]) < 1e-9f)
                    {
                        if (o[k] < min[k] || o[k] > max[k]) return false;
                        continue;
                    }
                    float t1 = (min[k] - o[k]) / d[k], t2 = (max[k] - o[k]) / d[k];
                    if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                    if (t1 > tmin) { tmin = t1; axis = k; }
                    if (t2 < tmax) tmax = t2;
                }
                if (axis < 0 || tmin > tmax || tmin < 0f) return false;
                t = tmin;
                normal = Vector3.zero;
                normal[axis] = d[axis] > 0f ? -1f : 1f;
            }
            if (t > maxDistance) return false;
            hit.m_Distance = t;
            hit.m_Normal = normal;
            hit.m_Collider = c;
            return true;
        }

        static bool SphereTouches(Collider c, Vector3 p, float radius)
        {
            Shape s = new Shape(c, null, 0);
            Vector3 q = s.sphere ? s.center : Vector3.Min(Vector3.Max(p, s.min), s.max);
            return (q - p).magnitude <= radius + (s.sphere ? s.radius : 0f);
        }

        // ---- the fixed step ----

        // A collider's world shape, taken once per step and moved along with its body.
        sealed class Shape
        {
            public Collider c;
            public Rigidbody body;
            public int index;
            public Vector3 min, max, center;
            public float radius;
            public bool sphere;

            public Shape(Collider collider, Rigidbody rb, int i)
            {
                c = collider;
                body = rb;
                index = i;
                Refresh();
            }

            public void Refresh()
            {
                c.GetBox(out min, out max);
                SphereCollider sc = c as SphereCollider;
                sphere = sc != null;
                if (sphere) sc.GetSphere(out center, out radius);
            }

            public void Shift(Vector3 d)
            {
                min += d;
                max += d;
                center += d;
            }
        }

        public static void Simulate(float step)
        {
            if (step <= 0f) return;
            List<Collider> cols = ActiveColliders();
            s_IgnoredPairs.RemoveWhere(p => !((Collider)p.Item1).IsActive || !((Collider)p.Item2).IsActive);

            List<Shape> shapes = new List<Shape>();
            for (int i = 0; i < cols.Count; i++) shapes.Add(new Shape(cols[i], cols[i].attachedRigidbody, i));
            Rigidbody[] bodies = Object.FindObjectsOfType<Rigidbody>();
            var joined = new HashSet<(Object, Object)>(PairComparer.Instance);
            List<Joint> joints = new List<Joint>();
            foreach (Joint j in Object.FindObjectsOfType<Joint>())
            {
                Rigidbody own = j.GetComponent<Rigidbody>();
                if (j.broken || own == null) continue;
                joints.Add(j);
                if (j.connectedBody != null) joined.Add((own, j.connectedBody));
            }

            foreach (Joint j in joints)
            {
                SpringJoint sj = j as SpringJoint;
                if (sj != null) ApplySpring(sj, sj.GetComponent<Rigidbody>());
            }

            // Velocities: pending forces, gravity, drag, then the constraints.
            var impact = new Dictionary<Rigidbody, Vector3>(ReferenceEqualityComparer.Instance);
            foreach (Rigidbody rb in bodies)
            {
                if (!rb.isKinematic)
                {
                    Vector3 v = rb.velocity + rb.deltaV + (rb.accel + (rb.useGravity ? s_Gravity : Vector3.zero)) * step;
                    v *= Math.Max(0f, 1f - rb.drag * step);
                    Vector3 w = (rb.angularVelocity + rb.deltaW + rb.angularAccel * step) * Math.Max(0f, 1f - rb.angularDrag * step);
                    if (w.magnitude > MaxAngularVelocity) w = w.normalized * MaxAngularVelocity;
                    for (int k = 0; k < 3; k++) if (rb.Frozen(k)) v[k] = 0f;
                    // Only freezing all three rotation axes stops the spin; a single
                    // FreezeRotationX, Y or Z is ignored here, while Unity locks that axis alone.
                    if ((rb.constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation) w = Vector3.zero;
                    rb.velocity = v;
                    rb.angularVelocity = w;
                }
                rb.accel = rb.deltaV = rb.angularAccel = rb.deltaW = Vector3.zero;
                impact[rb] = rb.velocity;
            }

            // Fixed joints hold their body instead of letting it move; too large a pull breaks them.
            var pinned = new List<KeyValuePair<Rigidbody, Joint>>();
            foreach (Joint j in joints)
            {
                Rigidbody rb = j.GetComponent<Rigidbody>();
                if (!(j is FixedJoint) || rb.isKinematic) continue;
                j.Capture(rb.transform.position);
                Vector3 other = j.connectedBody != null ? j.connectedBody.velocity : Vector3.zero;
                // Breaks on mass × relative speed ÷ step (2 × 3 ÷ 0.02 = 300), not on the solver's
                // constraint force as in Unity.
                if (rb.mass * (rb.velocity - other).magnitude / step > j.breakForce)
                {
                    j.broken = true;
                    Object.Destroy(j);
                    continue;
                }
                pinned.Add(new KeyValuePair<Rigidbody, Joint>(rb, j));
            }

            List<Shape> solids = shapes.FindAll(s => !s.c.isTrigger);
            foreach (Rigidbody rb in bodies)
            {
                if (rb.isKinematic || pinned.Exists(p => ReferenceEquals(p.Key, rb))) continue;
                Vector3 off = Move(rb, solids, joined, step);
                foreach (Shape s in shapes) if (ReferenceEquals(s.body, rb)) s.Shift(off);
                Vector3 w = rb.angularVelocity;
                if (w.sqrMagnitude > 0f)
                    rb.transform.rotation = Quaternion.AngleAxis(w.magnitude * step * Mathf.Rad2Deg, w.normalized) * rb.transform.rotation;
            }
            foreach (var p in pinned)
            {
                p.Key.transform.position = p.Value.ConnectedPoint();
                p.Key.velocity = p.Value.connectedBody != null ? p.Value.connectedBody.velocity : Vector3.zero;
            }
            foreach (Shape s in shapes) if (s.body != null) s.Refresh();

            UpdateContacts(shapes, joined, impact);
        }

        static void ApplySpring(SpringJoint j, Rigidbody rb)
        {
            Vector3 a = rb.transform.localToWorldMatrix.MultiplyPoint3x4(j.anchor);
            j.Capture(a);
            Vector3 d = a - j.ConnectedPoint();
            float len = d.magnitude;
            if (len < 1e-6f) return;
            float stretch = len - Mathf.Clamp(len, j.minDistance, Math.Max(j.minDistance, j.maxDistance));
            if (stretch == 0f) return;
            Vector3 dir = d / len;
            Rigidbody other = j.connectedBody;
            Vector3 vOther = other != null ? other.velocity : Vector3.zero;
            Vector3 f = dir * (-j.spring * stretch - j.damper * Vector3.Dot(rb.velocity - vOther, dir));
            rb.AddForce(f, ForceMode.Force);
            if (other != null) other.AddForce(-f, ForceMode.Force);
        }

        static bool Ignored(Collider a, Collider b)
        {
            return s_IgnoredPairs.Contains((a, b));
        }

        // Pushes the body out of solids it is already inside (least deep axis), then moves it one
        // axis at a time, stopping at the first solid face it would cross. Returns how far it went.
        static Vector3 Move(Rigidbody rb, List<Shape> solids, HashSet<(Object, Object)> joined, float step)
        {
            Vector3 v = rb.velocity;
            Vector3 reach = new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)) * step + Vector3.one * ContactOffset;
            var pairs = new List<KeyValuePair<Shape, Shape>>();
            foreach (Shape own in solids)
            {
                if (!ReferenceEquals(own.body, rb)) continue;
                Vector3 lo = own.min - reach, hi = own.max + reach;
                foreach (Shape other in solids)
                {
                    Rigidbody ob = other.body;
                    if (!Overlap(lo, hi, other.min, other.max, -1) || ReferenceEquals(ob, rb)) continue;
                    if (Ignored(own.c, other.c) || (ob != null && joined.Contains((rb, ob)))) continue;
                    pairs.Add(new KeyValuePair<Shape, Shape>(own, other));
                }
            }

            Vector3 off = Vector3.zero;
            foreach (var p in pairs)
            {
                Vector3 amin = p.Key.min + off, amax = p.Key.max + off, bmin = p.Value.min, bmax = p.Value.max;
                if (!Overlap(amin, amax, bmin, bmax, -1)) continue;
                int axis = -1;
                float push = 0f;
                for (int k = 0; k < 3; k++)
                {
                    if (rb.Frozen(k)) continue;
                    float up = bmax[k] - amin[k], down = bmin[k] - amax[k];
                    float best = up < -down ? up : down;
                    if (axis < 0 || Math.Abs(best) < Math.Abs(push)) { axis = k; push = best; }
                }
                if (axis < 0) continue;
                off[axis] += push;
                if (v[axis] * push < 0f) v[axis] = 0f;
            }

            for (int k = 0; k < 3; k++)
            {
                float d = v[k] * step;
                if (d == 0f) continue;
                bool blocked = false;
                foreach (var p in pairs)
                {
                    Vector3 amin = p.Key.min + off, amax = p.Key.max + off, bmin = p.Value.min, bmax = p.Value.max;
                    if (!Overlap(amin, amax, bmin, bmax, k)) continue;
                    float gap = d > 0f ? bmin[k] - amax[k] : bmax[k] - amin[k];
                    if (d > 0f ? (gap < -Skin || gap >= d) : (gap > Skin || gap <= d)) continue;
                    d = d > 0f ? Math.Max(gap, 0f) : Math.Min(gap, 0f);
                    blocked = true;
                }
                off[k] += d;
                // A blocked axis just loses its speed: no bounce or friction, where Unity applies
                // the colliders' physic materials.
                if (blocked) v[k] = 0f;
            }

            rb.velocity = v;
            if (off.x != 0f || off.y != 0f || off.z != 0f) rb.transform.position += off;
            return off;
        }

        // Boxes overlap deeper than Skin on every axis but skipAxis.
        static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax, int skipAxis)
        {
            for (int k = 0; k < 3; k++)
                if (k != skipAxis && (amax[k] - bmin[k] <= Skin || bmax[k] - amin[k] <= Skin)) return false;
            return true;
        }

        // ---- contacts and their messages ----

        class Contact
        {
            public Collider a, b;
            public bool trigger;
            public GameObject[] toA, toB;
            public Collision lastA, lastB;
        }

        static void UpdateContacts(List<Shape> shapes, HashSet<(Object, Object)> joined, Dictionary<Rigidbody, Vector3> impact)
        {
            var before = new Dictionary<(Object, Object), Contact>(PairComparer.Instance);
            foreach (Contact c in s_Contacts) before[(c.a, c.b)] = c;

            // Candidate pairs from a sweep along x, then taken in the colliders' order.
            List<Shape> byX = new List<Shape>(shapes);
            byX.Sort((s, t) => s.min.x != t.min.x ? s.min.x.CompareTo(t.min.x) : s.index.CompareTo(t.index));
            var candidates = new List<KeyValuePair<Shape, Shape>>();
            for (int i = 0; i < byX.Count; i++)
                for (int j = i + 1; j < byX.Count && byX[j].min.x <= byX[i].max.x + ContactOffset; j++)
                    candidates.Add(byX[i].index < byX[j].index
                        ? new KeyValuePair<Shape, Shape>(byX[i], byX[j]) : new KeyValuePair<Shape, Shape>(byX[j], byX[i]));
            candidates.Sort((p, q) => p.Key.index != q.Key.index ? p.Key.index.CompareTo(q.Key.index) : p.Value.index.CompareTo(q.Value.index));

            var now = new List<Contact>();
            var entered = new List<bool>();
            foreach (var pair in candidates)
            {
                Shape sa = pair.Key, sb = pair.Value;
                Collider a = sa.c, b = sb.c;
                Rigidbody ra = sa.body, rb = sb.body;
                if ((ra == null && rb == null) || ReferenceEquals(ra, rb) || Ignored(a, b)) continue;
                bool trigger = a.isTrigger || b.isTrigger;
                if (!trigger)
                {
                    bool dynamic = (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic);
                    if (!dynamic || (ra != null && rb != null && joined.Contains((ra, rb)))) continue;
                }
                if (!Touches(sa, sb, trigger ? 0f : ContactOffset)) continue;

                Contact old;
                bool isNew = !before.TryGetValue((a, b), out old) || old.trigger != trigger;
                if (!isNew) before.Remove((a, b));
                Contact c = isNew ? new Contact { a = a, b = b, trigger = trigger, toA = Receivers(a, ra), toB = Receivers(b, rb) } : old;
                if (!trigger)
                {
                    // Sides stay as first seen, so Stay and Exit go the same way as Enter.
                    bool same = ReferenceEquals(c.a, a);
                    Shape s1 = same ? sa : sb, s2 = same ? sb : sa;
                    Vector3 v1 = Impact(impact, s1.body), v2 = Impact(impact, s2.body);
                    c.lastA = MakeCollision(s1, s2, v2 - v1);
                    c.lastB = MakeCollision(s2, s1, v1 - v2);
                }
                now.Add(c);
                entered.Add(isNew);
            }
            s_Contacts = now;

            for (int i = 0; i < now.Count; i++)
                Dispatch(now[i], entered[i] ? "Enter" : "Stay", false);
            foreach (Contact c in before.Values)
                Dispatch(c, "Exit", true);
        }

        static Vector3 Impact(Dictionary<Rigidbody, Vector3> impact, Rigidbody rb)
        {
            Vector3 v;
            return rb != null && impact.TryGetValue(rb, out v) ? v : Vector3.zero;
        }

        static GameObject[] Receivers(Collider c, Rigidbody rb)
        {
            if (rb == null || ReferenceEquals(rb.gameObject, c.gameObject)) return new[] { c.gameObject };
            return new[] { c.gameObject, rb.gameObject };
        }

        static bool Touches(Shape a, Shape b, float margin)
        {
            if (a.sphere && b.sphere) return (a.center - b.center).magnitude <= a.radius + b.radius + margin;
            if (a.sphere || b.sphere)
            {
                Shape s = a.sphere ? a : b, box = a.sphere ? b : a;
                Vector3 p = Vector3.Min(Vector3.Max(s.center, box.min), box.max);
                return (p - s.center).magnitude <= s.radius + margin;
            }
            for (int k = 0; k < 3; k++)
                if (a.min[k] > b.max[k] + margin || b.min[k] > a.max[k] + margin) return false;
            return true;
        }

        // One contact point in the middle of where the boxes meet; the normal is the axis they are
        // least into each other on, pointing from other to self.
        static Collision MakeCollision(Shape self, Shape other, Vector3 relativeVelocity)
        {
            int axis = 0;
            float sign = 1f, best = float.NegativeInfinity;
            for (int k = 0; k < 3; k++)
            {
                float above = self.min[k] - other.max[k], below = other.min[k] - self.max[k];
                if (Math.Max(above, below) > best)
                {
                    best = Math.Max(above, below);
                    axis = k;
                    sign = above >= below ? 1f : -1f;
                }
            }
            ContactPoint cp = new ContactPoint();
            cp.m_Point = (Vector3.Max(self.min, other.min) + Vector3.Min(self.max, other.max)) * 0.5f;
            cp.m_Normal[axis] = sign;
            cp.m_OtherCollider = other.c;
            Collision col = new Collision();
            col.m_Collider = other.c;
            col.m_Rigidbody = other.body;
            col.m_Contacts = new[] { cp };
            col.m_RelativeVelocity = relativeVelocity;
            return col;
        }

        static void Dispatch(Contact c, string phase, bool exit)
        {
            object toA = c.b, toB = c.a;
            if (!c.trigger)
            {
                toA = exit ? WithoutContacts(c.lastA) : c.lastA;
                toB = exit ? WithoutContacts(c.lastB) : c.lastB;
            }
            string message = (c.trigger ? "OnTrigger" : "OnCollision") + phase;
            foreach (GameObject go in c.toA) go.SendMessage(message, toA, SendMessageOptions.DontRequireReceiver);
            foreach (GameObject go in c.toB) go.SendMessage(message, toB, SendMessageOptions.DontRequireReceiver);
        }

        static Collision WithoutContacts(Collision last)
        {
            Collision col = new Collision();
            col.m_Collider = last.m_Collider;
            col.m_Rigidbody = last.m_Rigidbody;
            col.m_Contacts = new ContactPoint[0];
            col.m_RelativeVelocity = last.m_RelativeVelocity;
            return col;
        }

        // ---- the scene's physics objects ----

        // FindObjectsOfType gives only live components of active objects.
        static List<Collider> ActiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled) list.Add(c);
            return list;
        }

        // Unordered pairs compared by reference (destroyed objects compare equal to null in Unity).
        sealed class PairComparer : IEqualityComparer<(Object, Object)>
        {
            public static readonly PairComparer Instance = new PairComparer();

            public bool Equals((Object, Object) x, (Object, Object) y)
            {
                return (ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2))
                    || (ReferenceEquals(x.Item1, y.Item2) && ReferenceEquals(x.Item2, y.Item1));
            }

            public int GetHashCode((Object, Object) p)
            {
                return RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2);
            }
        }
    }
}
