/*
 * Turns the party's task state into one line of HUD text and, on request, aims the room controls'
 * path renderer at the exit marker; both read shared objects and keep no state of their own.
 */
using UnityEngine;
using TMPro;
using dalvinia;

/// <summary>
/// The HUD line for the level's task. SetTaskState writes the party's task progress into
/// taskText; ShowPathToTarget draws the route from the local player to the object the exit
/// marker points at, through the HUD's MapNavigationPointRenderer.
/// </summary>
public class LevelTaskStats : MonoBehaviour
{
    public TextMeshProUGUI taskText;

    public void SetTaskState(PartyTaskStates in_state)
    {
        // With no text field or no state the previous text stays on screen.
        if (!taskText || in_state == null)
        {
            return;
        }

        // A task type matching none of these branches also leaves the text unchanged.
        if (in_state.taskType == PartyTaskType.killall)
        {
            taskText.text = "Kill: " + in_state.creaturesToKillDone + "/" + in_state.creaturesToKillNeed;
        }
        else if (in_state.taskType == PartyTaskType.waves)
        {
            taskText.text = "Waves left: " + in_state.wavesLeft.ToString("F0");
        }
        else if (in_state.taskType == PartyTaskType.survive)
        {
            // CeilToInt rounds the remaining time up, so 4.2 seconds shows "5s" and "0s" appears
            // only once the timer has fully run out.
            taskText.text = "Survive: " + Mathf.CeilToInt(in_state.secondsToComplete) + "s  Kill: " + in_state.creaturesToKillDone + "/" + in_state.creaturesToKillNeed;
        }
        else if (in_state.taskType == PartyTaskType.stealdata)
        {
            // The data-stealing task reuses wavesLeft as its count of remaining data points.
            taskText.text = "Data points left: " + in_state.wavesLeft.ToString("F0") + "  Data: " + in_state.progress.ToString("F0") + "%";
        }
        else if (in_state.taskType == PartyTaskType.killtargets)
        {
            taskText.text = "Targets: " + in_state.creaturesToKillDone + "/" + in_state.creaturesToKillNeed;
        }
    }

    public void ShowPathToTarget()
    {
        // Without the room manager or its controls there is nothing to draw on, so the call does
        // nothing.
        if (!GameRoomManager.instance || !GameRoomManager.instance.gameRoomControlsManager)
        {
            return;
        }

        GameRoomControlsManager controls = GameRoomManager.instance.gameRoomControlsManager;
        MapNavigationPointRenderer pathRenderer = controls.mapNavigationPointRenderer;
        // If any link is missing, the renderer keeps its previous target and path.
        if (pathRenderer && controls.exitMapMarker && controls.exitMapMarker.mapMarkerObject)
        {
            pathRenderer.target = controls.exitMapMarker.mapMarkerObject.transform;
            pathRenderer.CreatePath();
        }
    }
}
