// Stand-in for Photon PUN classic's PhotonView and the pieces around it: Photon.MonoBehaviour,
// Photon.PunBehaviour, the PunRPC attribute, PhotonTargets, PhotonMessageInfo, PhotonStream and
// PhotonTransformView. RPCs run in this process on the view's own GameObject (see PhotonNetwork).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }

    /// <summary>PUN's callbacks as virtual methods; PhotonNetwork calls them by name, like every script's.</summary>
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnOwnershipRequest(object[] viewAndPlayer) { }
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public struct PhotonMessageInfo
{
    readonly double time;
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
    {
        sender = player;
        time = timestamp;
        photonView = view;
    }

    public double timestamp { get { return time; } }
}

/// <summary>The stream of OnPhotonSerializeView; with no other peer in the process nothing drives it.</summary>
public class PhotonStream
{
    readonly List<object> data = new List<object>();
    readonly bool writing;
    int next;

    public PhotonStream(bool write, object[] incomingData)
    {
        writing = write;
        if (incomingData != null) data.AddRange(incomingData);
    }

    public bool isWriting { get { return writing; } }
    public void SendNext(object obj) { if (writing) data.Add(obj); }
    public object ReceiveNext() { return !writing && next < data.Count ? data[next++] : null; }
}

/// <summary>Keeps the values a script gives it; there is no remote copy to move.</summary>
public class PhotonTransformView : UnityEngine.MonoBehaviour
{
    internal Vector3 speed;
    internal float turnSpeed;

    public void SetSynchronizedValues(Vector3 speed, float turnSpeed)
    {
        this.speed = speed;
        this.turnSpeed = turnSpeed;
    }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    [SerializeField] int viewIdField;
    /// <summary>The owner's actor number; 0 for an object of the scene, controlled by the master client.</summary>
    public int ownerId;
    public object[] instantiationData;
    internal bool instantiated;

    /// <summary>The view's network id. A scene's views get theirs from the scene (the start sets it); PhotonNetwork.Instantiate gives fresh ones.</summary>
    public int viewID
    {
        get { return viewIdField; }
        set
        {
            PhotonNetwork.Unregister(this);
            viewIdField = value;
            if (gameObject != null && !gameObject.isAsset) PhotonNetwork.Register(this);
        }
    }

    public bool isMine { get { return ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID; } }
    public PhotonPlayer owner { get { return PhotonNetwork.FindPlayer(ownerId); } }

    public static PhotonView Find(int viewID) { return PhotonNetwork.FindView(viewID); }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.SendRpc(this, methodName, target, parameters ?? new object[0]);
    }

    public void TransferOwnership(PhotonPlayer newOwner) { TransferOwnership(newOwner.ID); }
    public void TransferOwnership(int newOwnerId) { ownerId = newOwnerId; }

    /// <summary>Asks the owner for the view: the local player, who gets OnOwnershipRequest(view, player) on a later frame.</summary>
    public void RequestOwnership() { PhotonNetwork.RequestOwnership(this); }

    /// <summary>Sets the fields directly: PhotonNetwork.Instantiate marks the prefab's views this way while it clones them.</summary>
    internal void Prepare(int id, int owner, object[] data)
    {
        viewIdField = id;
        ownerId = owner;
        instantiationData = data;
    }

    void Awake() { if (viewIdField != 0) PhotonNetwork.Register(this); }
    void OnDestroy() { PhotonNetwork.Unregister(this); }

    public override string ToString() { return "View (" + viewIdField + ") " + name; }
}
