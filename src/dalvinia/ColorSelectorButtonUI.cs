/*
 * Groups a Button and an Image so other code can reach both together.
 */
namespace dalvinia
{
    using UnityEngine;
    using UnityEngine.UI;

    public class ColorSelectorButtonUI : MonoBehaviour
    {
        public Button button;
        public Image image;
    }
}
