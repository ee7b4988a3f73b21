// Stand-in for Coffee.UIExtensions' UIEffectCapturedImage: a UI graphic showing a capture of the
// screen. Nothing is drawn, so a capture is a blank texture and is only counted.
using UnityEngine;
using UnityEngine.UI;

namespace Coffee.UIExtensions
{
    public class UIEffectCapturedImage : MaskableGraphic
    {
        public Texture capturedTexture { get; private set; }
        public int captureCount { get; private set; }

        public void Capture()
        {
            captureCount++;
            capturedTexture = new Texture2D(1, 1);
        }
    }
}
