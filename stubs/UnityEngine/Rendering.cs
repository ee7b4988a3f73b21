// Stand-in for Unity's rendering types: textures, materials, shaders and renderers hold their values;
// nothing is drawn. Missing art is a blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    internal static class Placeholder
    {
        /// <summary>The asset types that Resources.Load answers with a blank placeholder when nothing was registered.</summary>
        internal static bool IsArt(Type t)
        {
            return typeof(Texture).IsAssignableFrom(t) || t == typeof(Sprite) || t == typeof(Material) || t == typeof(Mesh)
                || t == typeof(Shader) || t == typeof(ShaderVariantCollection) || t == typeof(AnimationClip) || t == typeof(Avatar);
        }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum RenderTextureFormat { ARGB32 = 0, RGB111110Float = 22 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    public class Texture : Object
    {
        protected int texWidth = 4, texHeight = 4;

        protected Texture() { }

        public int width { get { return texWidth; } }
        public int height { get { return texHeight; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;

        Texture2D() { }

        public Texture2D(int width, int height) { texWidth = Mathf.Max(1, width); texHeight = Mathf.Max(1, height); }

        /// <summary>The pixels, blank until something writes them.</summary>
        public Color32[] GetPixels32()
        {
            return pixels == null ? new Color32[texWidth * texHeight] : (Color32[])pixels.Clone();
        }

        /// <summary>
        /// Packs the textures into this one in shelves (tallest first), halving their size until the
        /// atlas fits maximumAtlasSize; the atlas gets power-of-two sides. Answers each texture's rect
        /// in 0..1 atlas space, in input order.
        /// </summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            int n = textures.Length;
            var x = new int[n]; var y = new int[n]; var w = new int[n]; var h = new int[n];
            int[] order = Enumerable.Range(0, n).OrderByDescending(i => textures[i] == null ? 0 : textures[i].height).ToArray();
            int usedW, usedH;
            float scale = 1f;
            while (true)
            {
                int cx = 0, cy = 0, rowH = 0;
                usedW = 0;
                foreach (int i in order)
                {
                    Texture2D t = textures[i];
                    w[i] = t == null ? 0 : Mathf.Max(1, (int)(t.width * scale));
                    h[i] = t == null ? 0 : Mathf.Max(1, (int)(t.height * scale));
                    if (cx > 0 && cx + w[i] > maximumAtlasSize) { cy += rowH + padding; cx = 0; rowH = 0; }
                    x[i] = cx; y[i] = cy;
                    cx += w[i] + padding;
                    rowH = Mathf.Max(rowH, h[i]);
                    usedW = Mathf.Max(usedW, x[i] + w[i]);
                }
                usedH = cy + rowH;
                if (usedW <= maximumAtlasSize && usedH <= maximumAtlasSize || scale < 1e-3f) break;
                scale *= 0.5f;
            }
            texWidth = Mathf.Min(maximumAtlasSize, Mathf.NextPowerOfTwo(Mathf.Max(1, usedW)));
            texHeight = Mathf.Min(maximumAtlasSize, Mathf.NextPowerOfTwo(Mathf.Max(1, usedH)));
            pixels = null;
            if (textures.Any(t => t != null && t.pixels != null))
            {
                pixels = new Color32[texWidth * texHeight];
                for (int i = 0; i < n; i++)
                {
                    Texture2D t = textures[i];
                    if (t == null || t.pixels == null) continue;
                    for (int py = 0; py < h[i] && y[i] + py < texHeight; py++)
                        for (int px = 0; px < w[i] && x[i] + px < texWidth; px++)
                            pixels[(y[i] + py) * texWidth + x[i] + px] = t.pixels[(py * t.height / h[i]) * t.width + px * t.width / w[i]];
                }
            }
            var rects = new Rect[n];
            for (int i = 0; i < n; i++)
                rects[i] = new Rect((float)x[i] / texWidth, (float)y[i] / texHeight, (float)w[i] / texWidth, (float)h[i] / texHeight);
            return rects;
        }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> pool = new List<RenderTexture>();
        internal int depth;
        internal RenderTextureFormat format;
        internal int antiAliasing = 1;

        static RenderTexture() { Host.HostReset += pool.Clear; }

        RenderTexture() { }

        public RenderTexture(int width, int height, int depth)
        {
            texWidth = width; texHeight = height; this.depth = depth;
        }

        /// <summary>A released temporary of the same description, else a new one.</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing)
        {
            // readWrite is neither matched nor stored here, so a request that differs only in it
            // can reuse a pooled texture; in Unity it decides whether the texture does sRGB
            // conversion.
            RenderTexture rt = pool.FirstOrDefault(r => r != null && r.width == width && r.height == height && r.depth == depthBuffer && r.format == format && r.antiAliasing == antiAliasing);
            if (rt != null)
            {
                pool.Remove(rt);
                return rt;
            }
            return new RenderTexture(width, height, depthBuffer) { format = format, antiAliasing = antiAliasing };
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            // Released temporaries stay in the pool until Host.HostReset clears it, whereas Unity
            // frees a temporary that has gone unused for a few frames.
            if (temp != null && !pool.Contains(temp)) pool.Add(temp);
        }
    }

    public class Sprite : Object { }

    /// <summary>A shader is known by its name; Find hands out one per name.</summary>
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly List<string> idNames = new List<string>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

        static Shader() { Host.HostReset += () => { globals.Clear(); shaders.Clear(); }; }

        Shader() { }

        public static Shader Find(string name)
        {
            Shader s;
            // Any name gives a shader here, made on first ask, whereas Unity's Find answers null
            // for a shader it does not know.
            if (!shaders.TryGetValue(name, out s) || s == null) shaders[name] = s = new Shader { name = name };
            return s;
        }

        /// <summary>Property ids last for the process, as Unity's do, so they are kept across Host.Reset.</summary>
        public static int PropertyToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id))
            {
                id = idNames.Count;
                ids[name] = id;
                idNames.Add(name);
            }
            return id;
        }

        internal static string NameOf(int id) { return id >= 0 && id < idNames.Count ? idNames[id] : "#" + id; }

        public static void SetGlobalVector(string name, Vector4 value) { globals[name] = value; }
        public static void SetGlobalColor(string name, Color value) { globals[name] = value; }
        public static void SetGlobalTexture(string name, Texture value) { globals[name] = value; }
        public static void SetGlobalMatrix(string name, Matrix4x4 value) { globals[name] = value; }
    }

    public class ShaderVariantCollection : Object
    {
        /// <summary>Nothing is drawn, so there is nothing to compile.</summary>
        public void WarmUp() { }
    }

    /// <summary>A material keeps the values its properties are given; "_Color" starts white, others at zero.</summary>
    public class Material : Object
    {
        Shader materialShader;
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        Material() { }

        public Material(Shader shader) { materialShader = shader; }

        public Material(Material source)
        {
            name = source.name;
            materialShader = source.materialShader;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public Shader shader { get { return materialShader; } set { materialShader = value; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public Texture mainTexture
        {
            get { Texture t; return textures.TryGetValue("_MainTex", out t) ? t : null; }
            set { textures["_MainTex"] = value; }
        }

        public Vector2 mainTextureOffset
        {
            get { Vector2 v; return offsets.TryGetValue("_MainTex", out v) ? v : Vector2.zero; }
            set { offsets["_MainTex"] = value; }
        }

        public void SetColor(string name, Color value) { colors[name] = value; }

        public Color GetColor(string name)
        {
            Color c;
            return colors.TryGetValue(name, out c) ? c : name == "_Color" ? Color.white : Color.clear;
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float f; return floats.TryGetValue(name, out f) ? f : 0f; }
        public void SetTextureOffset(int nameID, Vector2 value) { offsets[Shader.NameOf(nameID)] = value; }
    }

    public static class Graphics
    {
        /// <summary>Nothing is drawn: the destination keeps what it held.</summary>
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        static RenderSettings() { Host.HostReset += () => fog = false; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        static QualitySettings() { Host.HostReset += () => vSyncCount = 1; }
    }

    /// <summary>
    /// A renderer's material slots. Like Unity, material and materials hand out this renderer's own
    /// copy of each shared material on first use (an empty slot gets a blank material), while
    /// sharedMaterial(s) are the assets themselves. A clone shares the copies until it asks for its own.
    /// </summary>
    public class Renderer : Component
    {
        Material[] slots = new Material[1];
        [NonSerialized] bool[] owned;

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;

        /// <summary>True while the object is active and some live camera has it in view.</summary>
        public bool isVisible { get { return gameObject.activeInHierarchy && Camera.Sees(transform.position); } }

        public Material sharedMaterial
        {
            get { return slots.Length > 0 ? slots[0] : null; }
            set
            {
                if (slots.Length == 0) slots = new Material[1];
                slots[0] = value;
                if (owned != null && owned.Length > 0) owned[0] = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])slots.Clone(); }
            set { slots = value == null ? new Material[0] : (Material[])value.Clone(); owned = null; }
        }

        public Material material
        {
            get
            {
                if (slots.Length == 0) slots = new Material[1];
                return Own(0);
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < slots.Length; i++) Own(i);
                return (Material[])slots.Clone();
            }
            set { sharedMaterials = value; }
        }

        Material Own(int i)
        {
            if (owned == null || owned.Length != slots.Length) Array.Resize(ref owned, slots.Length);
            if (!owned[i])
            {
                Material shared = slots[i];
                slots[i] = shared == null ? new Material((Shader)null) { name = "Default-Material (Instance)" } : new Material(shared) { name = shared.name + " (Instance)" };
                owned[i] = true;
            }
            return slots[i];
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        Transform[] boneArray = new Transform[0];

        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get { return (Transform[])boneArray.Clone(); } set { boneArray = value == null ? new Transform[0] : (Transform[])value.Clone(); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];

        public float widthMultiplier { get; set; } = 1f;
        public int positionCount { get { return points.Length; } set { Array.Resize(ref points, Mathf.Max(0, value)); } }

        /// <summary>Sets the first positionCount points from the array, as Unity does.</summary>
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < points.Length && i < positions.Length; i++) points[i] = positions[i];
        }
    }

    public class TrailRenderer : Renderer
    {
        /// <summary>The trail has no points: nothing moves it while nothing is drawn.</summary>
        public void Clear() { }
    }
}
