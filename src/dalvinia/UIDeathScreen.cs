/*
 * Turns the player camera's death glitch on while this screen is enabled and off when it is
 * disabled. It does nothing if the room manager has no player camera or the camera has no
 * UI_CamGlitch.
 */
using UnityEngine;

namespace dalvinia
{
    public class UIDeathScreen : MonoBehaviour
    {
        public void OnEnable()
        {
            if (!GameRoomManager.instance.playerCamera)
                return;

            UI_CamGlitch camGlitch = GameRoomManager.instance.playerCamera.GetComponent<UI_CamGlitch>();

            if (camGlitch)
            {
                camGlitch.GlitchDeath(true);
            }

        }

        public void OnDisable()
        {
            if (!GameRoomManager.instance.playerCamera)
                return;

            UI_CamGlitch camGlitch = GameRoomManager.instance.playerCamera.GetComponent<UI_CamGlitch>();

            if (camGlitch)
            {
                camGlitch.GlitchDeath(false);
            }
        }
    }
}
