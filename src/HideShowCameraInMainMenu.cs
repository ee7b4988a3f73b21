/*
 * After each scene load, fills party from PhotonGameManager if it is unset. HideShowCamera passes
 * the flag to the menu singleton when one exists and shows the party's small view when the camera
 * is shown.
 */
using UnityEngine;
using dalvinia;

public class HideShowCameraInMainMenu : MonoBehaviour
{
    public PartyInterface party;

    private void Awake() {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode) {
        // Unity's null check is also true for a destroyed party object, so a stale reference is
        // replaced as well.
        if(!party) {
            party = PhotonGameManager.instance.partyInterface;
        }
    }

    public void HideShowCamera(bool showCamera) {
        if(UIMenuSingleton.instance) {
            UIMenuSingleton.instance.HideShowCamera(showCamera);
        }
        if(party && showCamera) {
            party.ShowSmall();
        }
    }
}
