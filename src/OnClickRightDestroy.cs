/*
 * On a right-press message, destroys this object across the network through PhotonNetwork.Destroy.
 */
using UnityEngine;

public class OnClickRightDestroy : UnityEngine.MonoBehaviour
{
    public OnClickRightDestroy()
    {
    }

    public void OnPressRight()
    {
        Debug.Log("RightClick Destroy");

        PhotonNetwork.Destroy(this.gameObject);
    }
}
