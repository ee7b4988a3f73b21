// The hub, "_BASE_INTERFACES_SCENE": the managers that live across scenes (PhotonGameManager with the
// party, loading and results screens it shows in every scene; the chat with the friends list;
// PlayerInventoryRoom with the weapon, card and translation databases) and the hub's own menus.
using dalvinia;
using Make = GameStart.Build;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameStart
{
    /// <summary>
    /// Builds the hub scene in code. Register runs on its own, while Build makes every object in
    /// the scene and cross-links them, so the managers hold one another's references without any
    /// scene file.
    /// </summary>
    public static class HubScene
    {
        public const string Name = "_BASE_INTERFACES_SCENE";
        /// <summary>
        /// The name under which Register stores the party manager prefab; the managers instantiate
        /// it by this exact string, so the two must stay identical.
        /// </summary>
        public const string PartyManagerPrefab = "PartyMangerDefault";

        /// <summary>The prefabs that the hub's managers instantiate by name.</summary>
        public static void Register()
        {
            Host.Prefab(PartyManagerPrefab, go =>
            {
                // The prefab puts a PhotonView and the PartyManager on one object.
                go.AddComponent<PhotonView>();
                go.AddComponent<PartyManager>();
            });
        }

        /// <summary>
        /// The order of the calls matters: the manager is built before the chat, which takes it as
        /// its connector; the room and the chat are built before Menus, which hands its panels to
        /// both.
        /// </summary>
        public static void Build()
        {
            // One EventSystem for the scene; without it, no Button or input field in any of the
            // canvases below gets clicks.
            Make.Add<EventSystem>("EventSystem");
            GameObject camera = Make.Object("MainCamera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();

            // InventoryRoom reads PlayerPrefabs.Weapons, so whatever fills that field has to run
            // before Build.
            PlayerInventoryRoom room = InventoryRoom();
            PhotonGameManager manager = Manager();
            PhotonChatClient chat = Chat(manager);
            // The manager and the chat point at each other: the chat holds the manager as
            // photonChatClient's connector, and the manager holds the chat here.
            manager.photonChatClient = chat;
            // A UnityEvent calls its listeners in the order they were added, so on the first
            // connection the party room is created before the chat starts.
            manager.eventConnectedToPhotonNetworkFirst.AddListener(manager.CreatePartyRoom);
            manager.eventConnectedToPhotonNetworkFirst.AddListener(chat.InitializeChat);
            Menus(manager, chat, room, camera);
        }

        /// <summary>PlayerInventoryRoom, kept across scenes, with the databases the weapons and cards read in every scene.</summary>
        static PlayerInventoryRoom InventoryRoom()
        {
            GameObject go = Make.Object("PlayerInventoryRoom");
            // The weapon and card databases and the translations sit on the same object as the
            // room; the databases read their data from "params".
            var room = go.AddComponent<PlayerInventoryRoom>();
            room.weaponDatabase = PlayerPrefabs.Weapons;
            go.AddComponent<WeaponsDatabase>().translationFilePath = "params";
            go.AddComponent<CardsDatabase>().filePath = "params";
            var translations = go.AddComponent<TranslationsManager>();
            // The card and item translations are two instances of the same TranslationsCards
            // component, told apart only by their objects and file paths.
            translations.cards = Make.Add<TranslationsCards>("CardTranslations", go.transform);
            translations.cards.translationFilePath = "translations/cards";
            translations.items = Make.Add<TranslationsCards>("ItemTranslations", go.transform);
            translations.items.translationFilePath = "translations/items";
            return room;
        }

        /// <summary>PhotonGameManager and the screens it shows (with the player's icon and name), under it so that they go with it into the map.</summary>
        static PhotonGameManager Manager()
        {
            Canvas canvas = Make.Canvas("PhotonGameManager");
            var manager = canvas.gameObject.AddComponent<PhotonGameManager>();
            Transform ui = canvas.transform;

            // Fill returns the component it is given, so the filled component can be assigned in
            // the same expression.
            manager.alarmMessagesUI = Make.Fill(Make.Ui("AlarmMessages", ui).AddComponent<AlarmMessagesUI>(), "!DialogueObjectHostMigration", "!DialogueObjectDisconnected");
            var connecting = Make.Ui("ConnectingScreen", ui).AddComponent<ConnectingUIManager>();
            manager.connectingUIManager = Make.Fill(connecting, "loadingTexts");
            manager.uiConnectingToServer = connecting.gameObject;

            var party = Make.Ui("Party", ui).AddComponent<PartyInterface>();
            // The four slots carry ids 1 to 4, which come back through PartyMemberClick when a
            // slot is clicked.
            party.partyMember_1 = PartyMember(party, 1);
            party.partyMember_2 = PartyMember(party, 2);
            party.partyMember_3 = PartyMember(party, 3);
            party.partyMember_4 = PartyMember(party, 4);
            // Fill has to come before the next two lines, because they put their texts under
            // partyCountdownButtonObject, which Fill supplies.
            Make.Fill(party, "partyMemberAddObject", "partyInviteButtonObject", "!partyCountdownButtonObject");
            party.partyCountdownButtonText = Make.Tmp("partyCountdownButtonText", party.partyCountdownButtonObject.transform);
            party.partyCountdownLocationNameText = Make.Tmp("partyCountdownLocationNameText", party.partyCountdownButtonObject.transform);
            // The context menu that a member's slot opens under it: the member's weapons, leave the party, or kick the member.
            GameObject context = party.partyContextMenuObject = Make.Ui("partyContextMenuObject", party.transform, false);
            // The cast expects Make.Ui to give a RectTransform; any other Transform would throw
            // here.
            party.partyContextMenuRectTransform = (RectTransform)context.transform;
            party.partyContextMenu_MHWeaponName = Make.Tmp("partyContextMenu_MHWeaponName", context.transform);
            party.partyContextMenu_OHWeaponName = Make.Tmp("partyContextMenu_OHWeaponName", context.transform);
            party.partyContextMenu_MEWeaponName = Make.Tmp("partyContextMenu_MEWeaponName", context.transform);
            // After the leave or kick call, each button also hides the context menu it sits in.
            party.partyContextMenu_LeaveGroupButton = Make.Button("LeaveParty", context.transform, () => { party.LeaveParty(); context.SetActive(false); }).gameObject;
            party.partyContextMenu_KickPlayerButton = Make.Button("KickPlayer", context.transform, () => { party.KickSelectedPartyMember(); context.SetActive(false); }).gameObject;
            manager.partyInterface = party;

            var loading = Make.Ui("MapLoadingScreen", ui, false).AddComponent<MapLoadingScreenUI>();
            // Fill gets every name of the loading screen's fields: the map's texts and, for each
            // of three players, a name text, an object, an avatar image and a camera object.
            manager.mapLoadingScreenUI = Make.Fill(loading, "mapDescritptionText", "mapNameText", "player1NameText", "player2NameText", "player3NameText", "player1Object", "player2Object",
                "player3Object", "player1AvatarImage", "player2AvatarImage", "player3AvatarImage", "player1CameraObject", "player2CameraObject", "player3CameraObject");
            manager.uiLoadingMap = loading.gameObject;

            // deathUI is supplied by Fill here, and the UIDeathScreen component is added to it
            // further down.
            Make.Fill(manager, "!deathUI", "!syncAnimationObject");
            manager.playericon = Make.Image("PlayerIcon", ui);
            manager.playerNameText = Make.Tmp("PlayerName", ui);
            manager.deathUI.AddComponent<UIDeathScreen>();
            return manager;
        }

        /// <summary>A member's slot in the party panel; a click opens the party's context menu for that member.</summary>
        static PartyMember PartyMember(PartyInterface party, int id)
        {
            var member = Make.Ui("PartyMember" + id, party.transform).AddComponent<PartyMember>();
            member.rect = (RectTransform)member.transform;
            // The lambda captures the id parameter of this call, so each slot keeps its own
            // number: the slot built with id 3 calls PartyMemberClick(3).
            member.gameObject.AddComponent<Button>().onClick.AddListener(() => party.PartyMemberClick(id));
            // The member's own text, bars and image fields are filled after the click listener is
            // in place, and the filled member is what the party slot receives.
            return Make.Fill(member, "nameText", "powerText", "playerBars", "playerAvatar", "playerIconImage", "rectHealthBarRect");
        }

        /// <summary>The chat, kept across scenes, with its tabs, the friends list and the player icons.</summary>
        static PhotonChatClient Chat(PhotonGameManager manager)
        {
            Canvas canvas = Make.Canvas("PhotonChatClient");
            // The chat sits on its own canvas, separate from the manager's screens.
            var chat = canvas.gameObject.AddComponent<PhotonChatClient>();
            chat.photonConnector = manager;
            Transform ui = canvas.transform;

            var tabs = Make.Ui("ChatTabs", ui).AddComponent<UI_TabGroup>();
            tabs.tabsTransform = tabs.transform;
            // Each chat tab is built from this prefab. Its close button is bound to that tab's own
            // CloseTab, and clicks on any tab reach the chat through eventTabClicked.
            tabs.tabPrefab = Host.Prefab("ui/ChatTab", go =>
            {
                // RectTransform goes on first, so the tab is a UI element before its Image and
                // Button are added.
                go.AddComponent<RectTransform>();
                var tab = go.AddComponent<UI_TabButton>();
                go.AddComponent<Image>();
                tab.tabButton = go.AddComponent<Button>();
                tab.nameText = Make.Tmp("TabName", go.transform);
                tab.closeButtonObject = Make.Button("TabClose", go.transform, tab.CloseTab).gameObject;
            });
            tabs.eventTabClicked.AddListener(chat.ChatTabClicked);
            chat.chatTabsGroup = tabs;

            // The friends list: a name typed and sent as a request; a request received waits in its dialogue.
            var friends = Make.Ui("Friends", ui, false).AddComponent<FriendsInterface>();
            friends.friendEntryPrefab = Host.Prefab("ui/FriendEntry", FriendEntry);
            friends.chatClient = chat;
            // The accept dialogue is supplied by Fill, and the code below reads it as
            // friends.ui_FriendAcceptDialogue, so Fill must run first.
            Make.Fill(friends, "friendInput", "!ui_FriendAcceptDialogue", "friendsListTransform", "pendingListTransform", "blackListTransform");
            Make.Button("AddFriend", friends.transform, friends.AddFriend);
            GameObject acceptFriend = friends.ui_FriendAcceptDialogue;
            // Accepting runs AcceptFriend and then hides the dialogue.
            Make.Button("AcceptFriend", acceptFriend.transform, () => { friends.AcceptFriend(); acceptFriend.SetActive(false); });
            chat.friendsInterface = friends;

            chat.iconsDatabase = Make.Ui("PlayerIcons", ui).AddComponent<PlayerIconsDatabase>();
            // There are two icons, with ids "0" and "1", each loaded from the Resources folder
            // under "icons/" plus its id.
            chat.iconsDatabase.icons = new[]
            {
                new PlayerIconsDatabase.PlayerIcon { iconId = "0", iconSprite = Resources.Load<Sprite>("icons/0") },
                new PlayerIconsDatabase.PlayerIcon { iconId = "1", iconSprite = Resources.Load<Sprite>("icons/1") }
            };
            // Fill supplies chatInputField, chatUIInterfaceObject and uiPartyInviteDialogueObject,
            // and the send button, the private message button and the invite dialogue below are
            // attached to these.
            Make.Fill(chat, "chatUIConnectingObject", "chatUIInterfaceObject", "chatUIInterfaceMainObject", "chatFullText", "chatFullTextObject", "chatLastMessage",
                "chatLastMessageObject", "chatInputField", "chatScrollRect", "!uiPartyInviteDialogueObject");
            // The send button is a child of the input field, so it shows and hides together with
            // it.
            Make.Button("SendChat", chat.chatInputField.transform, chat.SendChatMessage);

            // A private message: its dialogue opens blank from the chat, or for a friend from their line.
            GameObject message = chat.sendPrivateMessageInterface = Make.Ui("sendPrivateMessageInterface", ui, false);
            chat.privateMessageNameInput = Make.Input("privateMessageNameInput", message.transform);
            chat.privateMessageInput = Make.Input("privateMessageInput", message.transform);
            // Sending runs SendPrivateMessageTo and then hides the private message dialogue; the
            // button below reopens it.
            Make.Button("SendPrivateMessage", message.transform, () => { chat.SendPrivateMessageTo(); message.SetActive(false); });
            Make.Button("ShowPrivateMessage", chat.chatUIInterfaceObject.transform, chat.ShowPrivateMessageDialogue);

            // A party invite names who sent it; accepting leaves this party for theirs.
            GameObject invite = chat.uiPartyInviteDialogueObject;
            chat.uiPartyInviteDialoguePlayerNameText = Make.Tmp("InvitingPlayerName", invite.transform);
            // Accepting runs PartyInviteAccepted and then hides the invite dialogue.
            Make.Button("AcceptInvite", invite.transform, () => { chat.PartyInviteAccepted(); invite.SetActive(false); });
            return chat;
        }

        /// <summary>A friend's line in the friends list.</summary>
        static void FriendEntry(GameObject go)
        {
            go.AddComponent<RectTransform>();
            // Every field of the friend's line except its two buttons comes from Fill; the two
            // buttons are bound to this friend component's own AddToParty and OpenPrivateMessage.
            var friend = Make.Fill(go.AddComponent<UI_Friend>(), "nameLabelText", "activityLabelText", "statusOnline", "statusOffline", "removeButton", "butonsPanel");
            friend.addToPartyButton = Make.Button("InviteToParty", go.transform, friend.AddToParty).gameObject;
            friend.messageButton = Make.Button("MessageFriend", go.transform, friend.OpenPrivateMessage).gameObject;
        }

        /// <summary>The hub's own menus: the main menu's panels and sounds, the map with its locations.</summary>
        static void Menus(PhotonGameManager manager, PhotonChatClient chat, PlayerInventoryRoom room, GameObject camera)
        {
            Canvas canvas = Make.Canvas("HubMenu");
            Transform ui = canvas.transform;
            var menu = canvas.gameObject.AddComponent<UIMenuSingleton>();
            menu.cameraMainObject = camera;
            // One call builds the inventory panels, and their parts are then shared out: data
            // parts go to the room, panels to the menu, and result screens and the item collection
            // to the manager.
            InventoryUi.Panels inventory = InventoryUi.Build(ui, manager.transform);
            menu.colorSelection = inventory.colorSelection;
            room.colorsPallete = inventory.colorPalletes;
            room.playerInventory = inventory.playerInventory;
            room.armorDatabase = inventory.armorDatabase;
            menu.uiModification = inventory.uiModification;
            menu.uiInventory = inventory.uiInventory;
            menu.uiCards = inventory.uiCards;
            menu.uiCharacterCustomisation = inventory.uiCharacterCustomisation;
            menu.LootBoxContents = inventory.lootBoxContents;
            menu.uiLevelResults = inventory.levelResults.gameObject;
            manager.roomResultInterface = inventory.levelResults;
            manager.lootboxResultInterface = inventory.lootBoxResults;
            manager.itemCollectionUI = inventory.inventoryItems;

            var map = Make.Ui("Map", ui, false).AddComponent<MapInterfaceUI>();
            menu.uiMap = map.gameObject;
            // The same Locations data gives both the map's location list and one button for each
            // location below.
            map.locations = Locations.MapLocations();
            map.mapSelectionUI = Make.Ui("MapSelection", map.transform, false);
            // The two start buttons sit under mapSelectionUI and call StartMap and StartMapNew.
            map.buttonStartLocation1 = Make.Button("StartMap", map.mapSelectionUI.transform, map.StartMap).gameObject;
            map.buttonStartLocation2 = Make.Button("StartMapNew", map.mapSelectionUI.transform, map.StartMapNew).gameObject;
            foreach (Locations.Location location in Locations.All)
                Make.Button(location.Button, map.transform, () => map.ShowMapDescription(location.Id));
            Make.Fill(map, "nameText", "descriptionText", "powerLevelsText", "powerText");
            manager.mapUI = map.gameObject;

            GameObject mainMenu = Make.Ui("MainMenu", ui);
            Make.Button("ShowMap", mainMenu.transform, menu.Show_Map);
            Make.Button("ShowInventory", mainMenu.transform, menu.Show_Inventory);
            Make.Button("ShowModification", mainMenu.transform, menu.Show_Modification);
            Make.Button("ShowCards", mainMenu.transform, menu.Show_Cards);
            Make.Button("ShowCharacterCustomisation", mainMenu.transform, menu.Show_CharacterCustomisation);
            Make.Button("ShowFriends", mainMenu.transform, menu.Show_Friends);
            // The main menu object serves as the chat's UIMenuItem and as the manager's mainMenu.
            chat.uiMainMenu = mainMenu.AddComponent<UIMenuItem>();
            manager.mainMenu = mainMenu;
            menu.uiFriends = chat.friendsInterface.gameObject;
            // Fill supplies the menu's remaining fields.
            Make.Fill(menu, "!uiSync", "!uiMenu", "uiOfflinePlayerName");

            // The menu's sounds: a main menu button clicks and opens its panel.
            var sounds = Make.Add<MenuSoundManager>("MenuSounds", ui);
            sounds.buttonClick = "event:/sfx/button_click";
            sounds.buttonClose = "event:/sfx/button_close";
            sounds.buttonConfirm = "event:/sfx/button_confirm";
            sounds.buttonWrong = "event:/sfx/button_wrong";
            sounds.buttonOpen = "event:/sfx/button_open";
            // Only buttons already under mainMenu get the sounds, which are the six panel buttons
            // above; a button added to the main menu later gets neither sound.
            foreach (Button button in mainMenu.GetComponentsInChildren<Button>())
            {
                // These listeners are added after each button's panel action, so on a click the
                // panel opens first, then the click sound plays, then the open sound.
                button.onClick.AddListener(sounds.Play_buttonClick);
                button.onClick.AddListener(sounds.Play_buttonOpen);
            }
        }
    }
}
