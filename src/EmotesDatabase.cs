/*
 * Maps an emote index to its sprite and returns null when the index is past the array end.
 */
using UnityEngine;
using dalvinia;

public class EmotesDatabase : MonoBehaviour
{
    public Sprite[] emotes;

    public Sprite getEmoteSprite(int selectedOne) {
        if(emotes.Length > selectedOne) {
            
            return emotes[selectedOne];
        }
        else {
           
            return null;
        }
    }
}
