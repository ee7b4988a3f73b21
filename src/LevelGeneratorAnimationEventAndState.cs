/*
 * Serializable record pairing a tile index and a level object id with an animation event name and
 * a boolean state.
 */
using UnityEngine;

[System.Serializable]
public class LevelGeneratorAnimationEventAndState
{
    public short tileIndex;
    public short levelObjectId;
    public string eventName;
    public bool state;

    public LevelGeneratorAnimationEventAndState(short in1, short in2, string in3, bool in4)
    {
        tileIndex = in1;
        levelObjectId = in2;
        eventName = in3;
        state = in4;
    }
}
