/*
 * Holds a living form's health bar, texts and billboard, and forwards the rotation request to the
 * billboard.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace dalvinia
{
public class LivingFormUI : MonoBehaviour
{
    public AI_UI_Healthbar healthShieldsBar;
    public Text speechText;
    public Text nameText;

    public Billboard billboard;

    public void BillboardRoatation()
    {
        billboard.LookAtCamera();
    }
}
}
