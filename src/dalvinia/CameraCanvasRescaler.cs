namespace dalvinia
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Scales against the area of the canvas camera's viewport rather than the whole screen.
    /// </summary>
    public class CameraCanvasRescaler : CanvasScaler
    {
        public const float kLogBase = 2.0f;

        private Canvas m_Canvas;

        protected override void OnEnable()
        {
            // Cached before base.OnEnable, which can run the scaling pass that reads m_Canvas.
            m_Canvas = GetComponent<Canvas>();
            base.OnEnable();
        }

        protected override void HandleScaleWithScreenSize()
        {
            Vector2 screenSize = new Vector2(Screen.width, Screen.height);

            // A camera rect of width 0.5 on a 1920 px screen scales against 960 px.
            if (m_Canvas.renderMode == RenderMode.ScreenSpaceCamera && m_Canvas.worldCamera != null)
            {
                screenSize.x *= m_Canvas.worldCamera.rect.width;
                screenSize.y *= m_Canvas.worldCamera.rect.height;
            }

            float scaleFactor = 0;

            switch (m_ScreenMatchMode)
            {
                case ScreenMatchMode.MatchWidthOrHeight:
                    {
                        // We take the log of the relative width and height before taking the average.
                        // Then we transform it back in the original space.
                        // the reason to transform in and out of logarithmic space is to have better behavior.
                        // If one axis has twice resolution and the other has half, it should even out if widthOrHeight value is at 0.5.
                        // In normal space the average would be (0.5 + 2) / 2 = 1.25
                        // In logarithmic space the average is (-1 + 1) / 2 = 0
                        float logWidth = Mathf.Log(screenSize.x / m_ReferenceResolution.x, kLogBase);
                        // Reference 1920x1080 with a 960x540 viewport gives log2 of -1 on both
                        // axes, so the scale is 0.5 for any match value.
                        float logHeight = Mathf.Log(screenSize.y / m_ReferenceResolution.y, kLogBase);
                        float logWeightedAverage = Mathf.Lerp(logWidth, logHeight, m_MatchWidthOrHeight);
                        scaleFactor = Mathf.Pow(kLogBase, logWeightedAverage);
                        break;
                    }
                case ScreenMatchMode.Expand:
                    // Expand takes the smaller ratio so the whole reference layout fits. 960x1080
                    // against 1920x1080 gives 0.5.
                    scaleFactor = Mathf.Min(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
                    break;
                case ScreenMatchMode.Shrink:
                    // Shrink takes the larger ratio so the layout fills the area and may crop. The
                    // same case gives 1.
                    scaleFactor = Mathf.Max(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
                    break;
            }

            SetScaleFactor(scaleFactor);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
        }
    }
}
