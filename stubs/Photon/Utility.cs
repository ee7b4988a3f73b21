// Stand-in for the PUN utility scripts that the game uses: SceneManagerHelper, InputToEvent,
// ColorPerPlayer and ExitGames.UtilityScripts.PlayerRoomIndexing.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class SceneManagerHelper
{
    public static int ActiveSceneBuildIndex { get { return SceneManager.GetActiveScene().buildIndex; } }
}

/// <summary>
/// The pointer on the camera it sits on: a press of the first button casts a ray through the
/// pointer and sends OnPress to what it hits (inputHitPos keeps the point hit), the release sends
/// OnRelease to that object and OnClick too if the pointer is still on it; a press of the second
/// button sends OnPressRight. A drag is the pointer moving while the first button is held,
/// DragVector the way it went since the press.
/// </summary>
public class InputToEvent : MonoBehaviour
{
    public static Vector3 inputHitPos;
    Vector2 pressPosition;
    bool pressed;
    GameObject pressedObject;

    public bool Dragging { get; private set; }
    public Vector2 DragVector { get { return Dragging ? (Vector2)Input.mousePosition - pressPosition : Vector2.zero; } }

    void Update()
    {
        if (pressed && !Input.GetKey(KeyCode.Mouse0))
        {
            pressed = false;
            GameObject released = pressedObject;
            pressedObject = null;
            if (released != null)
            {
                released.SendMessage("OnRelease", SendMessageOptions.DontRequireReceiver);
                RaycastHit now;
                if (Hit(out now) && now.collider.gameObject == released) released.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }
        }
        if (Input.GetMouseButtonDown(0))
        {
            pressed = true;
            pressPosition = Input.mousePosition;
            RaycastHit hit;
            if (Hit(out hit))
            {
                inputHitPos = hit.point;
                pressedObject = hit.collider.gameObject;
                pressedObject.SendMessage("OnPress", SendMessageOptions.DontRequireReceiver);
            }
        }
        if (Input.GetMouseButtonDown(1))
        {
            RaycastHit hit;
            if (Hit(out hit)) hit.collider.gameObject.SendMessage("OnPressRight", SendMessageOptions.DontRequireReceiver);
        }
        Dragging = pressed && ((Vector2)Input.mousePosition - pressPosition).sqrMagnitude > 0f;
    }

    /// <summary>What the ray from this camera through the pointer hits first.</summary>
    bool Hit(out RaycastHit hit)
    {
        Camera camera = GetComponent<Camera>();
        hit = new RaycastHit();
        return camera != null && Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit, 1000f, Physics.DefaultRaycastLayers);
    }
}

/// <summary>The colours that players get by their room index.</summary>
public class ColorPerPlayer : MonoBehaviour
{
    public Color[] Colors = { Color.red, Color.blue, Color.yellow, Color.green, Color.cyan, Color.magenta, Color.white, Color.grey };
}

namespace ExitGames.UtilityScripts
{
    /// <summary>Gives each player of the room an index: PlayerIds[index] is that player's ID.</summary>
    public class PlayerRoomIndexing : Photon.PunBehaviour
    {
        public static PlayerRoomIndexing instance;

        public int[] PlayerIds { get { return PhotonNetwork.playerList.Select(p => p.ID).OrderBy(id => id).ToArray(); } }

        void Awake() { instance = this; }
        void OnDestroy() { if (instance == this) instance = null; }
    }
}
