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
/// Follows the pointer: a drag is the pointer moving while the first button is held, DragVector
/// the way it went since the press. inputHitPos keeps the last point a press hit (nothing sets it:
/// no camera ray is cast here).
/// </summary>
public class InputToEvent : MonoBehaviour
{
    public static Vector3 inputHitPos;
    Vector2 pressPosition;
    bool pressed;

    public bool Dragging { get; private set; }
    public Vector2 DragVector { get { return Dragging ? (Vector2)Input.mousePosition - pressPosition : Vector2.zero; } }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            pressed = true;
            pressPosition = Input.mousePosition;
        }
        else if (!Input.GetKey(KeyCode.Mouse0)) pressed = false;
        Dragging = pressed && ((Vector2)Input.mousePosition - pressPosition).sqrMagnitude > 0f;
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
