/*
 * Tells GameRoomManager to set the light to enableLight when a Player-tagged collider enters, and
 * to its opposite when that collider leaves.
 */
using UnityEngine;

public class NoLightZoneTrigger : MonoBehaviour
{

    public bool enableLight;

    private void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            GameRoomManager.instance.ChangeLight(enableLight);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            GameRoomManager.instance.ChangeLight(!enableLight);
        }
    }
}
