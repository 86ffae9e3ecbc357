// Stand-in for UnityEngine's rendering types, without rendering: Texture2D with real pixel storage,
// Sprite, Material/Shader/Mesh as holders of what is set on them, SpriteRenderer/MeshRenderer/
// MeshFilter, Camera (Camera.main and screen/world conversions), Graphics/GL (no-ops), the URP 2D
// Light2D and ShadowCastingMode.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear,
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }

    public enum SpriteDrawMode
    {
        Simple,
        Sliced,
        Tiled,
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    /// <summary>A texture whose pixels are stored (row by row from the bottom-left) and can be read back.</summary>
    public sealed class Texture2D : Texture
    {
        private int m_Width, m_Height;
        private Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// mipChain is ignored in this stub: only the full-size level is stored, while Unity
        /// allocates mip levels when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Allocate(width, height);
        }

        public override int width
        {
            get => m_Width;
            set => throw new NotSupportedException("Texture2D width is set by the constructor or Reinitialize.");
        }

        public override int height
        {
            get => m_Height;
            set => throw new NotSupportedException("Texture2D height is set by the constructor or Reinitialize.");
        }

        public TextureFormat format { get; private set; }

        private void Allocate(int width, int height)
        {
            if (width < 0 || height < 0)
                throw new ArgumentException("Texture dimensions must not be negative.");
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[width * height];
        }

        public Color[] GetPixels() => (Color[])m_Pixels.Clone();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
                throw new ArgumentException($"Texture2D.GetPixels: block ({x}, {y}, {blockWidth}, {blockHeight}) is outside the {m_Width}x{m_Height} texture.");
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
                Array.Copy(m_Pixels, (y + row) * m_Width + x, block, row * blockWidth, blockWidth);
            return block;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
                m_Pixels[y * m_Width + x] = color;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != m_Pixels.Length)
                throw new ArgumentException($"Texture2D.SetPixels: {colors.Length} colours for a {m_Width}x{m_Height} texture.");
            Array.Copy(colors, m_Pixels, colors.Length);
        }

        /// <summary>
        /// Does nothing in this stub because there is no GPU copy, so pixels stay readable even
        /// when makeNoLongerReadable is true, whereas Unity uploads the pixels and then drops the
        /// CPU copy.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }

        public bool Reinitialize(int width, int height)
        {
            Allocate(width, height);
            return true;
        }

        public bool Resize(int width, int height) => Reinitialize(width, height);

        /// <summary>There is no frame buffer: the pixels read are opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, Color.black);
            }
        }

        internal override Object CloneAsset()
        {
            Texture2D copy = (Texture2D)base.CloneAsset();
            copy.m_Pixels = (Color[])m_Pixels.Clone();
            return copy;
        }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public static RenderTexture active { get; set; }
        public int depth { get; set; }
    }

    /// <summary>A rectangle of a texture; pivot and rect are in pixels, as Unity reports them.</summary>
    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>The pivot is given as a fraction of the rect (0.5, 0.5 = centre).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            if (texture is null)
                return null;
            if (rect.xMin < 0 || rect.yMin < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
                throw new ArgumentException($"Could not create sprite ({rect.x}, {rect.y}, {rect.width}, {rect.height}) from a {texture.width}x{texture.height} texture.");
            return new Sprite
            {
                name = texture.name,
                texture = texture,
                rect = rect,
                pivot = Vector2.Scale(pivot, rect.size),
                pixelsPerUnit = pixelsPerUnit,
            };
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        /// <summary>
        /// In this stub any name yields a shader, which is made on the first request and cached;
        /// Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            lock (s_Shaders)
            {
                if (!s_Shaders.TryGetValue(name, out Shader s))
                    s_Shaders[name] = s = new Shader { name = name };
                return s;
            }
        }
    }

    /// <summary>Keeps the shader and the properties set on it.</summary>
    public class Material : Object
    {
        private Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader?.name ?? string.Empty;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Properties = new Dictionary<string, object>(source.m_Properties);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        private T Get<T>(string n, T fallback) => m_Properties.TryGetValue(n, out object v) && v is T t ? t : fallback;

        public void SetFloat(string n, float value) => m_Properties[n] = value;
        public float GetFloat(string n) => Get(n, 0f);
        public void SetColor(string n, Color value) => m_Properties[n] = value;
        public Color GetColor(string n) => Get(n, Color.white);
        public void SetTexture(string n, Texture value) => m_Properties[n] = value;
        public Texture GetTexture(string n) => Get<Texture>(n, null);

        internal override Object CloneAsset() => new Material(this);
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = Array.Empty<Vector3>();

        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set => m_Vertices = (Vector3[])(value ?? Array.Empty<Vector3>()).Clone();
        }

        /// <summary>
        /// triangles and uv keep the array passed in, without copying it or checking its indices;
        /// Unity copies them and rejects triangle indices that fall outside the vertex array.
        /// </summary>
        public int[] triangles { get; set; } = Array.Empty<int>();
        public Vector2[] uv { get; set; } = Array.Empty<Vector2>();
        public Bounds bounds { get; set; }
        public bool isDynamic { get; private set; }

        public void SetVertices(Vector3[] inVertices) => vertices = inVertices;
        public void MarkDynamic() => isDynamic = true;

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices)
                b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>
        /// Empty in this stub, so the mesh is left as it is, where Unity reorders the mesh data.
        /// </summary>
        public void Optimize()
        {
        }

        internal override Object CloneAsset()
        {
            Mesh copy = (Mesh)base.CloneAsset();
            copy.m_Vertices = (Vector3[])m_Vertices.Clone();
            return copy;
        }
    }

    /// <summary>
    /// Holds its materials and sorting. Reading material gives the renderer its own copy of the shared
    /// material the first time, as in Unity.
    /// </summary>
    public class Renderer : Component
    {
        private Material m_SharedMaterial;

        [NonSerialized]
        private bool m_OwnsMaterial;

        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public bool allowOcclusionWhenDynamic { get; set; } = true;

        internal virtual Material DefaultMaterial => null;

        public Material sharedMaterial
        {
            get => m_SharedMaterial ?? DefaultMaterial;
            set
            {
                m_SharedMaterial = value;
                m_OwnsMaterial = false;
            }
        }

        public Material material
        {
            get
            {
                if (!m_OwnsMaterial)
                {
                    Material source = sharedMaterial;
                    m_SharedMaterial = source is null ? new Material(Shader.Find("Standard")) : new Material(source) { name = source.name + " (Instance)" };
                    m_OwnsMaterial = true;
                }
                return m_SharedMaterial;
            }
            set => sharedMaterial = value;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        private static Material s_Default;

        internal override Material DefaultMaterial => s_Default ??= new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        /// <summary>
        /// Unity gives this filter its own copy of the shared mesh on the first read; this stub
        /// returns and sets sharedMesh itself, so a change reaches every filter that shares the
        /// mesh.
        /// </summary>
        public Mesh mesh
        {
            get => sharedMesh;
            set => sharedMesh = value;
        }
    }

    /// <summary>
    /// Camera.main is the first active, enabled camera tagged "MainCamera". Conversions use the
    /// camera's pixel rectangle on the screen, its position and rotation (not its scale).
    /// </summary>
    public sealed class Camera : Behaviour
    {
        private static readonly List<Camera> s_All = new List<Camera>();

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get
            {
                foreach (Camera c in s_All)
                {
                    if (!c.m_Destroyed && c.isActiveAndEnabled && c.CompareTag("MainCamera"))
                        return c;
                }
                return null;
            }
        }

        internal override void EngineAwake() => s_All.Add(this);

        internal override void EngineDestroy() => s_All.Remove(this);

        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);

        public float aspect => pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1f;

        /// <summary>Viewport point (0..1, z = distance in front of the camera) to world space.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float halfH = orthographic ? orthographicSize : v.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            Vector3 local = new Vector3((v.x * 2f - 1f) * halfH * aspect, (v.y * 2f - 1f) * halfH, v.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float halfH = orthographic ? orthographicSize : local.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            if (halfH == 0)
                return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (halfH * aspect) * 0.5f + 0.5f, local.y / halfH * 0.5f + 0.5f, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 s)
        {
            Rect r = pixelRect;
            return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 v)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
    }

    /// <summary>Drawing calls do nothing: there is no frame buffer.</summary>
    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;

        public static void DrawTexture(Rect screenRect, Texture texture)
        {
        }
    }

    /// <summary>
    /// Both calls are empty in this stub, so no matrix is loaded and nothing is cleared, where
    /// Unity's GL acts on the active render target.
    /// </summary>
    public static class GL
    {
        public static void LoadPixelMatrix(float left, float right, float bottom, float top)
        {
        }

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f)
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly,
    }
}

namespace UnityEngine.Experimental.Rendering.Universal
{
    /// <summary>URP 2D light: holds its settings.</summary>
    public sealed class Light2D : Behaviour
    {
        public enum LightType
        {
            Parametric,
            Freeform,
            Sprite,
            Point,
            Global,
        }

        public LightType lightType { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float pointLightOuterRadius { get; set; } = 1f;
    }
}
