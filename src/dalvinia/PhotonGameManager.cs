/*
 * Runs this client's side of the Photon party and match flow, and also handles the party stats,
 * the loot box results and some UI switches. Start connects using the PlayFab player name as
 * identity. OnConnectedToMaster then runs any action queued by a room leave and joins the lobby.
 * The create and join methods store success and failure delegates that the Photon callbacks
 * consume later. OnJoinedRoom loads the room's map and waits for it. The room creator then spawns
 * the party manager, the room rules and the level generator, whose levelGenerated callback creates
 * the player. A joining client creates its player at once and later moves it next to the master.
 * The fields isRoomMaster, first, rejoin and reconnection, plus the three stored delegates, carry
 * state between these callbacks, so their order matters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Photon;
using PlayFab.ClientModels;
using PlayFab;
using System.Linq;
using System.Collections;
using TMPro;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace dalvinia
{

	/// <summary>
	/// Photon.MonoBehaviour gives access to PUN's callbacks; the On... methods below are found and
	/// called by PUN through its message system, not by code in this class.
	/// </summary>
	public class PhotonGameManager : Photon.MonoBehaviour
	{
        /// <summary>
        /// Singleton set in Awake; the other methods reach shared UI through it, e.g.
        /// instance.ShowSyncUI and instance.uiLoadingMap.
        /// </summary>
        public static PhotonGameManager instance;

        [Header("Photon settings")]
		public byte Version = 1;

        public PhotonGameManagerParameters parameters;
        public PhotonChatClient photonChatClient;

        [Header(" ")]
        public string partyManagerPrefabName = "PartyMangerDefault";
        public string playerInstancePrefabName = "PlayerDefault";

        /// <summary>
        /// Set only by CreatePartyManager, which runs on the room creator or on a client that
        /// becomes master. It is destroyed over the network in LeavePartyRoom and OnLeftRoom.
        /// </summary>
        public PartyManager partyManager;
        public PartyInterface partyInterface;
        
		/// <summary>
		/// Networked player object made by CreatePlayerInstance and destroyed over the network in
		/// LeavePartyRoom.
		/// </summary>
		public GameObject playerInstance;

		public string levelGeneratorInstancePrefabName;
		/// <summary>
		/// Exists only on the room creator, which makes it in CreateLevelGeneratorInstance;
		/// DestroyLevelGenerator removes it over the network.
		/// </summary>
		public GameObject levelGeneratorInstance;
		
		/// <summary>
		/// True until the first OnConnectedToMaster, which fires
		/// eventConnectedToPhotonNetworkFirst. The parameterless LeavePartyRoom sets it back to
		/// true so that event fires again on the next connection.
		/// </summary>
		private bool first = true;
        
        public UIItemCollection itemCollectionUI;

        [Header("Events")]
        public UnityEvent eventConnectedToPhotonNetwork;
        /// <summary>
        /// Fired only when first is true, so once after startup and once after each call to the
        /// parameterless LeavePartyRoom.
        /// </summary>
        public UnityEvent eventConnectedToPhotonNetworkFirst;
        public UnityEvent eventJoinedRoom;
        public UnityEvent eventLeftRoom;
        public UnityEvent eventPlayerListChanged;
        public UnityEvent eventMasterClientChanged;
        public UnityEvent eventBecomeMaster;
        

        /// <summary>
        /// Run at the end of OnJoinedRoomEnumerator and then cleared together with
        /// delegateRoomIsNotLoaded, so a success handler runs at most once per join.
        /// </summary>
        private VoidDelegate delegateRoomIsLoaded;
        /// <summary>
        /// Run when creating or joining a room fails, or when a random join finds no room. The
        /// random-join path leaves it set, but the create and join failure paths clear it.
        /// </summary>
        private VoidDelegate delegateRoomIsNotLoaded;
        /// <summary>
        /// Queued by LeavePartyRoom and run once in OnConnectedToMaster, which PUN calls after
        /// leaving a room returns the client to the master server.
        /// </summary>
        private VoidDelegate delegateLeftRoomLoaded;


        /// <summary>
        /// True after CreatePartyRoom and false after any join. It decides who spawns the party
        /// manager, the room rules and the level generator, and where CreatePlayerInstance places
        /// the player.
        /// </summary>
        private bool isRoomMaster = false;

        /// <summary>
        /// Nickname followed by a random number from 0 to 999998, since Random.Range with int
        /// arguments excludes its upper bound.
        /// </summary>
        public string myRoomName;
        
        public AlarmMessagesUI alarmMessagesUI;

        public GameObject uiConnectingToServer;
        public GameObject uiLoadingMap;
        public GameObject uiLevelResults;
        public UnityEngine.UI.Text uiLevelResultsText;
        public RoomResultInterface roomResultInterface;
		public ConnectingUIManager connectingUIManager;
        public RoomResultInterface lootboxResultInterface;


        public GameObject deathUI;


        [Header("Players")]
        public List<PlayerStats> playersStats;

        [Header("Player info")]
        public UnityEngine.UI.Image playericon;
        [HideInInspector]
        public string selectedPlayerIcon = "0";
        public TextMeshProUGUI playerNameText;

        [Header("Map Loading")]
		public MapLoadingScreenUI mapLoadingScreenUI;
        public GameObject mainMenu;
        public GameObject mapUI;

        /// <summary>
        /// Compared in SetActivityInfoAboutPlayer so that friends in chat are told only when the
        /// activity really changes.
        /// </summary>
        public string currentActivityName = "hub";

        public GameObject syncAnimationObject;

        /// <summary>
        /// When set, Start, Update and OnConnectedToMaster return early, so this object never
        /// connects.
        /// </summary>
        public bool isDisabled = false;


        /// <summary>
        /// Holds the chosen map across the leave-and-rejoin chain started by JoinRandomRoom,
        /// because the parameterless delegates run afterwards cannot carry it.
        /// </summary>
        public string joinRandomRoom_SelectedMap;

        void Awake()
        {
            // The first copy survives scene loads and shows the connecting UI. Any later copy, for
            // example one from reloading a scene that contains this object, destroys itself
            // together with its own UI references.
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(gameObject);
                uiConnectingToServer.SetActive(true);
            }
            else
                Destroy(gameObject);
        }


        void Start()
        {
            if (isDisabled)
            {
                return;
            }

            Debug.Log("Connecting to PHOTON NETWORK...");
            // This timeout is set again to 14000 ms below; the later value is the one that stays
            // in effect.
            PhotonNetwork.networkingPeer.DisconnectTimeout = 30000;
            
            PhotonNetwork.QuickResends = 3;
            PhotonNetwork.MaxResendsBeforeDisconnect = 10;
            

            PhotonNetwork.networkingPeer.QuickResendAttempts = 4;
            PhotonNetwork.networkingPeer.SentCountAllowance = 10;
            PhotonNetwork.networkingPeer.DisconnectTimeout = 14000;


            // Start sets both the UserId and the NickName to the PlayFab name, so a player's
            // UserId and NickName hold the same string. OnMasterClientSwitched and
            // TeleportPlayerToOtherPlayers match players on this.
            PhotonNetwork.AuthValues = new AuthenticationValues();
            // Photon UserId and NickName are the PlayFab player name. OnMasterClientSwitched compares
            // UserIds to decide whether this client became master; rooms and party slots use the NickName.
            PhotonNetwork.AuthValues.UserId = PlayFabTesting.instance.playerName;
            PhotonNetwork.playerName = PlayFabTesting.instance.playerName;

            // Builds the same version string that OnDisconnectedFromPhoton uses when it
            // reconnects.
            PhotonNetwork.ConnectUsingSettings(Version + "." + SceneManagerHelper.ActiveSceneBuildIndex);
        }

        public void ShowSyncUI(bool isOn)
        {
            // Turned on while a player icon request to PlayFab is pending, and off in
            // UpdatePlayerInfo(string) when the icon arrives.
            this.syncAnimationObject.SetActive(isOn);
        }

        public void HelpEmote()
        {
            // Plays emote 0 on the local player's CharacterFight; this needs GameRoomManager and a
            // spawned local player.
            GameRoomManager.instance.localPlayerObject.GetComponent<CharacterFight>().ShowEmote(0);
        }

        public virtual void Update()
        {
            if (isDisabled)
            {
                return;
            }

            if (!PhotonNetwork.connected)
            {
            }
        }




        public void PrintRooms()
        {
            // The room list comes from the lobby, so it is empty until OnConnectedToMaster has
            // joined the lobby.
            RoomInfo[] rooms = PhotonNetwork.GetRoomList();

            if (rooms == null || rooms.Length == 0)
            {
                Debug.Log("<b>[Server info]</b> No rooms on server.");
                return;
            }
            int players = 0;
            foreach (var v in rooms)
            {
                // Sums player counts across rooms; for example, rooms with 2 and 3 players log 5
                // players in 2 rooms.
                players += v.PlayerCount;
            }
            Debug.Log("<b>[Server info]</b> Count of players on server : " + players + " Count of rooms on server:" + rooms.Length);
        }


        public void GoToBattleZone(string battleMapName, bool forceNew = false)
        {

            // Map changes start only from the base interfaces scene. From any other scene the call
            // does nothing.
            if (SceneManager.GetActiveScene().name.Equals("_BASE_INTERFACES_SCENE"))
            {
                // A map change already under way, its room being left or its countdown running, is
                // not started again.
                if (PhotonNetwork.room == null || Equals(PhotonNetwork.room.CustomProperties["status"], ePartyStatus.loading))
                {
                    return;
                }

                // A lone player looks for another room already playing this map. For example,
                // GoToBattleZone("x") while alone calls JoinRandomRoom("x"). If no room is found,
                // ThereIsNoRoomAvailable creates a room and calls back here with forceNew set to
                // true. The new room still has only one player, but the else branch now runs.
                if ((PhotonNetwork.room.PlayerCount == 1) && forceNew == false)
                {
                    JoinRandomRoom(battleMapName);
                }
                else
                {

                    Debug.Log("battleMapName is set to:" + battleMapName);
                    Room currentRoom = PhotonNetwork.room;

                    // "map" and "status" are exposed to the lobby by CreatePartyRoom. Setting
                    // status to loading also blocks repeat calls through the check above.
                    ExitGames.Client.Photon.Hashtable roomHash = new ExitGames.Client.Photon.Hashtable();
                    roomHash.Add("map", battleMapName);
                    roomHash.Add("status", ePartyStatus.loading);
                    currentRoom.SetCustomProperties(roomHash);

                    this.SetActivityInfoAboutPlayer(battleMapName);
                    // The room properties are set first so that clients joining later see the map
                    // in OnJoinedRoom. The party manager then drives the change for the players
                    // already in the room.
                    partyManager.ChangeMapTo(battleMapName);

                }
            }
        }

        private void OnConnectionFail(DisconnectCause cause)
        {
            Debug.Log("Photon OnConnectionFail :" + cause);
            // Only drops from the game server set rejoin. A client timeout there marks the room as
            // one to rejoin, and any other cause clears the flag. OnDisconnectedFromPhoton then
            // reads it.
            if (PhotonNetwork.Server == ServerConnection.GameServer)
            {

                if (cause == DisconnectCause.DisconnectByClientTimeout)
                {
                    rejoin = true;
                    Debug.LogError("Photon DisconnectByClientTimeout");
                }
                else
                {
                    rejoin = false;
                }
            }
            else
            {

            }
        }

        //PhotonConnectionFailuredDelegate 
        public void OnDisconnectedFromPhoton()
        {
            // Shows the disconnected alarm, which OnConnectedToMaster hides again.
            alarmMessagesUI.Disconnected(true);

            Debug.Log("Photon OnDisconnectedFromPhoton");
            // Makes the next OnConnectedToMaster, or the next parameterless
            // OnPhotonJoinRoomFailed, create a new party room. Either path clears the flag.
            reconnection = true;

            // When rejoin is false, or ReconnectAndRejoin has started, control falls into the else
            // branch. If the client is then neither in a room nor connected, it reconnects from
            // scratch with the same version string.
            if (rejoin && !PhotonNetwork.ReconnectAndRejoin())
            {
                Debug.LogError("Error trying to reconnect and rejoin");
            }
            else
            {
                if(!partyManager){
                    Debug.Log("partymanagerlost");
                }else{
                    Debug.Log("partymanager exist");
                }

                if (PhotonNetwork.inRoom)
                {
                    Debug.Log("but we are in room");
                }
                else
                {
                    if (!PhotonNetwork.connected)
                    {
                        PhotonNetwork.ConnectUsingSettings(Version + "." + SceneManagerHelper.ActiveSceneBuildIndex);
                    }
                }
                Debug.Log("Done reconnect and rejoin");
            }
        }
        /// <summary>
        /// Set by OnConnectionFail and read by OnDisconnectedFromPhoton. ReconnectAndRejoin is
        /// tried only after a client timeout on the game server.
        /// </summary>
        bool rejoin = false;
        bool reconnection = false;

        public void OnPhotonRandomJoinFailed()
        {
            Debug.Log("OnPhotonRandomJoinFailed");
            if (delegateRoomIsNotLoaded != null)
            {
                // After a random join, this is ThereIsNoRoomAvailable, which creates a room of
                // this player's own instead.
                delegateRoomIsNotLoaded();
            }
        }




        public void OnPhotonJoinRoomFailed()
        {
            Debug.Log("Join old room failed");

            // Only after a disconnect does a failed join fall back to creating a new party room;
            // otherwise this overload only logs.
            if (reconnection)
            {
                reconnection = false;
                CreatePartyRoom();
            }
        }

        public void LeavePartyRoom()
        {
            // Resetting first makes the next connection count as a first connection again. Passing
            // null leaves any action already queued in delegateLeftRoomLoaded in place.
            first = true;
            LeavePartyRoom(null);   //rejoin only after connected to photon
        }

        public void LeavePartyRoom(VoidDelegate whatToDoAfter = null)
        {
            // When the client is not connected, the disconnect handling runs, which reconnects and
            // sets reconnection, and chat is told it is disconnected. Nothing is destroyed and no
            // action is queued.
            if (!PhotonNetwork.connected)
            {
                Debug.Log("Photon !PhotonNetwork.connected on LeavePartyRoom!");
                OnDisconnectedFromPhoton();
                PhotonChatClient.instance.OnDisconnected();
                return;
            }

            // The party manager and player instance are destroyed over the network, while still
            // in the room, because room cleanup is off and they would otherwise stay in the room.
            if (partyManager)
            {
                PhotonNetwork.Destroy(this.partyManager.gameObject);
            }
            if (playerInstance)
            {
                PhotonNetwork.Destroy(this.playerInstance);
            }
            if (PhotonNetwork.inRoom)
            {
                // Passing true leaves the room as an inactive player instead of leaving it for
                // good.
                PhotonNetwork.LeaveRoom(true);      //already in other room
            }

            // A null argument does not clear an action already queued, so an earlier action still
            // runs on the next connection to the master server.
            if (whatToDoAfter != null)
            {
                delegateLeftRoomLoaded = whatToDoAfter;     //p.s this delegate execute in OnConnectedToMaster
            }
        }




        public void CreatePartyRoom()
        {
            // For example, nickname "Ann" plus 4217 gives the room name "Ann4217".
            myRoomName = PhotonNetwork.player.NickName + UnityEngine.Random.Range(0, 999999);

            CreatePartyRoom(myRoomName);
        }

        public void CreatePartyRoom(VoidDelegate okDelegate = null, VoidDelegate errorDelegate = null)
        {
            // Same naming as the parameterless overload. The delegates reach
            // OnJoinedRoomEnumerator or the failure callbacks through the fields set by the string
            // overload.
            myRoomName = PhotonNetwork.player.NickName + UnityEngine.Random.Range(0, 999999);

            CreatePartyRoom(myRoomName, okDelegate, errorDelegate);
        }

        public void CreatePartyRoom(string in_roomName, VoidDelegate okDelegate = null, VoidDelegate errorDelegate = null)
        {
            PrintRooms();

            if (UIMenuSingleton.instance)
            {
                if (UIMenuSingleton.instance.uiOfflinePlayerName)
                {
                    UIMenuSingleton.instance.uiOfflinePlayerName.text = PhotonNetwork.player.NickName;
                }
            }

            // Set before the create result arrives, so OnJoinedRoomEnumerator treats this client
            // as the room's owner.
            isRoomMaster = true;
            connectingUIManager.AddText("Creating new room for user ...");
            Debug.Log("CreatePartyRoom :" + in_roomName);
            // Networked objects stay in the room when their owner leaves. This is why
            // LeavePartyRoom and OnMasterClientSwitched destroy player and party objects
            // themselves.
            PhotonNetwork.autoCleanUpPlayerObjects = false;         //party room
            RoomOptions roomOptions = new RoomOptions();
            // Listing "map" and "status" for the lobby lets JoinRandomRoomDelegate filter rooms by
            // these two values.
            roomOptions.CustomRoomPropertiesForLobby = new[] { "map", "status" };
            roomOptions.IsVisible = true;
            roomOptions.IsOpen = true;
            roomOptions.MaxPlayers = 3;
            roomOptions.CleanupCacheOnLeave = false;
            PhotonNetwork.CreateRoom(in_roomName, roomOptions, null);
            // Storing the delegates after the create request works because PUN reports the result
            // in a later callback.
            delegateRoomIsLoaded = okDelegate;
            delegateRoomIsNotLoaded = errorDelegate;
        }

        public void OnCreatedRoom()
        {
        }


        public void JoinPartyRoom(string in_roomName, VoidDelegate okDelegate = null, VoidDelegate errorDelegate = null)
        {
            Debug.Log("JoinPartyRoom :" + in_roomName);
            // A joiner never spawns the party manager or the level generator. It waits for the
            // master's map instead.
            isRoomMaster = false;
            PhotonNetwork.JoinRoom(in_roomName);
            delegateRoomIsLoaded = okDelegate;
            delegateRoomIsNotLoaded = errorDelegate;
        }

        public void JoinRandomRoom(string mapName)
        {
            joinRandomRoom_SelectedMap = mapName;
            // JoinRandomRoomDelegate runs only after the room has been left and
            // OnConnectedToMaster fires.
            LeavePartyRoom(JoinRandomRoomDelegate);
        }


        public void JoinRandomRoomDelegate()
        {
            isRoomMaster = false;
            Debug.Log("JoinRandomRoomDelegate with map:" + joinRandomRoom_SelectedMap);
            ExitGames.Client.Photon.Hashtable roomHash = new ExitGames.Client.Photon.Hashtable();
            roomHash.Add("map", joinRandomRoom_SelectedMap);
            // Matches only rooms whose lobby properties show the same map with status started. A
            // max player value of 0 accepts a room of any size.
            roomHash.Add("status", ePartyStatus.started);
            PhotonNetwork.JoinRandomRoom(roomHash, 0);
            delegateRoomIsLoaded = null;
            // No success action is set. A failed match falls through OnPhotonRandomJoinFailed to
            // ThereIsNoRoomAvailable.
            delegateRoomIsNotLoaded = ThereIsNoRoomAvailable;
        }
        public void RandomRoomAccepted()
        {//success to join
            SetActivityInfoAboutPlayer(joinRandomRoom_SelectedMap);
        }

        public void ThereIsNoRoomAvailable()
        {
            Debug.Log("Noone is playing same map now");
            // Calls the delegate overload, which makes a randomly named room. Once it is joined,
            // OnJoinedRoomEnumerator calls GoToBattleZoneAfterNoRoomFound.
            CreatePartyRoom(GoToBattleZoneAfterNoRoomFound);
        }
        public void GoToBattleZoneAfterNoRoomFound()
        {
            // forceNew makes GoToBattleZone set the map on this one-player room instead of
            // searching again.
            GoToBattleZone(joinRandomRoom_SelectedMap, true);
        }

        /// <summary>
        /// Nickname of the master, saved on join and after each switch. OnMasterClientSwitched uses
        /// it to find the previous master's player object.
        /// </summary>
        string masterClientIdSaved;

        //OnJoinedLobbyDelegate
        public virtual void OnConnectedToMaster()
        {
            if (isDisabled)
            {
                return;
            }

            Debug.Log("Connected to PHOTON NETWORK ||| ");
            alarmMessagesUI.Disconnected(false);

            if (connectingUIManager)
            {
                connectingUIManager.AddText("Connected to matchmaking network ...");
            }

            if (UIMenuSingleton.instance)
            {
                if (UIMenuSingleton.instance.uiOfflinePlayerName)
                {
                    UIMenuSingleton.instance.uiOfflinePlayerName.text = PhotonNetwork.player.NickName;
                }
            }


            // The UserId is set again from the PlayFab name each time the client connects to the
            // master server.
            PhotonNetwork.AuthValues = new AuthenticationValues();
            PhotonNetwork.AuthValues.UserId = PlayFabTesting.instance.playerName;

            if (first)
            {
                eventConnectedToPhotonNetworkFirst.Invoke();
                first = false;
            }
            eventConnectedToPhotonNetwork.Invoke();

            // Runs the action queued by LeavePartyRoom, such as JoinRandomRoomDelegate, once only.
            if (delegateLeftRoomLoaded != null)
            {
                delegateLeftRoomLoaded.Invoke();
                delegateLeftRoomLoaded = null;
            }



            // After a disconnect, a fresh party room is created instead of returning to the old
            // one.
            if (reconnection)
            {
                reconnection = false;
                CreatePartyRoom();
            }

            // Starts the icon request; the string overload of UpdatePlayerInfo receives the result
            // and hides the sync UI.
            instance.ShowSyncUI(true);
            PlayFabTesting.instance.GetPlayerIcon(UpdatePlayerInfo);

            PhotonNetwork.JoinLobby(TypedLobby.Default);
        }

        public void UpdatePlayerInfo()
        {
            instance.ShowSyncUI(true);
            // The parameterless overload only starts a new request. The work is done in the string
            // overload that PlayFabTesting calls back.
            PlayFabTesting.instance.GetPlayerIcon(UpdatePlayerInfo);
        }

        public void UpdatePlayerInfo(string iconId)
        {
            instance.ShowSyncUI(false);
            this.selectedPlayerIcon = iconId;
            // Looks up the sprite through the chat client's icon database by the icon id returned
            // from PlayFab.
            playericon.sprite = PhotonChatClient.instance.iconsDatabase.GetIcon(iconId).iconSprite;
            playerNameText.text = PlayFabTesting.instance.playerName;
            if (partyManager)
            {
                // Lets the party manager pass the new icon and stats to the other party members.
                partyManager.CharacterStatsChanged();        //update current stats of player
            }
        }

        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
            Debug.LogError("Failed to connect to PHOTON NETWORK: " + cause);
        }


        //PhotonCreateRoomFailedDelegate
        public void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {//OnPhotonCreateRoomFailed got called. This can happen if the room name is null, for example (username taken?).
            // codeAndMsg[0] is the error code that PUN passes to this callback.
            Debug.LogError("OnPhotonCreateRoomFailed" + codeAndMsg[0]);

            if (delegateRoomIsNotLoaded != null)
            {
                delegateRoomIsNotLoaded();
                // Both delegates are cleared after the failure handler runs, so a later success
                // cannot run an old handler.
                delegateRoomIsLoaded = null;
                delegateRoomIsNotLoaded = null;
            }
        }
        //PhotonJoinRoomFailedDelegate
        public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            Debug.LogError("OnPhotonJoinRoomFailed" + codeAndMsg[0]);

            if (delegateRoomIsNotLoaded != null)
            {
                delegateRoomIsNotLoaded();
                delegateRoomIsLoaded = null;
                delegateRoomIsNotLoaded = null;
            }
        }

        public void OnLeftRoom()
        {
            Debug.Log("OnLeftRoom");

            // The party manager is destroyed over the network if it still exists, because
            // networked objects are not cleaned up automatically here.
            if (partyManager)
            {
                PhotonNetwork.Destroy(this.partyManager.gameObject);
            }

            // Leaving from a map sets the activity back to hub and loads the base interfaces
            // scene. Leaving from the hub itself only destroys the party manager.
            if (!SceneManager.GetActiveScene().name.Equals("_BASE_INTERFACES_SCENE"))
            {
                SetActivityInfoAboutPlayer("hub");
                SceneManager.LoadScene("_BASE_INTERFACES_SCENE");
            }
        }

        //PhotonPlayerDisconnectedDelegate
        public void OnPhotonPlayerDisconnected(PhotonPlayer newPlayer)
        {
            eventPlayerListChanged.Invoke();
        }

        public void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
            eventPlayerListChanged.Invoke();
        }

        public void OnJoinedRoom()
        {
            connectingUIManager.AddText("User joined the room ...");
            Debug.Log("JOINED TO ROOM : " + PhotonNetwork.room.Name + " , " + PhotonNetwork.player.ID);
            PhotonChatClient.instance.LogMessage("main", "JOINED TO ROOM : " + PhotonNetwork.room.Name + " , " + PhotonNetwork.player.ID);
            // Saves the master's nickname at join time for use in OnMasterClientSwitched.
            masterClientIdSaved = PhotonNetwork.masterClient.NickName;

            // A room whose "map" property is set loads that map on join, after showing the party
            // on the loading screen. A new room has no map yet and stays in the current scene.
            if (PhotonNetwork.room.CustomProperties["map"] != null)
            {
                ShowMapLoadingScreen();
                PhotonNetwork.LoadLevel(PhotonNetwork.room.CustomProperties["map"].ToString());
            }

            StartCoroutine(OnJoinedRoomEnumerator());
        }




        public IEnumerator OnJoinedRoomEnumerator()
        {
            if (PhotonNetwork.room.CustomProperties["map"] != null)
            {

                // Polls every frame until PUN's message queue is running again after the level
                // load. Only then are network callbacks in the new scene safe to handle.
                while (!PhotonNetwork.isMessageQueueRunning)
                {

                    yield return null;
                }
                LevelIsLoaded();
                // The loading screen stays up for 3 more seconds while LevelIsLoaded spawns
                // things.
                yield return new WaitForSeconds(3);
                HideMapLoadingScreen();
            }

            yield return new WaitForEndOfFrame();

            // Only the creator spawns the party manager here. Other clients receive the creator's
            // networked copy.
            if (isRoomMaster)
            {
                CreatePartyManager();
            }


            if (delegateRoomIsLoaded != null)
            {
                delegateRoomIsLoaded();
                delegateRoomIsLoaded = null;
                // The success and failure delegates are cleared together, so neither runs twice.
                delegateRoomIsNotLoaded = null;
            }
            eventJoinedRoom.Invoke();
            yield break;
        }

        public void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
            alarmMessagesUI.HostMigration(true);

            Debug.Log("MasterClientSwitch! " + newMasterClient.UserId + " (this is: " + PhotonNetwork.player.UserId + ")");
            eventMasterClientChanged.Invoke();
            // UserIds are compared here because Start makes each UserId equal to the player name.
            if (newMasterClient.UserId.Equals(PhotonNetwork.player.UserId))
            {
                eventBecomeMaster.Invoke();
                // The party manager and player objects stay after their owner leaves, so the new
                // master makes a new party manager itself.
                CreatePartyManager();

                //new master should delete old glassclient
                GameObject[] players = GameObject.FindGameObjectsWithTag("Player");

                Debug.Log("masterClientIdSaved " + masterClientIdSaved);
                foreach (GameObject gameObjectFound in players)
                {
                    CharacterStats characterStats = gameObjectFound.GetComponent<CharacterStats>();
                    if (characterStats)
                    {
                        Debug.Log(" - player " + characterStats.playerName);
                        // CreatePlayerInstance stores the UserId in playerName, which equals the
                        // nickname saved in masterClientIdSaved. This finds the old master's
                        // leftover player object. Ownership is taken first, then the object is
                        // destroyed over the network.
                        if (characterStats.playerName.Equals(masterClientIdSaved))
                        {
                            gameObjectFound.GetComponent<PhotonView>().TransferOwnership(PhotonNetwork.player);
                            PhotonNetwork.Destroy(gameObjectFound);
                        }
                    }
                }
            }
            // The new master's nickname is saved so that the next switch can find this master's
            // player object.
            masterClientIdSaved = newMasterClient.NickName;
        }
        void CreatePartyManager()
        {
            GameObject pmObject = PhotonNetwork.Instantiate(partyManagerPrefabName, new Vector3(0, 0, 0), Quaternion.identity, 0);
            partyManager = pmObject.GetComponent<PartyManager>();

            // Uses the room's map when one is set. Otherwise it falls back to the base interfaces
            // scene and reports the hub as the activity.
            if (PhotonNetwork.room != null && PhotonNetwork.room.CustomProperties["map"] != null)
            {
                string currentMap = PhotonNetwork.room.CustomProperties["map"].ToString();
                partyManager.selectedMap = currentMap;
            }
            else
            {
                SetActivityInfoAboutPlayer("hub");
                partyManager.selectedMap = "_BASE_INTERFACES_SCENE";
            }


        }

        public void CreatePlayerInstance()
        {
            playerInstance = PhotonNetwork.Instantiate(playerInstancePrefabName, new Vector3(0, 0, 0), Quaternion.identity, 0);
            // Stores the UserId, which OnMasterClientSwitched compares against the saved master
            // nickname.
            playerInstance.GetComponent<CharacterStats>().playerName = PhotonNetwork.player.UserId;
            GameRoomManager.instance.AddPlayer(playerInstance, PhotonNetwork.playerName);
            playerInstance.transform.position = Vector3.zero;

            if (GameRoomManager.instance && GameRoomManager.instance.levelGenerator)
            {
                // With a level generator, the master places the player on a tile found by the
                // generator, 1 unit up. A joiner first asks the master for the map and is moved
                // once it arrives.
                if (isRoomMaster)
                {
                    playerInstance.transform.position = GameRoomManager.instance.levelGenerator.FindSpotWithAnyTile() + Vector3.up * 1.0f;
                    if (GameRoomManager.instance)
                    {
                        GameRoomManager.instance.cameraSpotter.transform.position = playerInstance.transform.position;
                    }
                    if (GameRoomManager.instance)
                    {
                        GameRoomManager.instance.customAudioListener.playerTransform = playerInstance.transform;
                    }
                }
                else
                {
                    GameRoomManager.instance.levelGenerator.AskForMapFromMaster(MovePlayerAfterLevelGeneration);
                }
            }
            else
            {
                // Without a level generator, a joiner is moved straight toward the master, while
                // the master stays at the origin.
                if (!isRoomMaster)
                {
                    MovePlayerAfterLevelGeneration();
                }
            }


            Debug.Log(GameRoomManager.instance + " " + GameRoomManager.instance.cameraSpotter + " " + GameRoomManager.instance.customAudioListener + " " + GameRoomManager.instance.uiLoadingScreen + " " + uiLoadingMap);
            if (GameRoomManager.instance && GameRoomManager.instance.cameraSpotter)
            {
                GameRoomManager.instance.cameraSpotter.mainTarget = playerInstance.GetComponent<CharacterStats>().lookTransform;
            }
            if (GameRoomManager.instance && GameRoomManager.instance.customAudioListener)
            {
                GameRoomManager.instance.customAudioListener.playerTransform = playerInstance.transform;
            }
            if (GameRoomManager.instance && GameRoomManager.instance.cameraSpotter)
            {
                // The camera spot goes 5 units above the player, overriding the position set in
                // the master branch.
                GameRoomManager.instance.cameraSpotter.transform.position = playerInstance.transform.position + Vector3.up * 5;
            }
            if (GameRoomManager.instance && GameRoomManager.instance.uiLoadingScreen)
            {
                GameRoomManager.instance.uiLoadingScreen.SetActive(false);
            }
            if (this.uiLoadingMap)
            {
                this.uiLoadingMap.SetActive(false);
            }

            // The nav mesh builder follows the player unless the generator reattaches the builder
            // to itself.
            if (GameRoomManager.instance && GameRoomManager.instance.localNavMeshBuilder && GameRoomManager.instance.levelGenerator && (!GameRoomManager.instance.levelGenerator.reattachNavMeshBuilderToSelf))
            {
                GameRoomManager.instance.localNavMeshBuilder.m_Tracked = playerInstance.transform;
                GameRoomManager.instance.localNavMeshBuilder.transform.position = playerInstance.transform.position;
                GameRoomManager.instance.localNavMeshBuilder.UpdateNavMesh(true);
            }


            // Called after all placement, camera and nav mesh setup.
            playerInstance.GetComponent<CharacterFight>().AfterWarp();
        }

        public void MovePlayerAfterLevelGeneration()
        {
            StartCoroutine(TeleportPlayerToOtherPlayers());
        }
        IEnumerator TeleportPlayerToOtherPlayers()
        {
            Debug.Log("teleport player to others");
            // Waits 1 s, then checks every 2 s until at least two players are registered with
            // GameRoomManager.
            yield return new WaitForSeconds(1.0f);
            bool teleporter = true;
            while (teleporter == true)
            {
                yield return new WaitForSeconds(2.0f);
                if (GameRoomManager.instance.players != null && GameRoomManager.instance.players.Count > 1)
                {
                    foreach (GameRoomManager.RoomPlayer rplayer in GameRoomManager.instance.players)
                    {
                        Debug.Log("player name " + rplayer.name + " need " + PhotonNetwork.masterClient.NickName);
                        // Finds the master's entry by name, the same string used as the nickname.
                        if (rplayer.name.Equals(PhotonNetwork.masterClient.NickName))
                        {
                            // The player is moved onto the master only when more than 80 units
                            // away. For example, with the master at (100,0,0) and the player at
                            // the origin, the distance is 100, so the player moves and the new
                            // distance of 0 ends the loop. Within 80 units nothing moves and
                            // polling continues every 2 s.
                            if (Vector3.Distance(rplayer.gameObject.transform.position, playerInstance.transform.position) > 80)
                            {
                                playerInstance.transform.position = rplayer.gameObject.transform.position;
                                Debug.Log("TELEPORT to " + playerInstance.transform.position);
                                if (GameRoomManager.instance)
                                {
                                    GameRoomManager.instance.cameraSpotter.transform.position = playerInstance.transform.position + Vector3.up * 5;
                                }
                                if (GameRoomManager.instance)
                                {
                                    GameRoomManager.instance.customAudioListener.playerTransform = playerInstance.transform;
                                }
                                if (GameRoomManager.instance && GameRoomManager.instance.uiLoadingScreen)
                                {
                                    GameRoomManager.instance.uiLoadingScreen.SetActive(false);
                                }
                                instance.uiLoadingMap.SetActive(false);
                                Debug.Log(rplayer.gameObject.transform.position + " " + playerInstance.transform.position + " " + rplayer.name + " " + rplayer.gameObject);

                                if (Vector3.Distance(rplayer.gameObject.transform.position, playerInstance.transform.position) < 5)
                                {
                                    teleporter = false;
                                }
                            }
                            break;
                        }
                    }
                }
            }
            Debug.Log("teleport coroutine failed : " + GameRoomManager.instance + " c:" + GameRoomManager.instance.players.Count);
        }



        //this must be called after join room and loaded map
        public void CreateLevelGeneratorInstance()
        {

            // Uses the prefab name held by GameRoomManager, and, like the other objects here,
            // places it at the origin.
            levelGeneratorInstance = PhotonNetwork.Instantiate(GameRoomManager.instance.levelGeneratorInstancePrefabName, new Vector3(0, 0, 0), Quaternion.identity, 0);
            levelGeneratorInstance.transform.position = Vector3.zero;


            if (GameRoomManager.instance)
            {
                GameRoomManager.instance.levelGenerator = levelGeneratorInstance.GetComponent<LevelGenerator>();
                // Gives the room rules the new generator, which replaces the one they got in
                // LevelIsLoaded, and then initialises them.
                GameRoomManager.instance.roomRules.levelGenerator = GameRoomManager.instance.levelGenerator;
                GameRoomManager.instance.roomRules.InitRules();
            }
        }

        public void DestroyLevelGenerator()
        {
            if (levelGeneratorInstance)
            {
                PhotonNetwork.Destroy(levelGeneratorInstance);
            }
        }

        public void LevelIsLoaded()
        {
            if (GameRoomManager.instance)
            {
                // Room rules are spawned only by the master, and only when GameRoomManager has
                // room rules prefabs.
                if (GameRoomManager.instance.roomRulesPrefab.Length > 0)
                {
                    if (isRoomMaster)
                    {
                        GameRoomManager.instance.SpawnRoomRules(partyManager).levelGenerator = GameRoomManager.instance.levelGenerator;
                    }
                }
            }

            // The master builds the level and creates its player after generation. A joiner
            // creates its player at once, and that player asks the master for the map.
            if (isRoomMaster)
            {
                StartCoroutine(delayedcall());      //THIS FIX FOR CALL AFTER LEVELLOADED ON OTHERS
            }
            else
            {
                CreatePlayerInstance();
            }
        }

        IEnumerator delayedcall()
        {
            // Waits half a second after the level is loaded before spawning the networked level
            // generator, so the other clients have time to load the level too.
            yield return new WaitForSeconds(0.5f);
            CreateLevelGeneratorInstance();
            Debug.Log("delayedcall");
            // The master's player is created only when the generator calls levelGenerated.
            levelGeneratorInstance.GetComponent<LevelGenerator>().levelGenerated = CreatePlayerInstance;
            yield break;
        }


        public void UpdatePartyInterface()
        {
            // Copies up to four nicknames in playerList order into the party slots and blanks the
            // rest. With two players, for example, slots 3 and 4 become empty strings.
            if (PhotonNetwork.playerList.Length > 0)
                partyInterface.partyMemberName_1 = PhotonNetwork.playerList[0].NickName;
            else
                partyInterface.partyMemberName_1 = string.Empty;

            if (PhotonNetwork.playerList.Length > 1)
                partyInterface.partyMemberName_2 = PhotonNetwork.playerList[1].NickName;
            else
                partyInterface.partyMemberName_2 = string.Empty;


            if (PhotonNetwork.playerList.Length > 2)
                partyInterface.partyMemberName_3 = PhotonNetwork.playerList[2].NickName;
            else
                partyInterface.partyMemberName_3 = string.Empty;

            if (PhotonNetwork.playerList.Length > 3)
                partyInterface.partyMemberName_4 = PhotonNetwork.playerList[3].NickName;
            else
                partyInterface.partyMemberName_4 = string.Empty;


            partyInterface.UpdateParty();
        }


        public void UpdatePartyMemberHealthStats(string in_MemberName, float in_healthPercent)
        {
            // Updates only the first entry with this name. An unknown name changes nothing, but
            // the party health UI still refreshes.
            foreach (PlayerStats player in playersStats)
            {
                if (player.name.Equals(in_MemberName))
                {
                    player.healthPercent = in_healthPercent;
                    break;
                }
            }
            partyInterface.UpdatePartyHealth();
        }

        public void UpdatePartyInterfaceStats(string in_MemberName, string in_mhWeaponId, string in_ohWeaponId, string in_meWeaponId, string in_hArmorId, string in_bArmorId, string in_lArmorId, string playerIconId, string mainHandColors, string offHandColors, string meleeColors, string headColors, string bodyColors, string legsColors, string powerLevel)
        {
            bool updated = false;

            // Only the six color strings are changed from null to empty. The ids, the icon and
            // powerLevel are stored as given.
            if (mainHandColors == null)
            {
                mainHandColors = string.Empty;
            }
            if (offHandColors == null)
            {
                offHandColors = string.Empty;
            }
            if (meleeColors == null)
            {
                meleeColors = string.Empty;
            }

            if (headColors == null)
            {
                headColors = string.Empty;
            }
            if (bodyColors == null)
            {
                bodyColors = string.Empty;
            }
            if (legsColors == null)
            {
                legsColors = string.Empty;
            }



            PlayerStats localStats;
            foreach (PlayerStats player in playersStats)
            {

                // Updates the first entry with this name, or adds a new one below. Each weapon id
                // is resolved through WeaponsDatabase into its name and its display text.
                if (player.name.Equals(in_MemberName))
                {
                    updated = true;
                    localStats = player;
                    localStats.mhWeaponId = WeaponsDatabase.instance.GetWeaponData(in_mhWeaponId).name;
                    localStats.ohWeaponId = WeaponsDatabase.instance.GetWeaponData(in_ohWeaponId).name;
                    localStats.meWeaponId = WeaponsDatabase.instance.GetWeaponData(in_meWeaponId).name;

                    localStats.mhWeaponName = WeaponsDatabase.instance.GetWeaponData(in_mhWeaponId).textname;
                    localStats.ohWeaponName = WeaponsDatabase.instance.GetWeaponData(in_ohWeaponId).textname;
                    localStats.meWeaponName = WeaponsDatabase.instance.GetWeaponData(in_meWeaponId).textname;

                    localStats.hArmorId = in_hArmorId;
                    localStats.bArmorId = in_bArmorId;
                    localStats.lArmorId = in_lArmorId;
                    localStats.playerIconId = playerIconId;


                    localStats.mainHandColors = mainHandColors;
                    localStats.offHandColors = offHandColors;
                    localStats.meleeColors = meleeColors;
                    localStats.powerLevel = powerLevel;

                    localStats.headColors = headColors;
                    localStats.bodyColors = bodyColors;
                    localStats.legsColors = legsColors;
                    break;
                }
            }
            if (!updated)
            {
                localStats = new PlayerStats();
                localStats.name = in_MemberName;
                localStats.mhWeaponId = WeaponsDatabase.instance.GetWeaponData(in_mhWeaponId).name;
                localStats.ohWeaponId = WeaponsDatabase.instance.GetWeaponData(in_ohWeaponId).name;
                localStats.meWeaponId = WeaponsDatabase.instance.GetWeaponData(in_meWeaponId).name;

                localStats.mhWeaponName = WeaponsDatabase.instance.GetWeaponData(in_mhWeaponId).textname;
                localStats.ohWeaponName = WeaponsDatabase.instance.GetWeaponData(in_ohWeaponId).textname;
                localStats.meWeaponName = WeaponsDatabase.instance.GetWeaponData(in_meWeaponId).textname;
                localStats.hArmorId = in_hArmorId;
                localStats.bArmorId = in_bArmorId;
                localStats.lArmorId = in_lArmorId;
                localStats.playerIconId = playerIconId;

                localStats.mainHandColors = mainHandColors;
                localStats.offHandColors = offHandColors;
                localStats.meleeColors = meleeColors;


                localStats.headColors = headColors;
                localStats.bodyColors = bodyColors;
                localStats.legsColors = legsColors;

                localStats.powerLevel = powerLevel;
                playersStats.Add(localStats);
            }



            // UpdatePartyInterface already calls UpdateParty, so the party UI refreshes twice.
            UpdatePartyInterface();
            this.partyInterface.UpdateParty();
        }

        public PlayerStats GetPlayerStats(string in_Name)
        {

            // An unknown name returns a new empty PlayerStats that is not added to playersStats.
            foreach (PlayerStats player in playersStats)
            {
                if (player.name.Equals(in_Name))
                {
                    return player;
                }
            }
            return new PlayerStats();
        }


        public void PlayerGiveStarterWeapon()
        {
            PlayFabTesting.instance.FirstLoginAward();
        }

        /// <summary>
        /// Shape of the loot box JSON read by JsonUtility, so the field names must match the JSON
        /// keys. Cards selects items when 0 and cards when not 0. Quality and Level are strings
        /// parsed into ints for every weapon item.
        /// </summary>
        [System.Serializable]
        class itemsJson
        {
            public List<itemJson> GrantedItems;
            public string Quality;
            public string Level;
            public int Cards;
        }
        [System.Serializable]
        class itemJson
        {
            public string ItemId;
            public string DisplayName;
        }




        public void ShowLevelResults(bool win = true)
        {
            if (win)
            {
                roomResultInterface.resultHeaderText.text = "U WIN";
            }
            else
            {
                roomResultInterface.resultHeaderText.text = "U LOST";
            }
            roomResultInterface.UpdateLoot();
            roomResultInterface.gameObject.SetActive(true);
        }


        public void StupidTest()
        {
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("photon_scene_location02", UnityEngine.SceneManagement.LoadSceneMode.Single);
        }

        public void LootBoxOpened(string itemsJson)
        {
            itemsJson results = JsonUtility.FromJson<itemsJson>(itemsJson);
            // Cards 0 clears the item list and Cards 1 clears the card list. Any other value
            // clears neither, so new entries are added after old ones.
            if (results.Cards == 0)
            {
                lootboxResultInterface.itemCollection.items = new List<InventoryItem>();
            }
            if (results.Cards == 1)
            {
                lootboxResultInterface.cardCollection.cards = new List<InventoryCard>();
            }


            foreach (itemJson item in results.GrantedItems)
            {
                bool weaponCardFoundItem = false;

                // Each granted id is looked up in the card catalog first and then in the weapon
                // catalog. An id in neither is only logged.
                foreach (CatalogItem itemCatalog in PlayFabTesting.instance.catalogCards.Catalog)
                {//if cards are found
                    if (itemCatalog.ItemId.Equals(item.ItemId))
                    {
                        InventoryCard newCard = new InventoryCard();
                        newCard.cardID = itemCatalog.ItemId;
                        newCard.cardName = itemCatalog.DisplayName;
                        newCard.itemData = itemCatalog.CustomData;

                        // Item classes item_card_0, item_card_1 and item_card_2 map to Deimos,
                        // Phobos and Mars. Any other class leaves the card type at its default.
                        if (itemCatalog.ItemClass.Equals("item_card_0"))
                        {
                            newCard.type = ECardType.Deimos;
                        }
                        else if (itemCatalog.ItemClass.Equals("item_card_1"))
                        {
                            newCard.type = ECardType.Phobos;
                        }
                        else if (itemCatalog.ItemClass.Equals("item_card_2"))
                        {
                            newCard.type = ECardType.Mars;
                        }
                        newCard.UpdateData();
                        lootboxResultInterface.cardCollection.cards.Add(newCard);
                        weaponCardFoundItem = true;
                        break;
                    }
                }


                if (!weaponCardFoundItem)
                {
                    foreach (CatalogItem itemCatalog in PlayFabTesting.instance.catalogWeapons.Catalog)
                    {
                        if (itemCatalog.ItemId.Equals(item.ItemId))
                        {
                            InventoryItem newItem = new InventoryItem();
                            newItem.itemID = itemCatalog.ItemId;
                            newItem.itemName = itemCatalog.DisplayName;

                            newItem.itemType = EInventoryItemType.weapon_any;

                            // Quality and level come from the whole loot box result, so every
                            // weapon in one box gets the same values.
                            newItem.item_quality = int.Parse(results.Quality);

                            newItem.item_level = int.Parse(results.Level);
                            lootboxResultInterface.itemCollection.items.Add(newItem);

                            weaponCardFoundItem = true;
                            break;
                        }
                    }
                    if (!weaponCardFoundItem)
                    {
                        Debug.Log("not found item in itemCollection");
                    }
                }


            }



            // Shows the item panel when Cards is 0 and the card panel otherwise. For example,
            // Cards 1 with two card ids adds both cards and shows the card panel.
            if (results.Cards == 0)
            {//found items
                lootboxResultInterface.uicardCollection.gameObject.SetActive(false);
                lootboxResultInterface.uiitemCollection.gameObject.SetActive(true);
                lootboxResultInterface.uiitemCollection.LoadItems();
                lootboxResultInterface.gameObject.SetActive(true);
            }
            else
            {//found cards
                lootboxResultInterface.uicardCollection.gameObject.SetActive(true);
                lootboxResultInterface.uiitemCollection.gameObject.SetActive(false);
                lootboxResultInterface.uicardCollection.LoadCards();
                lootboxResultInterface.gameObject.SetActive(true);
            }
        }

        public void UpdateInventory()
        {
            PlayFabTesting.instance.ReloadInventory();
        }

        public delegate void D_VoidRequest();
        public delegate void VoidDelegate();
        /// <summary>
        /// Shows the sync UI and then runs the given request right away, in the same call.
        /// </summary>
        public void SyncUIShow(D_VoidRequest inDelegate)
        {
            SyncUIShow();
            inDelegate();
        }
        public void SyncUIHide(D_VoidRequest inDelegate)
        {
            SyncUIHide();
            inDelegate();
        }
        public void SyncUIShow()
        {
            if (UIMenuSingleton.instance.uiSync)
            {
                UIMenuSingleton.instance.uiSync.SetActive(true);
            }
        }
        public void SyncUIHide()
        {
            if (UIMenuSingleton.instance.uiSync)
            {
                UIMenuSingleton.instance.uiSync.SetActive(false);
            }
        }

        public void ShowMapLoadingScreen()
        {
            mapLoadingScreenUI.gameObject.SetActive(true);
            mapLoadingScreenUI.Init();
            // Shows up to three party slots whose names are not empty, from the names and icons
            // held by partyInterface.
            if (this.partyInterface.partyMemberName_1.Length > 0)
                mapLoadingScreenUI.ShowPlayer1(this.partyInterface.partyMemberName_1, this.partyInterface.partyMemberIcon_1);
            if (this.partyInterface.partyMemberName_2.Length > 0)
                mapLoadingScreenUI.ShowPlayer2(this.partyInterface.partyMemberName_2, this.partyInterface.partyMemberIcon_2);
            if (this.partyInterface.partyMemberName_3.Length > 0)
                mapLoadingScreenUI.ShowPlayer3(this.partyInterface.partyMemberName_3, this.partyInterface.partyMemberIcon_3);
        }
        public void HideMapLoadingScreen()
        {
            mapLoadingScreenUI.gameObject.SetActive(false);
        }

        public void SetActivityInfoAboutPlayer(string info)
        {
            // Repeated calls with the same activity, such as several "hub" calls, send only one
            // notice to friends in chat.
            if (info.Equals(this.currentActivityName))
            {
                return;
            }
            this.currentActivityName = info;
            PhotonChatClient.instance.InformFriendsAboutCurrentActivity();
        }
        public string GetActivityInfoAboutPlayer()
        {
            return this.currentActivityName;
        }
    }
}
