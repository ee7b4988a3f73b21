/*
 * Shows up to three player slots on a map loading screen. Init hides every slot and its camera
 * object. Each ShowPlayerN then fills one slot's name and avatar and turns on that slot and its
 * camera, independently of the other slots.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using Object = UnityEngine.Object;

namespace dalvinia
{
public class MapLoadingScreenUI : MonoBehaviour
{
    public TextMeshProUGUI mapDescritptionText;
    public TextMeshProUGUI mapNameText;
    public TextMeshProUGUI player1NameText;
    public TextMeshProUGUI player2NameText;
    public TextMeshProUGUI player3NameText;

    public GameObject player1Object;
    public GameObject player2Object;
    public GameObject player3Object;

    public Image player1AvatarImage;
    public Image player2AvatarImage;
    public Image player3AvatarImage;

    public Transform player1Transform;
    public Transform player2Transform;
    public Transform player3Transform;

    public GameObject player1CameraObject;
    public GameObject player2CameraObject;
    public GameObject player3CameraObject;

    void Start()
    {

    }

    /// <summary>
    /// Call this before showing players, so slots from an earlier use do not stay visible.
    /// </summary>
    public void Init()
    {
        player1Object.SetActive(false);
        player2Object.SetActive(false);
        player3Object.SetActive(false);
        player1CameraObject.SetActive(false);
        player2CameraObject.SetActive(false);
        player3CameraObject.SetActive(false);
    }

    /// <summary>
    /// Slots that are not shown after Init stay hidden, so fewer than three players leave the
    /// remaining slots empty.
    /// </summary>
    public void ShowPlayer1(string _name, Sprite _sprite)
    {
        player1NameText.text = _name;
        player1AvatarImage.sprite = _sprite;
        player1CameraObject.SetActive(true);
        player1Object.SetActive(true);
    }

    public void ShowPlayer2(string _name, Sprite _sprite)
    {
        player2NameText.text = _name;
        player2AvatarImage.sprite = _sprite;
        player2Object.SetActive(true);
        player2CameraObject.SetActive(true);
    }

    public void ShowPlayer3(string _name, Sprite _sprite)
    {
        player3NameText.text = _name;
        player3AvatarImage.sprite = _sprite;
        player3Object.SetActive(true);
        player3CameraObject.SetActive(true);
    }

}
}
