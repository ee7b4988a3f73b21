/*
 * When the master client joins a room, it spawns six "Physics Box" scene objects as two vertical
 * stacks at x = -4.5 and x = 4.5, at heights 3.5 to 5.5.
 */
using UnityEngine;

public class Demo2DJumpAndRun : MonoBehaviour
{
    public Demo2DJumpAndRun()
    {
    }

    private void OnJoinedRoom()
    {
        // Only the master client spawns, so the boxes are created by one client rather than by
        // every client that joins.
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(-4.5f, 5.5f, 0.0f), Quaternion.identity, 0, null);
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(-4.5f, 4.5f, 0.0f), Quaternion.identity, 0, null);
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(-4.5f, 3.5f, 0.0f), Quaternion.identity, 0, null);
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(4.5f, 5.5f, 0.0f), Quaternion.identity, 0, null);
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(4.5f, 4.5f, 0.0f), Quaternion.identity, 0, null);
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(4.5f, 3.5f, 0.0f), Quaternion.identity, 0, null);
    }
}
