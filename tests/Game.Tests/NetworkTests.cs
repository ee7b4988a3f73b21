/*
 * Drives the game's login, party, chat and saved-data flows end to end as xUnit facts. Each fact
 * starts a fresh run through the Play helpers imported statically, sends scripted UI commands
 * through Do, and then checks shown text, the active scene, Photon room state and Host.Exceptions.
 * The other participants are simulated in this process. Account makes PlayFab accounts through a
 * second login before the player registers. OtherParty and Joins write rooms and players into
 * Photon's private lists by reflection. ChatPeer is a second chat client whose Service calls Wait
 * interleaves with the player's frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using dalvinia;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using GameStart;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;
using static Game.Tests.Play;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Game.Tests
{
    /// <summary>The session, the Photon party and the chat, from the start's scenes.</summary>
    public class NetworkTests
    {
        // ---- helpers --------------------------------------------------------------------------------

        /// <summary>An account of the title, made by another client before the player logs in (making it logs that client in).</summary>
        static void Account(string name)
        {
            // CreateAccount makes the account if the custom id is new. The username, email and
            // display name are added only inside the success callback, so they attach to the
            // account that login reached. Both later calls pass null callbacks, so their failures
            // go unreported here.
            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = name, CreateAccount = true }, r =>
            {
                // The email is the name plus a fixed domain, and the password is the one the tests
                // type at login, so a later test can log in as this account by email.
                PlayFabClientAPI.AddUsernamePassword(new AddUsernamePasswordRequest { Email = name + "@example.com", Username = name, Password = "secret123" }, null, null);
                PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = name }, null, null);
            }, null);
            // Gives the asynchronous PlayFab calls three frames before the caller goes on.
            Do("wait 3");
        }

        /// <summary>From a fresh start: the other players' accounts are made, then the player registers and waits in the hub.</summary>
        static void ToHubWith(params string[] others)
        {
            // Start comes first, so accounts made by an earlier fact's run don't matter to the
            // order here. The others' accounts are made before alice registers, so her
            // registration is the last login of the run.
            Start();
            foreach (string other in others) Account(other);
            // The long wait covers registration, login and the hub's loading. Callers read hub
            // state right after this returns.
            Do("click ShowRegistration", "type RegisterName alice", "type RegisterEmail alice@example.com", "type RegisterPassword secret123", "click Register", "wait 200");
        }

        /// <summary>
        /// Used to reach non-public constructors and private instance fields of Room, PhotonPlayer
        /// and MenuSoundManager.
        /// </summary>
        const BindingFlags Internal = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Another party's room on the server, with its one player. That player's client is not in this
        /// process, so the room is put in the Photon stand-in's list as that client's CreateRoom would.
        /// </summary>
        static Room OtherParty(string roomName, string playerName, Hashtable properties = null)
        {
            // "map" and "status" are the lobby-listed properties. A caller sets them to make this
            // room look like a party already playing a map.
            var options = new RoomOptions { MaxPlayers = 3, CustomRoomPropertiesForLobby = new[] { "map", "status" } };
            // Room's constructor is not public, so it is invoked by reflection with the name and
            // options, in that order.
            var room = (Room)Activator.CreateInstance(typeof(Room), Internal, null, new object[] { roomName, options }, null);
            // The player is added before the room is listed, so its count already reads 1 when
            // other code sees it.
            Joins(room, playerName);
            ((List<Room>)typeof(PhotonNetwork).GetField("rooms", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Add(room);
            // Set after the room is in the list. With the default argument, the value passed here
            // is null.
            room.SetCustomProperties(properties);
            return room;
        }

        /// <summary>Another client's player comes into the room.</summary>
        static PhotonPlayer Joins(Room room, string playerName)
        {
            // Actor numbers come from the room's private lastActor counter, which is read, raised
            // by one and written back. For example, if lastActor holds 1, the new player becomes
            // actor 2 and the counter is left at 2 for the next join.
            FieldInfo last = typeof(Room).GetField("lastActor", Internal);
            int id = (int)last.GetValue(room) + 1;
            last.SetValue(room, id);
            // PhotonPlayer's id constructor is not public, so it is reached by reflection like
            // Room's.
            var player = (PhotonPlayer)Activator.CreateInstance(typeof(PhotonPlayer), Internal, null, new object[] { id }, null);
            player.NickName = playerName;
            ((List<PhotonPlayer>)typeof(Room).GetField("players", Internal).GetValue(room)).Add(player);
            return player;
        }

        /// <summary>Another player's chat client, in this process: it talks to the player through the chat server's shared channels.</summary>
        sealed class ChatPeer : IChatClientListener
        {
            /// <summary>
            /// Created in the constructor with this peer as its listener, so every callback below
            /// runs for this client.
            /// </summary>
            public readonly ChatClient Client;
            /// <summary>
            /// Private messages from others, each stored as "sender: message". The peer's own
            /// echoes are left out.
            /// </summary>
            public readonly List<string> Private = new List<string>();
            /// <summary>
            /// Every channel message, stored as "sender: message", including any the peer sends
            /// itself.
            /// </summary>
            public readonly List<string> Channel = new List<string>();
            /// <summary>
            /// When set, the peer answers an activity request with this text. When null, requests
            /// are only recorded.
            /// </summary>
            public string ActivityAnswer;

            public ChatPeer(string name)
            {
                Client = new ChatClient(this);
                // The chat user id is the name passed in, which is how the player's client
                // addresses this peer's private messages.
                Client.Connect("app", "1.1", new ExitGames.Client.Photon.Chat.AuthenticationValues(name));
                // Service runs between Connect and the requests that follow, so the connection is
                // processed before the subscription to "main" and the status are sent. The second
                // Service pushes those out.
                Client.Service();
                Client.Subscribe(new[] { "main" });
                Client.SetOnlineStatus(ChatUserStatus.Online);
                Client.Service();
            }

            /// <summary>
            /// These callbacks are required by IChatClientListener, and the tests need nothing from
            /// them.
            /// </summary>
            public void DebugReturn(DebugLevel level, string message) { }
            public void OnDisconnected() { }
            public void OnConnected() { }
            public void OnChatStateChange(ChatState state) { }
            public void OnGetMessages(string channelName, string[] senders, object[] messages)
            {
                // Senders and messages are paired by index, so a batch of three gives three
                // entries in arrival order.
                for (int i = 0; i < senders.Length; i++) Channel.Add(senders[i] + ": " + messages[i]);
            }
            public void OnPrivateMessage(string sender, object message, string channelName)
            {
                // A client can receive its own private messages back, so these are dropped.
                // Otherwise Private would hold the peer's own lines too.
                if (sender == Client.UserId) return;
                Private.Add(sender + ": " + message);
                // Only the exact text "$actReq" is answered, and only when ActivityAnswer is set.
                // With ActivityAnswer set to the map's name, the reply is "$actInfo:" followed by
                // that name.
                if (ActivityAnswer != null && (string)message == "$actReq") Client.SendPrivateMessage(sender, "$actInfo:" + ActivityAnswer);
            }
            public void OnSubscribed(string[] channels, bool[] results) { }
            public void OnUnsubscribed(string[] channels) { }
            public void OnStatusUpdate(string user, int status, bool gotMessage, object message) { }
        }

        /// <summary>Frames pass for the player and the peer's client is serviced, as its own loop would.</summary>
        static void Wait(ChatPeer peer, int frames)
        {
            // Frames pass in steps of ten, with one Service after each step, so the count rounds
            // up. Wait(peer, 40) runs four steps of 40 frames; Wait(peer, 45) runs five steps, 50
            // frames.
            for (int i = 0; i < frames; i += 10)
            {
                Do("wait 10");
                peer.Client.Service();
            }
        }

        /// <summary>What act prints (Debug.Log writes to stdout).</summary>
        static string Captured(Action act)
        {
            // The console writer in place before the call is kept, so it can be restored
            // afterwards.
            TextWriter before = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { act(); }
            finally { Console.SetOut(before); }
            return output.ToString();
        }

        /// <summary>
        /// Read from the static on each use rather than stored, so a fact sees whatever instance
        /// the static holds at that moment, after restarts and scene loads.
        /// </summary>
        static PhotonGameManager Manager { get { return PhotonGameManager.instance; } }
        static PhotonChatClient Chat { get { return PhotonChatClient.instance; } }

        // ---- the login ------------------------------------------------------------------------------

        [Fact]
        public void AReturningPlayerLogsInByEmailInTheNextRunAndTheHubShowsTheirNameAndIcon()
        {
            // A GUID in "N" form makes the folder name unique to this run of the fact. It is
            // handed to the game through GAME_SAVE_DIR for both runs below.
            string folder = Path.Combine(Path.GetTempPath(), "game-save-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", folder);
            try
            {
                // After this the session is bob's, so the data update below is written to his
                // account.
                ToHub("bob");
                // The icon bob chose in that session.
                PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = new Dictionary<string, string> { { "IconId", "1" } } }, null, null);
                // Lets the UpdateUserData call, which has no callbacks, complete before the second
                // run starts.
                Do("wait 3");

                // The next run on the same device: the login is offered with the email filled in.
                Start();
                // The email saved by the first run is shown in the login panel without being
                // typed.
                Assert.Contains("LoginEmail: bob@example.com", Show("LoginPanel"));
                Assert.Equal("", Show("ButtonMenu")); // the new player's first screen stays hidden
                // A wrong password is tried first. The error appears and the login scene stays
                // active.
                Do("type LoginPassword wrong123", "click Login", "wait 5");
                Assert.Contains("invalid email or password", Show("Error"));
                Assert.Equal(LoginScene.Name, ActiveScene);

                // The correct password then reaches the hub.
                Do("type LoginPassword secret123", "click Login", "wait 200");
                Assert.Equal(HubScene.Name, ActiveScene);
                Assert.Equal("PlayerName: bob", Show("PlayerName"));
                // The icon comes from the saved IconId "1" through the icons database, and the
                // manager's icon shows the same sprite.
                Assert.Same(Chat.iconsDatabase.GetIcon("1").iconSprite, Manager.playericon.sprite);
                Assert.Equal("1", Manager.GetPlayerStats("bob").playerIconId);
                // The party room the player lands in is named starting with their name.
                Assert.StartsWith("bob", PhotonNetwork.room.Name);
                Assert.Empty(Host.Exceptions);
            }
            finally
            {
                // The variable is cleared and the folder deleted recursively in finally, so later
                // facts don't read this fact's save.
                Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TheLoginScreenNamesTheErrorOfEachFailedLogin()
        {
            // An account that already has its login (the one logged in) gets no second one.
            Start();
            Account("bob");
            // The current login is already bob's, made by Account, so AddLogin for alice is
            // refused.
            Do("click ShowRegistration", "type RegisterName alice", "type RegisterEmail alice@example.com", "type RegisterPassword secret123", "click AddLogin", "wait 5");
            Assert.Contains("username or email already in use", Show("Error"));

            // A new guest's name must have 2 to 20 characters.
            Do("type RegisterName a", "click Register", "wait 5");
            // A single character is below the two-character minimum named in the error.
            Assert.Contains("invalid username (2-20 characters)", Show("Error"));

            // An email that no account has is answered as a lost connection.
            Start();
            Do("click ShowLogin", "type LoginEmail nobody@example.com", "type LoginPassword secret123", "click Login", "wait 5");
            Assert.Contains("no connection. Retry later.", Show("Error"));
            // After the failed login the player is still in the login scene.
            Assert.Equal(LoginScene.Name, ActiveScene);
        }

        [Fact]
        public void ADevLoginButtonAnswersThePlayFabErrorWhileItsAccountDoesNotExist()
        {
            Start();
            // No account exists for this button's login, so PlayFab's error is shown as a
            // connection error.
            Do("click LoginAs_tester", "wait 5");
            Assert.Contains("no connection", Show("Error"));
            Assert.Equal(LoginScene.Name, ActiveScene);
            Assert.Empty(Host.Exceptions);
        }

        // ---- the party ------------------------------------------------------------------------------

        [Fact]
        public void AMembersSlotOpensTheMenuToKickThemOrToLeaveTheParty()
        {
            ToHub();
            string first = PhotonNetwork.room.Name;
            // bob joins alice's room only through Joins, so his client does not exist. The RPC
            // below plays the part of his stats arriving.
            Joins(PhotonNetwork.room, "bob");
            // The arguments are name, three weapons, three armour pieces, icon id, six comma
            // strings and power, in that order. ThePartyPanel fact shows the last one, "42", as
            // the power.
            Manager.partyManager.GetComponent<PhotonView>().RPC("UpdatePartyInterfaceStats_RPC", PhotonTargets.All, "bob", "rifle_01", "pistol_01", "sword_01", "head_01", "body_01", "legs_01", "1", ",,,,", ",,,,", ",,,,", ",,,,", ",,,,", ",,,,", "42");
            // The second slot is bob's, since alice is in the first.
            Do("click PartyMember2");
            Assert.Contains("partyContextMenu_MHWeaponName: " + WeaponsDatabase.instance.GetWeaponData("rifle_01").textname, Show("partyContextMenuObject"));
            // The kick goes to bob's client alone (the stand-in has no other clients): the host stays in its room.
            Do("click KickPlayer", "wait 20");
            // The kick leaves bob as the selected player.
            Assert.Equal("bob", Manager.partyInterface.selectedPlayerName);
            // The host's room is unchanged after the kick.
            Assert.Equal(first, PhotonNetwork.room.Name);

            // Leaving puts alice in a room of her own, named after her and different from the
            // first.
            Do("click PartyMember2", "click LeaveParty", "wait 20");
            Assert.True(PhotonNetwork.inRoom);
            Assert.StartsWith("alice", PhotonNetwork.room.Name);
            Assert.NotEqual(first, PhotonNetwork.room.Name);
            Assert.NotNull(Manager.partyManager);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void StartingAMapAloneJoinsARoomAlreadyPlayingItAndLoadsTheMapFromTheRoom()
        {
            ToHub();
            // The lobby properties mark dave's room as already playing the map.
            Room running = OtherParty("dave77", "dave", new Hashtable { { "map", MapScene.Name }, { "status", ePartyStatus.started } });
            ToMap();
            Assert.Equal("dave77", PhotonNetwork.room.Name);
            // Two players means dave plus alice, so she joined his room rather than making a new
            // one.
            Assert.Equal(2, running.PlayerCount);
            Assert.Equal(MapScene.Name, ActiveScene);
            Assert.NotNull(Manager.playerInstance);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void StartClickedAgainWhileTheMapIsBeingEnteredEntersItOnce()
        {
            ToHub();
            // Again while the party room is being left for the map's, then during the countdown.
            Do("click ShowMap", "click Location01", "click StartMap", "click StartMap", "wait 20", "click StartMapNew", "wait 600");
            Assert.Equal(MapScene.Name, ActiveScene);
            // Exactly one LevelGenerator shows the map was generated once.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<LevelGenerator>());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AKickedPlayerLeavesForANewPartyRoom()
        {
            ToHub();
            string first = PhotonNetwork.room.Name;
            // The host's TryToKick, as it reaches the kicked player.
            Manager.partyManager.GetComponent<PhotonView>().RPC("PlayerKickedFromParty", PhotonTargets.All, "alice");
            Do("wait 20");
            Assert.True(PhotonNetwork.inRoom);
            // After the kick the player is in a room other than the first.
            Assert.NotEqual(first, PhotonNetwork.room.Name);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ThePartyPanelShowsAMembersNamePowerIconAndHealthFromTheirStats()
        {
            ToHub();
            Joins(PhotonNetwork.room, "bob");
            // bob's party manager answers WhatsYourNamesAndStats_RPC with his stats, then his health.
            PhotonView party = Manager.partyManager.GetComponent<PhotonView>();
            party.RPC("UpdatePartyInterfaceStats_RPC", PhotonTargets.All, "bob", "rifle_01", "pistol_01", "sword_01", "head_01", "body_01", "legs_01", "1", ",,,,", ",,,,", ",,,,", ",,,,", ",,,,", ",,,,", "42");
            // Sends bob's health as 50.
            party.RPC("UpdatePlayerStats_RPC", PhotonTargets.All, "bob", 50f);
            PartyMember bob = Manager.partyInterface.partyMember_2;
            Assert.True(bob.gameObject.activeSelf);
            Assert.Equal("bob", bob.nameText.text);
            Assert.Equal("42", bob.powerText.text);
            Assert.Same(Chat.iconsDatabase.GetIcon("1").iconSprite, bob.playerIconImage.sprite);
            // The expected x offset follows -49 + 0.49 × health + 1. For health 50 that is -49 +
            // 24.5 + 1 = -23.5, compared to three decimal places.
            Assert.Equal(-49f + 0.49f * 50f + 1f, bob.rectHealthBarRect.offsetMax.x, 3);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AfterAHostMigrationTheNewMasterShowsItAndMakesThePartyManager()
        {
            ToHub();
            PartyManager old = Manager.partyManager;
            Assert.False(Manager.alarmMessagesUI.DialogueObjectHostMigration.activeSelf);
            // PUN's report that this client became the master of the party room.
            Manager.SendMessage("OnMasterClientSwitched", PhotonNetwork.player);
            Do("wait 2");
            Assert.True(Manager.alarmMessagesUI.DialogueObjectHostMigration.activeSelf);
            Assert.NotNull(Manager.partyManager);
            // A new party manager replaces the old one.
            Assert.NotSame(old, Manager.partyManager);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AfterTheNetworkDropsTheRejoinFailsAndThePlayerConnectsAgainIntoANewPartyRoom()
        {
            ToHub();
            string first = PhotonNetwork.room.Name;
            // The room ended with its last player, so the rejoin after the timeout fails.
            Do("disconnect");
            // The disconnect dialog shows at once.
            Assert.True(Manager.alarmMessagesUI.DialogueObjectDisconnected.activeSelf);
            Do("wait 20");
            // Within twenty frames the dialog is gone and the player is in a room whose name
            // differs from the first.
            Assert.False(Manager.alarmMessagesUI.DialogueObjectDisconnected.activeSelf);
            Assert.True(PhotonNetwork.inRoom);
            Assert.NotEqual(first, PhotonNetwork.room.Name);
            Do("wait 40");
            // Forty frames later the chat client is back in the ConnectedToFrontEnd state.
            Assert.Equal(ExitGames.Client.Photon.Chat.ChatState.ConnectedToFrontEnd, Chat.chatClient.State);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void PrintRoomsCountsThePlayersAndRoomsThatTheLobbyLists()
        {
            ToHub();
            OtherParty("dave77", "dave");
            // The callback is empty, so nothing else runs once the room is left.
            Manager.LeavePartyRoom(() => { });
            Do("wait 20");
            // The whole line is matched, spacing included, so any change to PrintRooms' wording
            // fails the check.
            Assert.Contains("Count of players on server : 1 Count of rooms on server:1", Captured(Manager.PrintRooms));
        }

        [Fact]
        public void MyPhotonStatsMasterConnectsAndPrintsTheServersRooms()
        {
            Start();
            OtherParty("dave77", "dave");
            string printed = Captured(() =>
            {
                // The component is created inside Captured, so whatever it prints while connecting
                // during the next three frames is read.
                new GameObject("Stats").AddComponent<MyPhotonStatsMaster>();
                Do("wait 3");
            });
            // Output is split on newlines with empty entries dropped, so the five lines must match
            // in order and number.
            Assert.Equal(new[] { "OnConnectedToPhoton", "OnConnectedToMaster", "1.0", "1", "0" }, printed.Split('\n', StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void ALostRoomShowsTheLossAndTakesThePartyBackToTheHubWithThePlayersNameAndNoCountdown()
        {
            ToHub();
            ToMap();
            // What a room's rules do when their fail check holds.
            GameRoomManager.instance.roomRules.partyManager.RoomComplete(true);
            Do("wait 5");
            Assert.Equal("U LOST", Manager.roomResultInterface.resultHeaderText.text);
            Do("wait 200");
            Assert.Equal(HubScene.Name, ActiveScene);
            Assert.True(PhotonNetwork.inRoom);
            Assert.Equal("PlayerName: alice", Show("PlayerName"));
            // The party panel no longer shows the map, so no countdown to it remains.
            Assert.DoesNotContain(MapScene.Name, Show("Party"));
            Assert.Empty(Host.Exceptions);
        }

        // ---- the chat -------------------------------------------------------------------------------

        [Fact]
        public void AMessageSentToTheChatChannelShowsForEveryoneInIt()
        {
            ToHub();
            var carol = new ChatPeer("carol");
            Assert.Contains("Connected to chat.", Show("chatFullText"));
            // The typed "$all:" appears as "all" both in the shown chat and in the text carol
            // receives.
            Do("type chatInputField hello $all: there", "click SendChat");
            Wait(carol, 40);
            Assert.Contains("alice: hello all there", Show("chatFullText"));
            // The message reached the channel carol subscribed to in her constructor.
            Assert.Contains("alice: hello all there", carol.Channel);
        }

        [Fact]
        public void APrivateMessageOpensATabForItsSenderAndAnAnswerThereGoesBackToThem()
        {
            ToHub();
            var carol = new ChatPeer("carol");
            carol.Client.SendPrivateMessage("alice", "hi alice");
            Wait(carol, 40);
            // The private tab is named "alice:carol", with the local player's name first, but its
            // button shows only "carol".
            UI_TabButton tab = Chat.chatTabsGroup.tabButtons.Single(t => t.tabName == "alice:carol");
            Assert.Equal("carol", tab.nameText.text);
            // The private message stays out of the shown chat until its tab is opened.
            Assert.DoesNotContain("hi alice", Show("chatFullText"));

            Do("click carol", "wait 1");
            Assert.Contains("carol: hi alice", Show("chatFullText"));
            Do("type chatInputField hi carol", "click SendChat");
            Wait(carol, 40);
            // A reply typed while carol's tab is open goes to her privately.
            Assert.Contains("alice: hi carol", carol.Private);
        }

        [Fact]
        public void AFriendRequestAcceptedMakesThemPlayFabFriendsAndShowsTheFriendOnline()
        {
            ToHubWith("carol");
            var carol = new ChatPeer("carol");
            // "$f_req" is the friend request, and "$f_acpt" the acceptance sent back.
            carol.Client.SendPrivateMessage("alice", "$f_req");
            Wait(carol, 40);
            Do("click ShowFriends", "click AcceptFriend");
            Wait(carol, 60);
            Assert.Contains("alice: $f_acpt", carol.Private);
            // The accepting side shows no accepted line for itself.
            Assert.DoesNotContain("accepted from : alice", Show("chatFullText"));
            UI_Friend entry = Chat.friendsInterface.friendCollectionList.Single(f => f.friendName == "carol").ui_friend;
            // carol is online because her constructor set her status to Online.
            Assert.True(entry.isOnline);
            Assert.Contains("nameLabelText: carol", Show("Friends"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AFriendRequestSentAndAcceptedShowsTheFriendOnlineWithTheirActivity()
        {
            ToHubWith("carol");
            var carol = new ChatPeer("carol") { ActivityAnswer = MapScene.Name };
            Do("click ShowFriends", "type friendInput carol", "click AddFriend");
            Wait(carol, 40);
            // The add button sends carol the same "$f_req" text.
            Assert.Contains("alice: $f_req", carol.Private);

            carol.Client.SendPrivateMessage("alice", "$f_acpt");
            Wait(carol, 100);
            Assert.True(Chat.friendsInterface.friendCollectionList.Single(f => f.friendName == "carol").ui_friend.isOnline);
            // The activity shown is the ActivityAnswer carol gave.
            Assert.Contains("activityLabelText: " + MapScene.Name, Show("Friends"));
            Assert.Empty(Host.Exceptions);
        }

        /// <summary>In the hub with carol as a friend: her acceptance came, so she is on the friends list.</summary>
        static ChatPeer ToHubWithFriend()
        {
            ToHubWith("carol");
            var carol = new ChatPeer("carol");
            carol.Client.SendPrivateMessage("alice", "$f_acpt");
            Wait(carol, 100);
            // Messages from setup are cleared, so later checks see only new private messages.
            carol.Private.Clear();
            return carol;
        }

        [Fact]
        public void AFriendAskingForTheActivityIsToldItAndShowsOfflineWhenGone()
        {
            ChatPeer carol = ToHubWithFriend();
            carol.Client.SendPrivateMessage("alice", "$actReq");
            Wait(carol, 40);
            // Without an ActivityAnswer, carol only records alice's answer, which names the hub.
            Assert.Contains("alice: $actInfo:hub", carol.Private);

            carol.Client.Disconnect();
            Wait(carol, 40);
            // Single requires carol to be the only friend listed.
            Assert.False(Chat.friendsInterface.friendCollectionList.Single().ui_friend.isOnline);
            Assert.Contains("carol is offline.", Show("chatFullText"));
        }

        [Fact]
        public void APrivateMessageWrittenToAFriendReachesThemAndOpensTheirTab()
        {
            ChatPeer carol = ToHubWithFriend();
            // The dialogue opened from the friends list needs no name typed.
            Do("click ShowFriends", "click MessageFriend", "type privateMessageInput hello carol", "click SendPrivateMessage");
            Wait(carol, 40);
            Assert.Contains("alice: hello carol", carol.Private);
            Do("click carol", "wait 1");
            Assert.Contains("alice: hello carol", Show("chatFullText"));

            // The dialogue opened from the chat, with the name typed.
            Do("click ShowPrivateMessage", "type privateMessageNameInput carol", "type privateMessageInput again", "click SendPrivateMessage");
            Wait(carol, 40);
            Assert.Contains("alice: again", carol.Private);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AFriendInvitedToThePartyGetsTheRoomsName()
        {
            ChatPeer carol = ToHubWithFriend();
            Do("click ShowFriends", "click InviteToParty");
            Wait(carol, 40);
            // The invite carries the party room's name after "$invite:".
            Assert.Contains("alice: $invite:" + PhotonNetwork.room.Name, carol.Private);
        }

        [Fact]
        public void AnAcceptedPartyInviteJoinsTheInvitersRoom()
        {
            ToHub();
            var carol = new ChatPeer("carol");
            // carol's room exists in the lobby list, so the invite can be joined.
            Room party = OtherParty("carol55", "carol");
            carol.Client.SendPrivateMessage("alice", "$invite:carol55");
            Wait(carol, 40);
            Assert.Contains("carol", Show("uiPartyInviteDialogueObject"));
            Do("click AcceptInvite", "wait 20");
            Assert.Equal("carol55", PhotonNetwork.room.Name);
            // Two players means alice joined carol's room.
            Assert.Equal(2, party.PlayerCount);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AMainMenuButtonPlaysTheMenusClickAndOpenSounds()
        {
            ToHub();
            var sounds = UnityEngine.Object.FindObjectOfType<MenuSoundManager>();
            // The open sound has not played before any click.
            Assert.Equal(FMOD.Studio.PLAYBACK_STATE.STOPPED, Playback(sounds, "buttonOpenEvent"));
            Do("click ShowInventory");
            Assert.Equal(FMOD.Studio.PLAYBACK_STATE.PLAYING, Playback(sounds, "buttonClickEvent"));
            Assert.Equal(FMOD.Studio.PLAYBACK_STATE.PLAYING, Playback(sounds, "buttonOpenEvent"));
            Assert.Empty(Host.Exceptions);
        }

        static FMOD.Studio.PLAYBACK_STATE Playback(MenuSoundManager sounds, string field)
        {
            FMOD.Studio.PLAYBACK_STATE state;
            ((FMOD.Studio.EventInstance)typeof(MenuSoundManager).GetField(field, Internal).GetValue(sounds)).getPlaybackState(out state);
            return state;
        }

        // ---- the player's data ----------------------------------------------------------------------

        [Fact]
        public void CharacterColorsSavedAreWhatTheNextLoadReads()
        {
            ToHub();
            Do("click ShowCharacterCustomisation", "click CharacterColor2", "wait 1", "click PickColor", "click SaveCharacterColors", "wait 5");
            string saved = null;
            // Reads the colours back through the same load call the game uses, and stores the
            // result for the check below.
            PlayFabTesting.instance.GetPlayerCharacterColors(colors => saved = colors);
            Do("wait 2");
            // The saved string is compared whole, so the slot order and separators must not
            // change.
            Assert.Equal(",c:0,,", saved);
            Assert.Empty(Host.Exceptions);
        }
    }
}
