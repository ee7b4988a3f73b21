// Stand-in for Unity's Camera (a plain perspective projection over Screen.width/height), Light,
// Gizmos and the immediate-mode GUI: they hold their values; nothing is drawn (a GUI label's text is kept).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();
        const float near = 0.3f, far = 1000f;

        static Camera() { Host.HostReset += cameras.Clear; }

        public Camera() { cameras.Add(this); }

        public float fieldOfView { get; set; } = 60f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }

        /// <summary>The first enabled camera on an active scene object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c.destroyed);
                foreach (Camera c in cameras)
                    if (Live(c) && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>Each enabled camera renders: the started scripts on its GameObject get OnPreRender, then OnPostRender.</summary>
        internal static void Render()
        {
            cameras.RemoveAll(c => c.destroyed);
            foreach (Camera c in cameras.ToArray())
                foreach (string message in new[] { "OnPreRender", "OnPostRender" })
                    foreach (MonoBehaviour mb in c.GetComponents<MonoBehaviour>())
                        if (Live(c) && !mb.destroyed && mb.enabled && mb.started) Messages.Call(mb, message);
        }

        static bool Live(Camera c) { return c.gameObject != null && !c.gameObject.isAsset && c.isActiveAndEnabled; }

        /// <summary>Whether some live camera has the point in front of it and inside its view.</summary>
        internal static bool Sees(Vector3 point)
        {
            foreach (Camera c in cameras.ToArray())
            {
                if (c.destroyed || !Live(c)) continue;
                Vector3 s = c.WorldToScreenPoint(point);
                if (s.z > near && s.z < far && c.pixelRect.Contains(s)) return true;
            }
            return false;
        }

        Rect pixelRect
        {
            get
            {
                Rect r = rect;
                return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height);
            }
        }

        float aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

        /// <summary>World to camera space with the camera looking down -z, as Unity's view matrix is.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
        }

        public Matrix4x4 projectionMatrix { get { return Matrix4x4.Perspective(fieldOfView, aspect, near, far); } }

        /// <summary>Pixels from the bottom-left of the screen; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float depth = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            float nx = local.x / (depth * halfH * aspect), ny = local.y / (depth * halfH);
            Rect p = pixelRect;
            return new Vector3(p.x + (nx + 1f) * 0.5f * p.width, p.y + (ny + 1f) * 0.5f * p.height, local.z);
        }

        /// <summary>The ray from the near plane through that pixel.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Rect p = pixelRect;
            float halfH = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float nx = p.width > 0f ? (position.x - p.x) / p.width * 2f - 1f : 0f;
            float ny = p.height > 0f ? (position.y - p.y) / p.height * 2f - 1f : 0f;
            Vector3 local = new Vector3(nx * halfH * aspect, ny * halfH, 1f);
            Vector3 dir = transform.rotation * local;
            return new Ray(transform.position + dir * near, dir);
        }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }

    /// <summary>Gizmos are drawn by the editor only: the calls keep the colour and matrix and draw nothing.</summary>
    public static class Gizmos
    {
        static Gizmos() { Host.HostReset += () => { color = Color.white; matrix = Matrix4x4.identity; }; }

        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        static GUI() { Host.HostReset += () => { color = Color.white; labels.Clear(); }; }

        public static Color color { get; set; } = Color.white;

        /// <summary>The labels that each script drew in the last GUI pass, which the console device's `show` prints.</summary>
        internal static readonly Dictionary<MonoBehaviour, List<string>> labels = new Dictionary<MonoBehaviour, List<string>>();
        internal static MonoBehaviour drawing;

        /// <summary>Nothing is drawn; the text is kept for the script drawing it.</summary>
        public static void Label(Rect position, string text, GUIStyle style)
        {
            if (drawing == null) return;
            List<string> drawn;
            if (!labels.TryGetValue(drawing, out drawn)) labels[drawing] = drawn = new List<string>();
            drawn.Add(text);
        }
    }
}
