// Stand-in for UnityEngine.UI's graphics: Graphic, MaskableGraphic, Text, Image, the mesh that a graphic
// builds (VertexHelper, UIVertex) and the mesh effects (BaseMeshEffect). They hold their values;
// nothing is drawn. A graphic marked dirty rebuilds its mesh (OnPopulateMesh, then each enabled mesh
// effect's ModifyMesh) at the start of the next frame or on Canvas.ForceUpdateCanvases.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>One vertex of a UI graphic's mesh.</summary>
    public struct UIVertex
    {
        /// <summary>
        /// Only position and colour are kept; Unity's UIVertex also carries a normal, a tangent and
        /// UV channels.
        /// </summary>
        public Vector3 position;
        public Color32 color;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultMaterial;

        static Graphic() { Host.HostReset += () => defaultMaterial = null; }

        /// <summary>The material shared by every graphic that has none of its own.</summary>
        public static Material defaultGraphicMaterial
        {
            get
            {
                if (defaultMaterial == null)
                {
                    defaultMaterial = (Material)Activator.CreateInstance(typeof(Material), true);
                    defaultMaterial.name = "Default UI Material";
                }
                return defaultMaterial;
            }
        }

        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        [NonSerialized] internal VertexHelper mesh;

        public virtual Color color
        {
            get { return m_Color; }
            set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
            set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); }
        }

        public virtual Material materialForRendering { get { return material; } }

        public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetVerticesDirty() { GraphicRebuilds.Add(this); }
        /// <summary>
        /// Both kinds of dirt queue the same full mesh rebuild here; Unity rebuilds only the
        /// material after a material change.
        /// </summary>
        public virtual void SetMaterialDirty() { GraphicRebuilds.Add(this); }

        protected override void OnEnable() { SetAllDirty(); }
        protected override void OnDisable() { GraphicRebuilds.Remove(this); }

        /// <summary>Fills the mesh with one quad over the rect, in the graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
            Color32 c = color;
            vh.AddVert(new UIVertex { position = new Vector3(r.xMin, r.yMin), color = c });
            vh.AddVert(new UIVertex { position = new Vector3(r.xMin, r.yMax), color = c });
            vh.AddVert(new UIVertex { position = new Vector3(r.xMax, r.yMax), color = c });
            vh.AddVert(new UIVertex { position = new Vector3(r.xMax, r.yMin), color = c });
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        internal void Rebuild()
        {
            var vh = new VertexHelper();
            try
            {
                OnPopulateMesh(vh);
                foreach (BaseMeshEffect effect in GetComponents<BaseMeshEffect>())
                    if (effect.enabled) effect.ModifyMesh(vh);
            }
            catch (Exception e) { Host.LogException(e); }
            mesh = vh;
        }
    }

    /// <summary>The graphics waiting for a mesh rebuild.</summary>
    internal static class GraphicRebuilds
    {
        static readonly List<Graphic> dirty = new List<Graphic>();

        static GraphicRebuilds()
        {
            Host.FrameStarted += Run;
            Host.HostReset += () => dirty.Clear();
        }

        internal static void Add(Graphic g) { if (!dirty.Contains(g)) dirty.Add(g); }
        internal static void Remove(Graphic g) { dirty.Remove(g); }

        internal static void Run()
        {
            Graphic[] now = dirty.ToArray();
            dirty.Clear();
            foreach (Graphic g in now)
                if (g != null && g.isActiveAndEnabled && !g.gameObject.isAsset) g.Rebuild();
        }
    }

    public class MaskableGraphic : Graphic { }

    /// <summary>
    /// Text builds no glyphs in this stub: its mesh is Graphic's single quad whatever the string,
    /// while Unity's Text emits a quad per character.
    /// </summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { value = value ?? ""; if (m_Text == value) return; m_Text = value; SetVerticesDirty(); }
        }
    }

    /// <summary>
    /// Image's mesh is also the plain quad, and the sprite plays no part in it; Unity's Image
    /// builds its mesh from the sprite.
    /// </summary>
    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); }
        }
    }

    /// <summary>A graphic's mesh while it is built: vertices and triangles.</summary>
    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> vertices = new List<UIVertex>();
        readonly List<int> indices = new List<int>();

        public int currentVertCount { get { return vertices.Count; } }
        public int currentIndexCount { get { return indices.Count; } }

        public void Clear() { vertices.Clear(); indices.Clear(); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = vertices[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { vertices[i] = vertex; }
        public void AddVert(UIVertex v) { vertices.Add(v); }
        public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }
        public void Dispose() { Clear(); }
    }

    /// <summary>A component that changes the mesh of the graphic on its GameObject.</summary>
    public abstract class BaseMeshEffect : UIBehaviour
    {
        [NonSerialized] Graphic m_Graphic;

        protected Graphic graphic
        {
            get { if (m_Graphic == null) m_Graphic = GetComponent<Graphic>(); return m_Graphic; }
        }

        protected override void OnEnable() { if (graphic != null) graphic.SetVerticesDirty(); }
        protected override void OnDisable() { if (graphic != null) graphic.SetVerticesDirty(); }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
