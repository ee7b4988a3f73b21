/*
 * Shows the map UI held by PhotonGameManager, but only when a UIMenuSingleton instance exists.
 */
using UnityEngine;

public class OpenMapFromMenu : MonoBehaviour
{
    public void OpenMap()
    {
        if (UIMenuSingleton.instance)
            dalvinia.PhotonGameManager.instance.mapUI.SetActive(true);
    }
}
