// Stand-in for UnityEngine.UI's CanvasScaler: on enable and each frame it works out the root canvas's
// scale factor from the screen size and hands it to the Canvas; subclasses override the handlers.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        /// <summary>
        /// This stub has no ConstantPhysicalSize mode or its DPI fields, unlike Unity's
        /// CanvasScaler, which offers that third mode.
        /// </summary>
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1 }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        [SerializeField] protected ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] protected float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] protected float m_ScaleFactor = 1f;
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] protected float m_MatchWidthOrHeight;
        Canvas scaledCanvas;

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }
        public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); } }
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
        public ScreenMatchMode screenMatchMode { get { return m_ScreenMatchMode; } set { m_ScreenMatchMode = value; } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }

        protected override void OnEnable()
        {
            scaledCanvas = GetComponent<Canvas>();
            Handle();
        }

        protected override void OnDisable()
        {
            SetScaleFactor(1f);
            SetReferencePixelsPerUnit(100f);
        }

        protected virtual void Update() { Handle(); }

        /// <summary>Scales a root screen-space canvas by the chosen mode; a world-space canvas keeps its scale.</summary>
        protected virtual void Handle()
        {
            // A world-space canvas is left untouched here, unlike Unity, which sets its scale
            // factor from dynamicPixelsPerUnit and its reference pixels per unit.
            if (scaledCanvas == null || !scaledCanvas.isRootCanvas || scaledCanvas.renderMode == RenderMode.WorldSpace) return;
            if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize) HandleScaleWithScreenSize();
            else HandleConstantPixelSize();
        }

        protected virtual void HandleConstantPixelSize()
        {
            SetScaleFactor(m_ScaleFactor);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
        }

        /// <summary>Scales the reference resolution to the screen: width against height by the match
        /// value (averaged in log space), or the smaller ratio (Expand) or the larger (Shrink).</summary>
        protected virtual void HandleScaleWithScreenSize()
        {
            float widthRatio = Screen.width / m_ReferenceResolution.x;
            float heightRatio = Screen.height / m_ReferenceResolution.y;
            float scale;
            switch (m_ScreenMatchMode)
            {
                case ScreenMatchMode.Expand: scale = Mathf.Min(widthRatio, heightRatio); break;
                case ScreenMatchMode.Shrink: scale = Mathf.Max(widthRatio, heightRatio); break;
                default:
                    scale = Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(widthRatio, 2f), Mathf.Log(heightRatio, 2f), m_MatchWidthOrHeight));
                    break;
            }
            SetScaleFactor(scale);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
        }

        protected void SetScaleFactor(float scaleFactor)
        {
            if (scaledCanvas != null) scaledCanvas.scaleFactor = scaleFactor;
        }

        protected void SetReferencePixelsPerUnit(float referencePixelsPerUnit)
        {
            if (scaledCanvas != null) scaledCanvas.referencePixelsPerUnit = referencePixelsPerUnit;
        }
    }
}
