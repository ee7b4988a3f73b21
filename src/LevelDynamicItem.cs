/*
 * Shows one variant object, picked by index or at random, hides all others and remembers which
 * index is shown.
 */
using UnityEngine;

public class LevelDynamicItem : MonoBehaviour
{
    public GameObject[] dynamicVariants;

    /// <summary>
    /// Stays -1 until an activation succeeds; failed calls leave it unchanged.
    /// </summary>
    private int activeId = -1;
    
    public int ActivateRandom()
    {
        // Integer Range excludes the maximum, so with 3 variants id is 0, 1 or 2.
        int id = Random.Range(0, dynamicVariants.Length);
        ActivateItem(id);

        return GetActiveId();
    }

    public bool ActivateItem(int id)
    {
        if (dynamicVariants.Length <= id || id < 0 || dynamicVariants[id] == false)
        {
            return false;
        }

        activeId = id;
        
        foreach (GameObject go in dynamicVariants)
        {
            if (go)
            {
                go.SetActive(false);
            }
        }    
        
        dynamicVariants[id].SetActive(true);
        return true;
    }

    public int GetActiveId()
    {
        return activeId;
    }
}
