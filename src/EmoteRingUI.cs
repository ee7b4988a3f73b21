/*
 * Forwards the chosen emote index to the local player's CharacterFight component.
 */
using UnityEngine;
using dalvinia;

public class EmoteRingUI : MonoBehaviour
{
    public void ShowEmote(int selected) {
        GameRoomManager.instance.localPlayerObject.GetComponent<CharacterFight>().ShowEmote(selected);
    }
}
