/*
 * Button hooks for trying PhotonGameManager's party rooms by hand: create, join or leave one fixed
 * room name and log the outcome, with Failed shared by create and join.
 */
using UnityEngine;
using dalvinia;

public class test_PhotonGameManager : MonoBehaviour
{

    public void CreateRoom()
    {
        PhotonGameManager.instance.CreatePartyRoom("lol_room", RoomCreated, Failed);
    }
    public void RoomCreated()
    {
        Debug.Log("Y! created Room;");
    }
    public void Failed()
    {
        Debug.Log("Failed;");
    }
    public void JoinRoom()
    {
        PhotonGameManager.instance.JoinPartyRoom("lol_room", RoomJoined, Failed);
    }
    public void RoomJoined()
    {
        Debug.Log("Y! joined Room;");
    }

    public void LeaveRoom()
    {
        PhotonGameManager.instance.LeavePartyRoom(RoomLeft);
    }
    public void RoomLeft()
    {
        Debug.Log("Y! left Room;");
    }
}
