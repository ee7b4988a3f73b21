/*
 * Connects to Photon on start and logs the connection callbacks, the room counts and, while in the
 * lobby, each listed room name.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class MyPhotonStatsMaster : Photon.PunBehaviour
{
    public Text roomText;
    public byte Version = 1;

    // Use this for initialization
    void Start()
    {
        // The game version string joins Version and the scene build index, so Version 1 in scene 2
        // connects as "1.2" and is matched only with clients using that same string.
        PhotonNetwork.ConnectUsingSettings(Version + "." + SceneManagerHelper.ActiveSceneBuildIndex);
    }

    public override void OnConnectedToPhoton()
    {
        Debug.Log("OnConnectedToPhoton");
    }

    public override void OnConnectedToMaster()
    {
        Debug.Log("OnConnectedToMaster");
        Debug.Log(PhotonNetwork.gameVersion);
        Debug.Log(PhotonNetwork.countOfRooms);
        Debug.Log(PhotonNetwork.GetRoomList().Length);
    }

    public override void OnReceivedRoomListUpdate()
    {
        Debug.Log(PhotonNetwork.GetRoomList().Length);
        if (!PhotonNetwork.insideLobby)
            return;

        Debug.Log("Room names");
        foreach (RoomInfo info in PhotonNetwork.GetRoomList())
            Debug.Log(info.Name);
    }
}
