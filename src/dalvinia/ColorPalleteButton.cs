/*
 * Groups a Button and its TextMeshPro text so other code can reach both.
 */
namespace dalvinia
{
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class ColorPalleteButton : MonoBehaviour
    {
        public Button button;
        public TextMeshProUGUI text;
    }
}
