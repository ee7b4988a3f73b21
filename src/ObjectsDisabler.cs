/*
 * Toggles a fixed list of GameObjects between active and inactive, with areDisabled tracking the
 * current state, and Start applies that state once if it is set to disabled.
 */
using UnityEngine;

public class ObjectsDisabler : MonoBehaviour
{
    public GameObject[] gameObjects;
    public bool areDisabled;

    void Start()
    {
        if (areDisabled)
            DisableObjects();
    }

    public void DisableObjects()
    {
        // Null or destroyed entries are skipped, since Unity's object bool check is false for
        // them.
        foreach (GameObject gobj in gameObjects)
        {
            if(gobj)
                gobj.SetActive(false);
        }
    }

    public void EnableObjects()
    {
        foreach (GameObject gobj in gameObjects)
        {
            if (gobj)
                gobj.SetActive(true);
        }
    }

    public void SwitchDisable()
    {
        if (areDisabled)
        {
            EnableObjects();
            areDisabled = false;
        }
        else
        {
            DisableObjects();
            areDisabled = true;
        }
    }
}
