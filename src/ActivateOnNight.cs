using UnityEngine;

public class ActivateOnNight : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Only hides on non-night rooms; it never activates here, so an inactive object stays off.
        if (!GameRoomManager.instance.isNightRoom)
            gameObject.SetActive(false);

        GameRoomManager.instance.delegateLightChanged += LightChanged;
    }

    public void LightChanged()
    {
        gameObject.SetActive(GameRoomManager.instance.isNightRoom);
    }
}
