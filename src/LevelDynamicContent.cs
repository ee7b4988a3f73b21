/*
 * Draws a random variant for each listed item, either at Start when randomOnStart is set or on
 * call, and records each item's resulting index in its pair.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class LevelDynamicContentPair
{
    public LevelDynamicItem item;
    public int activeId;
}

public class LevelDynamicContent : MonoBehaviour
{
    public LevelDynamicContentPair[] dynamicContent; 
    
    public bool randomOnStart = false;

    /// <summary>
    ///  On scneario creation
    /// </summary>
    void Start()
    {
        if (randomOnStart)
        {
            ActivateRandom();
        }
    }

    public void ActivateRandom()
    {
        foreach (LevelDynamicContentPair pair in dynamicContent)
        {
            if (pair != null)
            {
                if (pair.item)
                {
                    // If the item rejects the draw, for example because it has no variants, this
                    // keeps its previous index, or -1 if none was set.
                    pair.activeId = pair.item.ActivateRandom();
                }
            }
        }
    }
}
