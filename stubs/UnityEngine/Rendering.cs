// Stand-in for the Unity engine (UnityEngine): Camera, renderers, Mesh, Material, Shader, textures, GUITexture.
// Nothing is drawn: meshes and materials keep what the game sets, for the host to read back.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1, BlendProbesAndSkybox = 2, Simple = 3 }
}

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        Matrix4x4? customWorldToCamera;
        float? customAspect;

        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        // Old Unity names of nearClipPlane and farClipPlane.
        public float near { get { return nearClipPlane; } set { nearClipPlane = value; } }
        public float far { get { return farClipPlane; } set { farClipPlane = value; } }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public bool useOcclusionCulling { get; set; } = true;

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject g in GameObject.scene)
                    if (g.activeInHierarchy && g.tag == "MainCamera")
                    {
                        Camera c = g.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }
        public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>(); } }

        // The viewport rect in screen pixels (rect clamped to 0..1, times Screen size).
        public Rect pixelRect
        {
            get
            {
                Rect r = rect;
                float x0 = Mathf.Clamp01(r.x), y0 = Mathf.Clamp01(r.y), x1 = Mathf.Clamp01(r.xMax), y1 = Mathf.Clamp01(r.yMax);
                return new Rect(x0 * Screen.width, y0 * Screen.height, Math.Max(0f, x1 - x0) * Screen.width, Math.Max(0f, y1 - y0) * Screen.height);
            }
        }
        public int pixelWidth { get { return (int)Math.Round(pixelRect.width); } }
        public int pixelHeight { get { return (int)Math.Round(pixelRect.height); } }
        public float aspect
        {
            get { return customAspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
            set { customAspect = value; }
        }
        public void ResetAspect() { customAspect = null; }

        // Camera space looks down -z; set it to override the transform until ResetWorldToCameraMatrix.
        public Matrix4x4 worldToCameraMatrix
        {
            get { return customWorldToCamera ?? Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
            set { customWorldToCamera = value; }
        }
        public void ResetWorldToCameraMatrix() { customWorldToCamera = null; }
        public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

        // Half extents of the view at the given distance in front of the camera.
        void HalfExtents(float dist, out float hx, out float hy)
        {
            hy = orthographic ? orthographicSize : dist * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            hx = hy * aspect;
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = worldToCameraMatrix.MultiplyPoint(position);
            float dist = -v.z, hx, hy;
            HalfExtents(dist, out hx, out hy);
            if (hx == 0f || hy == 0f) return new Vector3(0.5f, 0.5f, dist);
            return new Vector3(v.x / hx * 0.5f + 0.5f, v.y / hy * 0.5f + 0.5f, dist);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hx, hy;
            HalfExtents(position.z, out hx, out hy);
            Vector3 v = new Vector3((position.x - 0.5f) * 2f * hx, (position.y - 0.5f) * 2f * hy, -position.z);
            return cameraToWorldMatrix.MultiplyPoint(v);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect p = pixelRect;
            return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return ViewportToWorldPoint(new Vector3(p.width == 0f ? 0f : (position.x - p.x) / p.width, p.height == 0f ? 0f : (position.y - p.y) / p.height, position.z));
        }
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];

        public bool enabled { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public bool useLightProbes { get; set; } = true;
        public UnityEngine.Rendering.ReflectionProbeUsage reflectionProbeUsage { get; set; } = UnityEngine.Rendering.ReflectionProbeUsage.BlendProbes;
        public int sortingOrder { get; set; }

        // The array is a copy; the Material objects in it are this renderer's own.
        public Material[] materials { get { return (Material[])mats.Clone(); } set { mats = value == null ? new Material[0] : (Material[])value.Clone(); } }
        /// <summary>
        /// sharedMaterials and sharedMaterial are the same as materials and material here. In
        /// Unity, reading material or materials makes copies for this renderer, so changing them
        /// leaves other renderers alone; here a change reaches every renderer holding that
        /// Material.
        /// </summary>
        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
        public Material material
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
        }
        public Material sharedMaterial { get { return material; } set { material = value; } }

        internal override Component CloneComponent()
        {
            Renderer r = (Renderer)base.CloneComponent();
            r.mats = (Material[])mats.Clone();
            return r;
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        /// <summary>
        /// mesh and sharedMesh are one field here; Unity's mesh getter copies a shared mesh for
        /// this filter on first use.
        /// </summary>
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }

    // Keeps what is set: vertices, uv, colors and one index list per submesh.
    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        Color[] cols = new Color[0];
        List<int[]> subs = new List<int[]> { new int[0] };

        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
        public int vertexCount { get { return verts.Length; } }
        public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = Checked(value, "uv") ?? uvs; } }
        public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = Checked(value, "colors") ?? cols; } }
        public Color32[] colors32
        {
            get { return Array.ConvertAll(cols, c => (Color32)c); }
            set { colors = value == null ? null : Array.ConvertAll(value, c => (Color)c); }
        }

        T[] Checked<T>(T[] value, string what)
        {
            if (value == null || value.Length == 0) return new T[0];
            if (value.Length != verts.Length)
            {
                Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return null;
            }
            return (T[])value.Clone();
        }

        public int subMeshCount
        {
            get { return subs.Count; }
            set
            {
                if (value < 0) value = 0;
                while (subs.Count < value) subs.Add(new int[0]);
                if (subs.Count > value) subs.RemoveRange(value, subs.Count - value);
            }
        }
        public int[] triangles
        {
            get { List<int> all = new List<int>(); foreach (int[] s in subs) all.AddRange(s); return all.ToArray(); }
            set { subs = new List<int[]>(); subs.Add(new int[0]); SetTriangles(value, 0); }
        }
        public void SetTriangles(int[] tris, int submesh) { SetTriangles(tris, submesh, true); }
        public void SetTriangles(int[] tris, int submesh, bool calculateBounds)
        {
            if (submesh < 0 || submesh >= subs.Count) { Debug.LogError("Failed setting triangles. Submesh index is out of bounds."); return; }
            tris = tris ?? new int[0];
            foreach (int i in tris)
                if (i < 0 || i >= verts.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
            subs[submesh] = (int[])tris.Clone();
        }
        public void SetTriangles(List<int> tris, int submesh) { SetTriangles(tris.ToArray(), submesh); }
        public int[] GetTriangles(int submesh) { return (int[])subs[submesh].Clone(); }

        public void Clear() { Clear(true); }
        public void Clear(bool keepVertexLayout)
        {
            verts = new Vector3[0];
            uvs = new Vector2[0];
            cols = new Color[0];
            subs = new List<int[]> { new int[0] };
        }
        /// <summary>
        /// Empty bodies: the stub keeps no bounds or normals, which Unity computes from the
        /// vertices.
        /// </summary>
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        public void MarkDynamic() { }

        internal override Object CloneObject()
        {
            Mesh m = (Mesh)base.CloneObject();
            m.subs = new List<int[]>(subs);
            return m;
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        // Every name is found: the game's own shaders cannot be listed here.
        public static Shader Find(string name)
        {
            // Unity returns null for a name it does not know; here each name gives one Shader,
            // made on the first call and reused after.
            Shader s;
            if (!known.TryGetValue(name, out s)) { s = new Shader { name = name }; known[name] = s; }
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        int? queue;

        public Material(Shader shader)
        {
            if (shader == null) throw new ArgumentNullException("shader");
            this.shader = shader;
        }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            queue = source.queue;
            textures = new Dictionary<string, Texture>(source.textures);
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        /// <summary>
        /// A fixed 2000 when unset, whatever the shader, unlike Unity, which returns the queue the
        /// shader declares.
        /// </summary>
        public int renderQueue { get { return queue ?? 2000; } set { queue = value; } }

        public void SetTexture(string n, Texture t) { textures[n] = t; }
        public Texture GetTexture(string n) { Texture t; return textures.TryGetValue(n, out t) ? t : null; }
        public void SetColor(string n, Color c) { colors[n] = c; }
        public Color GetColor(string n) { Color c; return colors.TryGetValue(n, out c) ? c : Color.white; }
        public void SetFloat(string n, float v) { floats[n] = v; }
        public float GetFloat(string n) { float v; return floats.TryGetValue(n, out v) ? v : 0f; }
        /// <summary>
        /// True only for properties set on this Material, unlike Unity, which asks the shader
        /// whether it declares the property.
        /// </summary>
        public bool HasProperty(string n) { return textures.ContainsKey(n) || colors.ContainsKey(n) || floats.ContainsKey(n); }

        internal override Object CloneObject() { return new Material(this); }
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    // Sizes only: no pixels are kept, since nothing is drawn.
    public sealed class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            mipmapCount = mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
        }

        // Takes the size from a PNG or JPEG; anything else fails and leaves Unity's 8x8 error texture.
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            int w, h;
            if (!ImageSize(data, out w, out h)) { width = 8; height = 8; return false; }
            width = w;
            height = h;
            return true;
        }

        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G' && d[12] == 'I' && d[13] == 'H' && d[14] == 'D' && d[15] == 'R')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length && d[i] == 0xFF)
                {
                    int m = d[i + 1], len = (d[i + 2] << 8) | d[i + 3];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }

        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int w, int h) { width = w; height = h; return true; }
    }

    public sealed class GUITexture : Behaviour
    {
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Texture texture { get; set; }
        public Rect pixelInset { get; set; }
    }
}
