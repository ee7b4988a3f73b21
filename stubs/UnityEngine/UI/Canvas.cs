// Stand-in for Unity's Canvas: it holds its render mode and the scale that a CanvasScaler gives it;
// nothing is drawn. ForceUpdateCanvases rebuilds the dirty graphics at once.
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        public float scaleFactor = 1f;
        public float referencePixelsPerUnit = 100f;

        /// <summary>True when no Canvas sits on a parent object.</summary>
        public bool isRootCanvas
        {
            get
            {
                for (Transform t = transform.parent; t != null; t = t.parent)
                    if (t.gameObject.GetComponent<Canvas>() != null) return false;
                return true;
            }
        }

        public static void ForceUpdateCanvases() { GraphicRebuilds.Run(); }
    }
}
