// Stand-in for UnityEngine.UI's ScrollRect and RectMask2D: they hold their values; no layout is
// computed and nothing is clipped.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        float verticalPosition = 1f;

        /// <summary>0 is the bottom of the content, 1 the top; kept within 0..1.</summary>
        public float verticalNormalizedPosition
        {
            get { return verticalPosition; }
            set { verticalPosition = Mathf.Clamp01(value); }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour { }
}
