/*
 * Switches groups of GameObjects on three triggers: a direct call to ActivateObjectsEvent, this
 * component being enabled, and it being disabled. For each trigger the first array is activated
 * before the second is deactivated, so an object listed in both ends up inactive.
 */
using UnityEngine;

public class ActivateObjects : MonoBehaviour
{

    public GameObject[] eventActivateObjects;
    public GameObject[] eventDeactivateObjects;
    public GameObject[] enableActivateObjects;
    public GameObject[] enableDeactivateObjects;
    public GameObject[] disableActivateObjects;
    public GameObject[] disableDectivateObjects;

    public void ActivateObjectsEvent()
    {
        foreach (GameObject obj in eventActivateObjects)
            obj.SetActive(true);

        foreach (GameObject obj in eventDeactivateObjects)
            obj.SetActive(false);
    }


    void OnEnable()
    {
        foreach (GameObject obj in enableActivateObjects)
            obj.SetActive(true);

        foreach (GameObject obj in enableDeactivateObjects)
            obj.SetActive(false);
    }

    void OnDisable()
    {
        foreach (GameObject obj in disableActivateObjects)
            obj.SetActive(true);

        foreach (GameObject obj in disableDectivateObjects)
            obj.SetActive(false);
    }


}
