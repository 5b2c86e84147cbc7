// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
// Cameras render nothing; they keep their settings and convert between world, viewport and
// screen space like the engine's (x right, y up, looking along the transform's forward).
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Depth = 3,
    }

    public class Camera : Behaviour
    {
        float? _aspect;

        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        /// <summary>The first enabled camera, on an active object, tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in (Camera[])FindObjectsOfType(typeof(Camera)))
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // The camera draws to the whole screen.
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>Width over height; the screen's unless set.</summary>
        public float aspect
        {
            get { return _aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
            set { _aspect = value; }
        }

        // Half the view's height at distance z in front of the camera.
        float HalfHeight(float z)
        {
            return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        /// <summary>Viewport (0..1 across the view, z = distance in front of the camera) to world.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            var local = new Vector3((position.x * 2f - 1f) * h * aspect, (position.y * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }

        /// <summary>From the near plane, through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 v = ScreenToViewportPoint(position);
            Vector3 origin = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, dir);
        }
    }

    public static class GeometryUtility
    {
        /// <summary>The six planes of the camera's view (left, right, bottom, top, near, far), normals inward.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            float n = camera.nearClipPlane, f = camera.farClipPlane;
            Vector3 nbl = camera.ViewportToWorldPoint(new Vector3(0, 0, n)), ntl = camera.ViewportToWorldPoint(new Vector3(0, 1, n));
            Vector3 nbr = camera.ViewportToWorldPoint(new Vector3(1, 0, n)), ntr = camera.ViewportToWorldPoint(new Vector3(1, 1, n));
            Vector3 fbl = camera.ViewportToWorldPoint(new Vector3(0, 0, f)), ftl = camera.ViewportToWorldPoint(new Vector3(0, 1, f));
            Vector3 fbr = camera.ViewportToWorldPoint(new Vector3(1, 0, f)), ftr = camera.ViewportToWorldPoint(new Vector3(1, 1, f));
            Vector3 fwd = camera.transform.forward;
            return new[] {
                Through(nbl, ntl, fbl),     // left
                Through(nbr, fbr, ntr),     // right
                Through(nbl, fbl, nbr),     // bottom
                Through(ntl, ntr, ftl),     // top
                new Plane(fwd, nbl),        // near
                new Plane(-fwd, fbl),       // far
            };
        }

        // The plane through a, b and c; with the points turning clockwise as seen from inside,
        // the normal points inward.
        static Plane Through(Vector3 a, Vector3 b, Vector3 c)
        {
            return new Plane(Vector3.Cross(b - a, c - a).normalized, a);
        }

        /// <summary>True unless the box is wholly behind one of the planes.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (Plane p in planes)
            {
                Vector3 nrm = p.normal;
                float reach = Mathf.Abs(nrm.x) * e.x + Mathf.Abs(nrm.y) * e.y + Mathf.Abs(nrm.z) * e.z;
                if (p.GetDistanceToPoint(c) + reach < 0f) return false;
            }
            return true;
        }
    }

    /// <summary>Editor gizmos: drawing does nothing; color and matrix are kept.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }
}
