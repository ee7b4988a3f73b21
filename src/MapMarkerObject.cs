/*
 * Each time it is enabled, this waits three seconds, hands its own GameObject to the exit map
 * marker as its target and activates that marker. Three seconds later it repeats the same
 * assignment, then asks the level task stats, if present, to show a path to the target.
 */
using System.Collections;
using dalvinia;
using UnityEngine;

public class MapMarkerObject : MonoBehaviour
{
    void OnEnable()
    {
        StartCoroutine(delayedEnable());
    }

    private IEnumerator delayedEnable()
    {
        yield return new WaitForSeconds(3);
        GameRoomManager.instance.gameRoomControlsManager.exitMapMarker.mapMarkerObject = gameObject;
        GameRoomManager.instance.gameRoomControlsManager.exitMapMarker.gameObject.SetActive(true);
        yield return new WaitForSeconds(3);
        GameRoomManager.instance.gameRoomControlsManager.exitMapMarker.mapMarkerObject = gameObject;
        GameRoomManager.instance.gameRoomControlsManager.exitMapMarker.gameObject.SetActive(true);
        if (GameRoomManager.instance.gameRoomControlsManager.levelTaskStats)
        {
            GameRoomManager.instance.gameRoomControlsManager.levelTaskStats.ShowPathToTarget();
        }
    }
}
