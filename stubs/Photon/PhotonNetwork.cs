// Stand-in for Photon PUN classic's PhotonNetwork, NetworkingPeer, ClientState and DisconnectCause:
// the master server, the lobby and the rooms live in this process, and the local player is the only
// player and the master client of its room.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum ClientState
{
    PeerCreated, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, Joining, Joined, Leaving, Disconnecting, Disconnected
}

public enum DisconnectCause { DisconnectByClientTimeout }

/// <summary>The connection's settings; they are kept, nothing times out in the process.</summary>
public class NetworkingPeer
{
    public int DisconnectTimeout { get; set; } = 10000;
    public byte QuickResendAttempts { get; set; }
    public int SentCountAllowance { get; set; } = 7;
}

/// <summary>
/// Operations (connect, create, join, leave, lobby) are answered on a later frame, at the start of
/// the frame, with the callbacks PUN classic sends: by name, with Unity's SendMessage rule, to every
/// script of every active GameObject. While isMessageQueueRunning is false the answers, the
/// callbacks and the RPCs wait, and they run once it is true again; LoadLevel pauses it until the
/// scene has loaded.
/// </summary>
public static class PhotonNetwork
{
    class Pending
    {
        public int frame;
        public Action run;
    }

    const short GameFull = 32765, GameClosed = 32764, GameIdAlreadyExists = 32766, GameDoesNotExist = 32758, NoRandomMatchFound = 32760;

    static readonly List<Pending> incoming = new List<Pending>();
    static readonly List<Room> rooms = new List<Room>();
    static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    static ClientState state;
    static Room current;
    static string lastRoomName;
    static bool running, loadingLevel, processing, lobby, initialConnect;
    static int lastPlayerView, lastSceneView;
    static Type serverConnectionType;

    static PhotonNetwork()
    {
        Reset();
        Host.HostReset += Reset;
        Host.FrameStarted += RunIncoming;
    }

    static void Reset()
    {
        incoming.Clear(); rooms.Clear(); views.Clear();
        state = ClientState.PeerCreated;
        current = null; lastRoomName = null;
        running = true; loadingLevel = false; processing = false; lobby = false; initialConnect = false;
        lastPlayerView = 0; lastSceneView = 0;
        player = new PhotonPlayer(-1);
        networkingPeer = new NetworkingPeer();
        AuthValues = null; gameVersion = null;
        QuickResends = 0; MaxResendsBeforeDisconnect = 7;
        autoCleanUpPlayerObjects = true; autoJoinLobby = false;
        // SceneManager's own reset drops its listeners just before this one runs.
        SceneManager.sceneLoaded -= SceneLoaded;
        SceneManager.sceneLoaded += SceneLoaded;
    }

    // ---- settings and state ------------------------------------------------------------------

    public static NetworkingPeer networkingPeer { get; private set; }
    public static int QuickResends { get; set; }
    public static int MaxResendsBeforeDisconnect { get; set; }
    public static bool autoCleanUpPlayerObjects { get; set; }
    /// <summary>Off, as the game's settings had it: the game waits for OnConnectedToMaster. When on, the master joins the lobby and answers OnJoinedLobby instead.</summary>
    public static bool autoJoinLobby { get; set; }
    public static AuthenticationValues AuthValues { get; set; }
    public static string gameVersion { get; set; }

    public static PhotonPlayer player { get; private set; }
    public static string playerName { get { return player.NickName; } set { player.NickName = value; } }

    public static ClientState connectionStateDetailed { get { return state; } }
    public static bool connected { get { return !initialConnect && state != ClientState.PeerCreated && state != ClientState.Disconnecting && state != ClientState.Disconnected; } }
    public static bool inRoom { get { return state == ClientState.Joined; } }
    public static bool insideLobby { get { return lobby; } }
    public static bool isMasterClient { get { return inRoom; } }
    public static Room room { get { return current; } }
    public static PhotonPlayer masterClient { get { return current == null ? null : player; } }
    public static PhotonPlayer[] playerList { get { return current == null ? new PhotonPlayer[0] : current.players.ToArray(); } }
    public static int countOfRooms { get { return connected ? rooms.Count : 0; } }
    public static double time { get { return Time.time; } }

