// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
// Renderers, meshes, materials and textures keep what is set on them; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Renderer.material makes a per-renderer copy of the shared material on first read, using
    /// Material's copy constructor. Mesh checks each array it is given against its vertex count
    /// before storing a copy.
    /// </summary>
    public class Shader : Object { }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>A movie plays for its duration in unscaled time.</summary>
    public class MovieTexture : Texture
    {
        bool playing;
        float startedAt;

        /// <summary>
        /// The duration is settable here, unlike in Unity, where a movie texture's duration is
        /// read-only.
        /// </summary>
        public float duration { get; set; }

        public bool isPlaying { get { return playing && Time.unscaledTime - startedAt < duration; } }

        /// <summary>Starts from the beginning unless already playing.</summary>
        public void Play()
        {
            if (isPlaying) return;
            playing = true;
            startedAt = Time.unscaledTime;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            color = source.color;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
        }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }
    }

    public class Renderer : Component
    {
        Material shared;
        [System.NonSerialized] bool instanced;  // shared is this renderer's own copy, made by .material

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material sharedMaterial
        {
            get { return shared; }
            set
            {
                shared = value;
                instanced = false;
            }
        }

        /// <summary>The renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    Material src = sharedMaterial;
                    Material copy = src != null ? new Material(src) : new Material((Shader)null);
                    copy.name = (src != null ? src.name : "Default-Material") + " (Instance)";
                    sharedMaterial = copy;
                    instanced = true;
                }
                return shared;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        /// <summary>The filter's mesh, made on first use when it has none.</summary>
        public Mesh mesh
        {
            get
            {
                // Unlike Unity, which duplicates an already assigned mesh on the first read of
                // mesh so the filter gets its own copy, this stub returns the shared mesh itself
                // and creates one only when none is set.
                if (sharedMesh == null) sharedMesh = new Mesh();
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    /// <summary>
    /// Per-vertex arrays must match the vertex count (or be empty), and triangles must index
    /// existing vertices; an array that doesn't fit is refused with an error, as in the engine.
    /// Setting triangles recalculates the bounds.
    /// </summary>
    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        Vector3[] _normals = new Vector3[0];
        Vector2[] _uv = new Vector2[0];
        Vector2[] _uv2 = new Vector2[0];
        Color[] _colors = new Color[0];
        int[] _triangles = new int[0];

        public Bounds bounds { get; set; }

        public int vertexCount { get { return _vertices.Length; } }

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set
            {
                value = value ?? new Vector3[0];
                foreach (int i in _triangles)
                    if (i >= value.Length)
                    {
                        Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
                        return;
                    }
                if (value.Length != _vertices.Length)
                {
                    System.Array.Resize(ref _normals, _normals.Length == 0 ? 0 : value.Length);
                    System.Array.Resize(ref _uv, _uv.Length == 0 ? 0 : value.Length);
                    System.Array.Resize(ref _uv2, _uv2.Length == 0 ? 0 : value.Length);
                    System.Array.Resize(ref _colors, _colors.Length == 0 ? 0 : value.Length);
                }
                _vertices = (Vector3[])value.Clone();
            }
        }

        public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { Set(ref _normals, value, "normals"); } }
        public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { Set(ref _uv, value, "uv"); } }
        public Vector2[] uv2 { get { return (Vector2[])_uv2.Clone(); } set { Set(ref _uv2, value, "uv2"); } }
        public Color[] colors { get { return (Color[])_colors.Clone(); } set { Set(ref _colors, value, "colors"); } }

        public int[] triangles
        {
            get { return (int[])_triangles.Clone(); }
            set
            {
                value = value ?? new int[0];
                if (value.Length % 3 != 0)
                {
                    Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                    return;
                }
                foreach (int i in value)
                    if (i < 0 || i >= _vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                _triangles = (int[])value.Clone();
                RecalculateBounds();
            }
        }

        void Set<T>(ref T[] field, T[] value, string what)
        {
            value = value ?? new T[0];
            if (value.Length != 0 && value.Length != _vertices.Length)
            {
                Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return;
            }
            field = (T[])value.Clone();
        }

        public void Clear()
        {
            _vertices = new Vector3[0];
            _normals = new Vector3[0];
            _uv = new Vector2[0];
            _uv2 = new Vector2[0];
            _colors = new Color[0];
            _triangles = new int[0];
            bounds = new Bounds();
        }

        void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(_vertices[0], Vector3.zero);
            foreach (Vector3 v in _vertices) b.Encapsulate(v);
            bounds = b;
        }
    }
}
