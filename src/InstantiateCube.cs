/*
 * On click while joined to a room, network-instantiates Prefab by its name, and InstantiateType
 * picks how.
 */
using UnityEngine;

public class InstantiateCube : UnityEngine.MonoBehaviour
{
    public GameObject Prefab;
    public int InstantiateType;
    public bool showGui;

    public InstantiateCube()
    {
    }

    private void OnClick()
    {
        if (PhotonNetwork.connectionStateDetailed != ClientState.Joined)
        {
            return;
        }

        // Type 0 spawns a player-owned copy three units above this object, type 1 spawns a
        // room-owned scene object five units above InputToEvent's last hit position, and other
        // values do nothing.
        switch (this.InstantiateType)
        {
            case 0:
                PhotonNetwork.Instantiate(Prefab.name, transform.position + 3 * Vector3.up, Quaternion.identity, (byte)0);
                break;
            case 1:
                PhotonNetwork.InstantiateSceneObject(Prefab.name, InputToEvent.inputHitPos + new Vector3(0f, 5f, 0f), Quaternion.identity, 0, null);
                break;
            default:
                break;
        }
    }
}