    /// <summary>
    /// The server the client is on, as a value of the game's own ServerConnection enum (src/ServerConnection.cs),
    /// which this assembly cannot name at compile time, so it is found by name when first asked for.
    /// </summary>
    public static dynamic Server
    {
        get
        {
            string name = state == ClientState.Joined || state == ClientState.Leaving ? "GameServer" : "MasterServer";
            if (serverConnectionType == null)
                serverConnectionType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("ServerConnection", false)).FirstOrDefault(t => t != null && t.IsEnum);
            return serverConnectionType == null ? name : Enum.Parse(serverConnectionType, name);
        }
    }

    public static bool isMessageQueueRunning
    {
        get { return running; }
        set
        {
            running = value;
            if (value) RunIncoming();
        }
    }

    // ---- the queue -----------------------------------------------------------------------------

    /// <summary>Runs run at the start of a later frame, once the message queue runs.</summary>
    static void Later(Action run) { incoming.Add(new Pending { frame = Time.frameCount, run = run }); }

    /// <summary>Runs run now, or as soon as the message queue runs again.</summary>
    static void WhenRunning(Action run)
    {
        if (running) run();
        else incoming.Add(new Pending { frame = int.MinValue, run = run });
    }

    static void RunIncoming()
    {
        if (processing) return;
        processing = true;
        try
        {
            while (running)
            {
                int i = incoming.FindIndex(p => p.frame < Time.frameCount);
                if (i < 0) break;
                Action run = incoming[i].run;
                incoming.RemoveAt(i);
                try { run(); }
                catch (Exception e) { Host.LogException(e); }
            }
        }
        finally { processing = false; }
    }

    /// <summary>Sends a PUN callback to every script of every active GameObject, as SendMessage would (arg null: no argument).</summary>
    static void Callback(string name, object arg = null)
    {
        WhenRunning(() =>
        {
            foreach (GameObject go in Host.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is UnityEngine.MonoBehaviour mb && !mb.destroyed) Messages.Send(mb, name, arg);
            }
        });
    }

    // ---- connection ----------------------------------------------------------------------------

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (state != ClientState.PeerCreated && state != ClientState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
            return false;
        }
        PhotonNetwork.gameVersion = gameVersion;
        state = ClientState.ConnectingToMasterserver;
        initialConnect = true;
        Later(() => ReachMaster(true));
        return true;
    }

    static void ReachMaster(bool connecting)
    {
        if (state != ClientState.ConnectingToMasterserver) return;
        initialConnect = false;
        if (connecting) player.UserId = AuthValues != null && !string.IsNullOrEmpty(AuthValues.UserId) ? AuthValues.UserId : Guid.NewGuid().ToString();
        state = ClientState.ConnectedToMaster;
        if (connecting) Callback("OnConnectedToPhoton");
        if (autoJoinLobby) EnterLobby();
        else Callback("OnConnectedToMaster");
    }

    /// <summary>Ends the connection: on a later frame the client is out of its room (no OnLeftRoom) and gets OnDisconnectedFromPhoton.</summary>
    public static void Disconnect()
    {
        if (state == ClientState.PeerCreated || state == ClientState.Disconnected) return;
        state = ClientState.Disconnecting;
        Later(() =>
        {
            if (current != null) LeaveCurrentRoom();
            lobby = false;
            initialConnect = false;
            state = ClientState.Disconnected;
            Callback("OnDisconnectedFromPhoton");
        });
    }

    /// <summary>
    /// The network drops (the console device's `disconnect`): PUN reports the client's timeout while it
    /// is still where it was, then the connection ends as Disconnect ends it; the chat's connections drop too.
    /// </summary>
    internal static void Drop()
    {
        ExitGames.Client.Photon.Chat.ChatClient.Drop();
        if (state == ClientState.PeerCreated || state == ClientState.Disconnected) return;
        Callback("OnConnectionFail", DisconnectCause.DisconnectByClientTimeout);
        Disconnect();
    }

    /// <summary>After a disconnect from a room: connects again and joins that room, if it still exists (a room ends with its last player).</summary>
    public static bool ReconnectAndRejoin()
    {
        if (state != ClientState.Disconnected || lastRoomName == null)
        {
            Debug.LogWarning("ReconnectAndRejoin() failed. The client is not disconnected from a room. Current state: " + state);
            return false;
        }
        state = ClientState.Joining;
        Later(() =>
        {
            Room found = rooms.FirstOrDefault(r => r.Name == lastRoomName);
            if (found != null && found.IsOpen && !IsFull(found))
            {
                Enter(found, false);
                return;
            }
            // The room is gone: the failure is answered, then the client is back on the master.
            FailJoin("OnPhotonJoinRoomFailed", GameDoesNotExist, "Game does not exist");
            state = ClientState.ConnectingToMasterserver;
            Later(() => ReachMaster(false));
        });
        return true;
    }

    // ---- lobby and rooms -----------------------------------------------------------------------

    static bool OnMaster(string operation)
    {
        if (connected && (state == ClientState.ConnectedToMaster || state == ClientState.JoinedLobby)) return true;
        Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Current state: " + state);
        return false;
    }

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (!connected || inRoom || state == ClientState.Leaving)
        {
            Debug.LogError("JoinLobby() failed. Client is not connected to the Master Server. Current state: " + state);
            return false;
        }
        // Sent before an answer to a create or join has come, it is answered after that one and
        // then finds the client in a room: it has nothing left to do.
        Later(() => { if (state == ClientState.ConnectedToMaster || state == ClientState.JoinedLobby) EnterLobby(); });
        return true;
    }

    static void EnterLobby()
    {
        lobby = true;
        state = ClientState.JoinedLobby;
        Callback("OnJoinedLobby");
        Callback("OnReceivedRoomListUpdate");
    }

    /// <summary>The rooms the lobby lists (visible ones, with their lobby properties) while inside the lobby.</summary>
    public static RoomInfo[] GetRoomList()
    {
        if (!lobby) return new RoomInfo[0];
        return rooms.Where(r => r.IsVisible).Select(r => new RoomInfo(r)).ToArray();
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!OnMaster("CreateRoom")) return false;
        string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
        RoomOptions options = roomOptions ?? new RoomOptions();
        state = ClientState.Joining;
        Later(() =>
        {
            if (rooms.Any(r => r.Name == name))
            {
                FailJoin("OnPhotonCreateRoomFailed", GameIdAlreadyExists, "A game with the specified id already exist.");
                return;
            }
            var created = new Room(name, options);
            rooms.Add(created);
            Enter(created, true);
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!OnMaster("JoinRoom")) return false;
        state = ClientState.Joining;
        Later(() =>
        {
            Room found = rooms.FirstOrDefault(r => r.Name == roomName);
            if (found == null) FailJoin("OnPhotonJoinRoomFailed", GameDoesNotExist, "Game does not exist");
            else if (!found.IsOpen) FailJoin("OnPhotonJoinRoomFailed", GameClosed, "Game closed");
            else if (IsFull(found)) FailJoin("OnPhotonJoinRoomFailed", GameFull, "Game full");
            else Enter(found, false);
        });
        return true;
    }

    /// <summary>Joins an open, visible, not full room whose lobby properties hold the expected values (maxPlayers 0: any size).</summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!OnMaster("JoinRandomRoom")) return false;
        state = ClientState.Joining;
        Later(() =>
        {
            Room found = rooms.FirstOrDefault(r => r.IsOpen && r.IsVisible && !IsFull(r)
                && (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers)
                && (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(e => Equals(r.LobbyProperties()[e.Key], e.Value))));
            if (found == null) FailJoin("OnPhotonRandomJoinFailed", NoRandomMatchFound, "No match found");
            else Enter(found, false);
        });
        return true;
    }

    static bool IsFull(Room r) { return r.MaxPlayers > 0 && r.PlayerCount >= r.MaxPlayers; }

    static void FailJoin(string callback, short code, string message)
    {
        if (state == ClientState.Joining) state = lobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
        Callback(callback, new object[] { code, message });
    }

    static void Enter(Room target, bool created)
    {
        current = target;
        lastRoomName = target.Name;
        player.ID = ++target.lastActor;
        target.players.Add(player);
        lobby = false;
        lastPlayerView = 0;
        lastSceneView = 0;
        state = ClientState.Joined;
        if (created) Callback("OnCreatedRoom");
        Callback("OnJoinedRoom");
    }

    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (!inRoom)
        {
            Debug.LogWarning("PhotonNetwork.LeaveRoom() failed. The client is not in a room. Current state: " + state);
            return false;
        }
        state = ClientState.Leaving;
        Later(() =>
        {
            LeaveCurrentRoom();
            state = ClientState.ConnectingToMasterserver;
            Callback("OnLeftRoom");
            Later(() => ReachMaster(false));
        });
        return true;
    }

    /// <summary>The player goes; a room without players ends. With autoCleanUpPlayerObjects the networked objects go too.</summary>
    static void LeaveCurrentRoom()
    {
        current.players.Remove(player);
        if (current.PlayerCount == 0) rooms.Remove(current);
        if (autoCleanUpPlayerObjects)
            foreach (PhotonView v in views.Values.ToArray())
                if (v != null && v.instantiated) UnityEngine.Object.Destroy(v.gameObject);
        current = null;
        player.ID = -1;
    }

    // ---- scenes --------------------------------------------------------------------------------

    public static void LoadLevel(string levelName)
    {
        bool known = false;
        for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++) known |= SceneManager.NameOf(i) == levelName;
        if (known) PauseForLoad();
        SceneManager.LoadScene(levelName);
    }

    public static void LoadLevel(int levelNumber)
    {
        if (levelNumber >= 0 && levelNumber < SceneManager.sceneCountInBuildSettings) PauseForLoad();
        SceneManager.LoadScene(levelNumber);
    }

    static void PauseForLoad()
    {
        running = false;
        loadingLevel = true;
    }

    static void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (!loadingLevel) return;
        loadingLevel = false;
        isMessageQueueRunning = true;
    }

    // ---- networked objects ---------------------------------------------------------------------

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return Instantiate(prefabName, position, rotation, group, null);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!inRoom)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + state);
            return null;
        }
        return Spawn(prefabName, position, rotation, data, player.ID);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!isMasterClient)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in a room.");
            return null;
        }
        return Spawn(prefabName, position, rotation, data, 0);
    }

    /// <summary>Clones the prefab from Resources. Its views carry the fresh ids while it is cloned, so the clone's Awake sees them.</summary>
    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, object[] data, int ownerId)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
            return null;
        }
        PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
        if (prefabViews.Length == 0)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Prefab must have a PhotonView component.");
            return null;
        }
        GameObject go;
        try
        {
            foreach (PhotonView v in prefabViews) v.Prepare(AllocateViewId(ownerId), ownerId, data);
            go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        }
        finally
        {
            foreach (PhotonView v in prefabViews) v.Prepare(0, 0, null);
        }
        foreach (PhotonView v in go.GetComponentsInChildren<PhotonView>(true))
        {
            v.instantiated = true;
            Register(v);
        }
        return go;
    }

    /// <summary>owner*1000 + n, n = 1..999, the next number not in use.</summary>
    static int AllocateViewId(int ownerId)
    {
        for (int tries = 0; tries < 999; tries++)
        {
            int n = ownerId == 0 ? lastSceneView = lastSceneView % 999 + 1 : lastPlayerView = lastPlayerView % 999 + 1;
            int id = ownerId * 1000 + n;
            if (FindView(id) == null) return id;
        }
        throw new InvalidOperationException("No free viewID left for owner " + ownerId + ".");
    }

    public static void Destroy(PhotonView targetView)
    {
        if (targetView == null) Debug.LogError("PhotonNetwork.Destroy() failed: the PhotonView is null or destroyed.");
        else Destroy(targetView.gameObject);
    }

    /// <summary>Destroys an object that this client controls (owner, or master client); outside a room only locally.</summary>
    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null) return;
        PhotonView[] found = targetGo.GetComponentsInChildren<PhotonView>(true);
        if (found.Length == 0)
        {
            Debug.LogError("Failed to 'network-remove' GameObject because it has no PhotonView components: " + targetGo);
            return;
        }
        if (inRoom && !found[0].isMine && !isMasterClient)
        {
            Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor master client: " + targetGo);
            return;
        }
        foreach (PhotonView v in found) Unregister(v);
        UnityEngine.Object.Destroy(targetGo);
    }

    internal static void Register(PhotonView view) { if (view.viewID != 0) views[view.viewID] = view; }

    internal static void Unregister(PhotonView view)
    {
        PhotonView known;
        if (views.TryGetValue(view.viewID, out known) && ReferenceEquals(known, view)) views.Remove(view.viewID);
    }

    internal static PhotonView FindView(int viewID)
    {
        PhotonView found;
        return views.TryGetValue(viewID, out found) && found != null ? found : null;
    }

    internal static PhotonPlayer FindPlayer(int id)
    {
        return current == null ? null : current.players.FirstOrDefault(p => p.ID == id);
    }

    // ---- RPC and ownership ---------------------------------------------------------------------

    /// <summary>
    /// Runs the call for the targets that include the local player: All and AllBuffered at once,
    /// MasterClient at once when this client is the master, the ViaServer ones on a later frame;
    /// Others and OthersBuffered reach nobody.
    /// </summary>
    internal static void SendRpc(PhotonView view, string methodName, PhotonTargets target, object[] args)
    {
        var info = new PhotonMessageInfo(player, time, view);
        switch (target)
        {
            case PhotonTargets.All:
            case PhotonTargets.AllBuffered:
                WhenRunning(() => ExecuteRpc(view, methodName, args, info));
                break;
            case PhotonTargets.MasterClient:
                if (isMasterClient) WhenRunning(() => ExecuteRpc(view, methodName, args, info));
                break;
            case PhotonTargets.AllViaServer:
            case PhotonTargets.AllBufferedViaServer:
                Later(() => ExecuteRpc(view, methodName, args, info));
                break;
        }
    }

    /// <summary>Calls, on each script of the view's GameObject, the [PunRPC] method of that name whose parameters take the arguments (and a PhotonMessageInfo last, if it asks for one).</summary>
    static void ExecuteRpc(PhotonView view, string methodName, object[] args, PhotonMessageInfo info)
    {
        if (view == null) return;
        bool found = false;
        foreach (Component c in view.gameObject.components.ToArray())
        {
            if (!(c is UnityEngine.MonoBehaviour mb) || mb.destroyed) continue;
            foreach (MethodInfo m in Messages.Find(mb.GetType(), methodName))
            {
                if (!m.IsDefined(typeof(PunRPC), true)) continue;
                object[] call = Fit(m.GetParameters(), args, info);
                if (call == null) continue;
                found = true;
                try
                {
                    object result = m.Invoke(mb, call);
                    if (result is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
                }
                catch (TargetInvocationException e) { Host.LogException(e.InnerException ?? e); }
                break;
            }
        }
        if (!found)
            Debug.LogError("RPC \"" + methodName + "\" found no [PunRPC] method that takes (" + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)) + ") on " + view.gameObject.name);
    }

    static object[] Fit(ParameterInfo[] ps, object[] args, PhotonMessageInfo info)
    {
        bool withInfo = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo);
        if (ps.Length != args.Length && !withInfo) return null;
        for (int i = 0; i < args.Length; i++)
            if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return null;
        return withInfo ? args.Concat(new object[] { info }).ToArray() : args;
    }

    internal static void RequestOwnership(PhotonView view)
    {
        PhotonPlayer requester = player;
        Later(() => { if (view != null) Callback("OnOwnershipRequest", new object[] { view, requester }); });
    }
}
