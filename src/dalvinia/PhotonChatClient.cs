/*
 * Keeps one Photon Chat connection alive across scenes and turns its traffic into per-channel text
 * logs shown in a tabbed chat panel. InitializeChat builds the ChatClient and connects, then a
 * coroutine calls Service() every 0.6 seconds so that callbacks such as OnConnected, OnGetMessages
 * and OnPrivateMessage can fire. Incoming text is escaped and passed to LogMessage, which appends
 * it to the matching ChatLog, adds a log and tab the first time a name appears, and redraws only
 * when that log is the one on screen. Private messages containing "$" are read as commands for
 * friend requests, party invites and activity updates rather than shown. A disconnect clears the
 * client and runs InitializeChat again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using System;
using UnityEngine.UI;
using TMPro;
namespace dalvinia
{
    /// <summary>
    /// One conversation's text, keyed by chatName; LogMessage adds one newline-terminated line to
    /// log per message.
    /// </summary>
    [Serializable]
    public class ChatLog
    {
        public string chatName;
        public string log;
    }


    
    /// <summary>
    /// Singleton listener for Photon Chat callbacks; the static instance and its connection outlive
    /// scene loads.
    /// </summary>
    public class PhotonChatClient : MonoBehaviour, IChatClientListener
    {
        public static PhotonChatClient instance;

        public PhotonGameManager photonConnector;

        public string currrentChatChannel = "channel_main";
        /// <summary>
        /// Name of the log on screen; if it contains ":", SendChatMessage sends a private message
        /// to the text after the first colon instead of publishing.
        /// </summary>
        public string currentChatName = "main";

        [Header("UI")]
        public GameObject chatUIConnectingObject;
        public GameObject chatUIInterfaceObject;
        public GameObject chatUIInterfaceMainObject;
        public TextMeshProUGUI chatFullText;
        public GameObject chatFullTextObject;
        public TextMeshProUGUI chatLastMessage;
        public GameObject chatLastMessageObject;
        public TMP_InputField chatInputField;
        public ScrollRect chatScrollRect;
        [HideInInspector]
        public ChatClient chatClient;
        public GameObject uiPartyInviteDialogueObject;
        public TextMeshProUGUI uiPartyInviteDialoguePlayerNameText;
        /// <summary>
        /// True means the full text is hidden: it starts false and Start calls ShowFullChat once,
        /// which hides the full text and sets this to true.
        /// </summary>
        public bool fullchat = false;
        public FriendsInterface friendsInterface;
        /// <summary>
        /// Searched by name from the start; LogMessage adds new entries, so each name appears once.
        /// </summary>
        public List<ChatLog> chatLogs;
        /// <summary>
        /// Keeps the ChatUpdate loop running while true.
        /// </summary>
        private bool connected = true;
        public UI_TabGroup chatTabsGroup;
        public UIMenuItem uiMainMenu;
        [Header(" ")]
        public GameObject sendPrivateMessageInterface;
        public InputField privateMessageNameInput;
        public InputField privateMessageInput;
        public PlayerIconsDatabase iconsDatabase;
        /// <summary>
        /// Room name taken from the last "$invite:" message; DelayedPartyInviteAccept joins it.
        /// </summary>
        private string savedPartyInviteRoom;
        public ColorPalletesDatabase colorPalletesDatabase;
        /// <summary>
        /// When true, Start, InitializeChat and LogMessage return at once, so no connection is made
        /// and nothing is logged.
        /// </summary>
        public bool isDisabled = false;
        /// <summary>
        /// The first instance survives scene loads; any later copy destroys its GameObject, so the
        /// first connection stays the only one.
        /// </summary>
        private void Awake()
        {
            if (instance != null)
            {

                Destroy(this.gameObject);
            }
            else
            {
                instance = this;
                DontDestroyOnLoad(this.gameObject);
            }
        }

        public void ShowChatInterface()
        {
            if (chatUIInterfaceMainObject.activeInHierarchy)
            {
                chatUIInterfaceMainObject.SetActive(false);
            }
            else
            {
                chatUIInterfaceMainObject.SetActive(true);
            }
        }

        /// <summary>
        /// Takes the palette from the menu singleton when one exists, otherwise from the inventory
        /// room, then collapses the full text and shows the connecting panel until OnConnected
        /// swaps it.
        /// </summary>
        void Start()
        {
            if (isDisabled)
            {
                return;
            }
            if (UIMenuSingleton.instance != null && instance != null)
            {
                instance.colorPalletesDatabase = UIMenuSingleton.instance.colorSelection.GetComponent<ColorPalletesDatabase>();
            }
            else
            {
                instance.colorPalletesDatabase = PlayerInventoryRoom.instance.colorsPallete;
            }
            ShowFullChat();
            chatUIConnectingObject.SetActive(true);
            chatUIInterfaceObject.SetActive(false);
        }
        /// <summary>
        /// Runs the same palette lookup as Start whenever it is called.
        /// </summary>
        public void UpdateMenuLinks()
        {


            if (UIMenuSingleton.instance != null && instance != null)
            {
                instance.colorPalletesDatabase = UIMenuSingleton.instance.colorSelection.GetComponent<ColorPalletesDatabase>();
            }
            else
            {
                instance.colorPalletesDatabase = PlayerInventoryRoom.instance.colorsPallete;
            }
        }

        public void RemoveChatTab(string tabName)
        {
            chatTabsGroup.RemoveTab(tabName);
        }

        public void ShowPrivateMessageDialogue()
        {
            sendPrivateMessageInterface.SetActive(true);
        }
        /// <summary>
        /// Hides the friends panel and fills in the recipient before opening the private message
        /// dialogue.
        /// </summary>
        public void ShowPrivateMessageDialogue(string in_name = "")
        {
            friendsInterface.gameObject.SetActive(false);
            privateMessageNameInput.text = in_name;
            sendPrivateMessageInterface.SetActive(true);
        }

        /// <summary>
        /// Sends whatever the two dialogue fields hold, with no check on empty text or connection
        /// state.
        /// </summary>
        public void SendPrivateMessageTo()
        {
            chatClient.SendPrivateMessage(privateMessageNameInput.text, privateMessageInput.text);
        }
        public void SendPrivateTest()
        {
            chatClient.SendPrivateMessage("dalvinia", "hello !");
        }
        /// <summary>
        /// Returns if a client already exists, so repeated calls open no second connection;
        /// OnDisconnected sets the client to null first to let a reconnect through.
        /// </summary>
        public void InitializeChat()
        {
            if (isDisabled)
            {
                return;
            }
            if (chatClient != null)
            {
                return;
            }
            connected = true;

            chatClient = new ChatClient(this);
            
            chatClient.ChatRegion = "EU";

            ConnectToChat();
        }
        /// <summary>
        /// The app version joins the manager's version and the active scene's build index, e.g.
        /// "1.0" in scene 2 gives "1.0.2". The user id is the PlayFabTesting player name, or a
        /// fixed fallback when there is no such instance.
        /// </summary>
        void ConnectToChat()
        {
            if (photonConnector == null)
            {
                Debug.Log("photonConnector == null");
            }
            if (chatClient == null)
            {
                Debug.Log("chatClient == null");
            }
            if (PlayFabTesting.instance)
            {
                chatClient.Connect("YOUR_PHOTON_CHAT_APP_ID",
                photonConnector.Version + "." + SceneManagerHelper.ActiveSceneBuildIndex,
                new ExitGames.Client.Photon.Chat.AuthenticationValues(PlayFabTesting.instance.playerName));
            }else
            {
                chatClient.Connect("YOUR_PHOTON_CHAT_APP_ID",
                photonConnector.Version + "." + SceneManagerHelper.ActiveSceneBuildIndex,
                new ExitGames.Client.Photon.Chat.AuthenticationValues("noplayfabname"));
            }
            
            // Without this polling loop no callbacks would arrive.
            StartCoroutine(ChatUpdate());
        }

        public void ShowFullChat()
        {
            if (fullchat)
            {
                chatFullTextObject.SetActive(true);
                chatLastMessageObject.SetActive(false);

                fullchat = false;
            }
            else
            {
                chatFullTextObject.SetActive(false);


                fullchat = true;
            }
        }

        public void SendPrivateMessage(string name, string message)
        {
            chatClient.SendPrivateMessage(name, message);
        }

        /// <summary>
        /// Skips null or empty arrays; names passed on get status changes through OnStatusUpdate.
        /// </summary>
        public void AddFriends(string[] playerName)
        {
            if (playerName != null)
            {
                if (playerName.Length > 0)
                {
                    chatClient.AddFriends(playerName);
                }
            }

        }

        public bool CheckIfPlayerOnline(string playerName)
        {
            bool isOnline = false;


            return isOnline;


        }


        /// <summary>
        /// Switches the view only to a name that already has a log; other names are ignored.
        /// </summary>
        public void ChatTabClicked(string in_name)
        {
            foreach (ChatLog each in chatLogs)
            {
                if (each.chatName.Equals(in_name))
                {
                    currentChatName = in_name;
                    UpdateCurrentChat();
                    break;
                }

            }
        }



        /// <summary>
        /// The loop ends when connected turns false or StopAllCoroutines runs; callbacks run inside
        /// Service on the main thread.
        /// </summary>
        IEnumerator ChatUpdate()
        {
            while (connected == true)
            {
                chatClient.Service();
                yield return new WaitForSeconds(0.6f);
            }
        }
        public void DebugReturn(DebugLevel level, string message)
        {
            Debug.Log("DebugReturn : " + message);
        }

        /// <summary>
        /// Logs a notice into "main", stops the polling coroutine, sets the client to null so
        /// InitializeChat's guard lets it through, then reconnects at once.
        /// </summary>
        public void OnDisconnected()
        {
            Debug.Log("OnDisconnected");
            LogMessage("main", "<color=\"yellow\">Disconnected from chat. </color>");
            connected = false;
            connected = true;
            chatClient = new ChatClient(this, ExitGames.Client.Photon.ConnectionProtocol.Udp);
            chatClient.ChatRegion = "EU";
            StopAllCoroutines();
            chatClient = null;
            InitializeChat();
        }

        /// <summary>
        /// Swaps the connecting panel for the chat panel, joins "main", gives the friends interface
        /// this client before LoadFriends, then marks the user Online and hides the connecting UI.
        /// </summary>
        public void OnConnected()
        {
            connected = true;

            if (chatUIConnectingObject)
            {
                chatUIConnectingObject.SetActive(false);
            }
            if (chatUIInterfaceObject)
            {
                chatUIInterfaceObject.SetActive(true);
            }

            chatClient.Subscribe(new string[] { "main" });

            friendsInterface.chatClient = this;
            friendsInterface.LoadFriends();

            chatClient.SetOnlineStatus(ChatUserStatus.Online);


            PhotonGameManager.instance.connectingUIManager.AddText("Connected to chat ...");
            PhotonGameManager.instance.connectingUIManager.gameObject.SetActive(false);

            if (PlayFabTesting.instance && PlayFabTesting.instance.menuMusicObject)
            {
                PlayFabTesting.instance.menuMusicObject.SetActive(false);
            }
            LogMessage("main", "<color=\"yellow\">Connected to chat. </color>");

        }

        

        public void OnChatStateChange(ChatState state)
        {
            Debug.Log("OnChatStateChanged " + state.ToString());
        }
        /// <summary>
        /// senders and messages are parallel arrays; each pair is escaped and logged as its own
        /// line under the channel's log.
        /// </summary>
        public void OnGetMessages(string channelName, string[] senders, object[] messages)
        {
            string msgs = string.Empty;
            for (int i = 0; i < senders.Length; i++)
            {
                msgs = string.Format("{0}: {1}", EscapeRichText(senders[i]), EscapeRichText(Convert.ToString(messages[i])));
                LogMessage(channelName, msgs);
            }
        }
        /// <summary>
        /// Writes to the display directly and skips the ChatLog, so a later UpdateCurrentChat
        /// replaces this text; callers supply any newline. The canvases update before and after
        /// scrolling so the scroll goes to the bottom of the new layout.
        /// </summary>
        public void ChatMessage(string msgs)
        {
            chatFullText.text = chatFullText.text + msgs;
            chatLastMessage.text = msgs;

            Canvas.ForceUpdateCanvases();

            chatScrollRect.verticalNormalizedPosition = 0f;

            Canvas.ForceUpdateCanvases();

            if (fullchat)
            {
                chatLastMessageObject.SetActive(false);
                chatLastMessageObject.SetActive(true);
            }



        }


        public void OnPrivateMessage(string sender, object message, string channelName)
        {

            // Only string payloads are handled; the cast throws for any other type.
            string tmessage = (string)message;
            // Any "$" marks a command, and commands from the player's own name are ignored. Exact
            // matches come first, then substring checks; a "$" message matching none is dropped
            // without a log line.
            if (tmessage.Contains("$"))
            {
                if (tmessage.Equals("$f_req") && !sender.Equals(PlayFabTesting.instance.playerName))
                {
                    friendsInterface.ShowAcceptFriendDialogue(sender);
                    LogMessage("main", "<color=\"yellow\">Friend request from : " + EscapeRichText(sender) + "</color> ");
                }
                else if (tmessage.Equals("$f_acpt") && !sender.Equals(PlayFabTesting.instance.playerName))
                {
                    friendsInterface.FriendAccept(sender);
                    friendsInterface.ChangeFriendStatus(sender, ChatUserStatus.Online);
                    LogMessage("main", "<color=\"yellow\">Friend request accepted from : " + EscapeRichText(sender) + "</color> ");
                }
                else if (tmessage.Contains("$invite") && !sender.Equals(PlayFabTesting.instance.playerName))
                {
                    // Splits on every colon, so only the text between the first and second colon
                    // is kept: "$invite:abc:1" saves "abc".
                    string[] messageContent = tmessage.Split(char.Parse(":"));
                    if (messageContent.Length < 2)
                    {
                        return;
                    }

                    savedPartyInviteRoom = messageContent[1];

                    Debug.Log("has invite :" + message);

                    uiPartyInviteDialogueObject.SetActive(true);
                    uiPartyInviteDialoguePlayerNameText.text = EscapeRichText(sender);

                    uiMainMenu.AnimateAttention();
                }
                else if (tmessage.Contains("$actReq") && !sender.Equals(PlayFabTesting.instance.playerName))
                {
                    chatClient.SendPrivateMessage(sender, "$actInfo:" + PhotonGameManager.instance.GetActivityInfoAboutPlayer());
                }
                else if (tmessage.Contains("$actInfo") && !sender.Equals(PlayFabTesting.instance.playerName))
                {
                    // At most two parts, so activity text may itself contain colons:
                    // "$actInfo:Lobby: 3" gives "Lobby: 3".
                    string[] messageContent = tmessage.Split(new char[] { char.Parse(":") }, 2);
                    if (messageContent.Length < 2)
                    {
                        return;
                    }
                    friendsInterface.ChangeFriendActivity(sender, messageContent[1]);
                }
            }
            else
            {
                // Plain private messages of length 0 or 1 are not logged.
                if (tmessage.Length > 1)
                {
                    LogMessage(channelName, EscapeRichText(sender) + ": " + EscapeRichText(tmessage));
                }
            }





        }

        /// <summary>
        /// Leaves the current party room first; the join runs only in the callback after leaving.
        /// </summary>
        public void PartyInviteAccepted()
        {
            PhotonGameManager.instance.LeavePartyRoom(DelayedPartyInviteAccept);
        }
        public void DelayedPartyInviteAccept()
        {
            Debug.Log("DelayedPartyInviteAccept");
            PhotonGameManager.instance.JoinPartyRoom(savedPartyInviteRoom);
        }






        /// <summary>
        /// in_sender is used as the log name, a channel name in practice. A first message on "x"
        /// while "main" is on screen adds a log and a tab but leaves the display alone.
        /// </summary>
        public void LogMessage(string in_sender, string in_message)
        {
            if (isDisabled)
            {
                return;
            }

            ChatLog chatToinput = null;
            foreach (ChatLog each in chatLogs)
            {
                if (each.chatName.Equals(in_sender))
                {
                    chatToinput = each;
                    break;
                }
            }

            if (chatToinput == null)
            {
                chatToinput = new ChatLog();
                chatToinput.chatName = in_sender;
                chatLogs.Add(chatToinput);
                chatTabsGroup.AddTab(in_sender);
            }


            // On a new entry log is null, and C# concatenation treats null as empty, so the first
            // line is just the message.
            chatToinput.log = chatToinput.log + in_message + "\n";

            if (currentChatName.Equals(in_sender))
            {
                chatLastMessage.text = in_message;
                UpdateCurrentChat();
            }


        }

        /// <summary>
        /// Replaces the shown text with the whole selected log and scrolls to the bottom; does
        /// nothing if no log matches.
        /// </summary>
        public void UpdateCurrentChat()
        {
            ChatLog chatToinput = null;
            foreach (ChatLog each in chatLogs)
            {
                if (each != null && each.chatName.Equals(currentChatName))
                {
                    chatToinput = each;
                    break;
                }

            }
            if (chatToinput == null)
            {
                return;
            }

            chatFullText.text = chatToinput.log;

            Canvas.ForceUpdateCanvases();

            chatScrollRect.verticalNormalizedPosition = 0f;

            Canvas.ForceUpdateCanvases();

            if (fullchat)
            {
                chatLastMessageObject.SetActive(false);
                chatLastMessageObject.SetActive(true);
            }
        }

        public void OnSubscribed(string[] channels, bool[] results)
        {
            Debug.Log("OnSubscribed");
        }
        public void OnUnsubscribed(string[] channels)
        {
            Debug.Log("OnUnsubscribed");
        }

        /// <summary>
        /// Every status goes to the friends interface, but only Online and Offline add a notice. On
        /// Online an "$actReq" is sent; the friend's OnPrivateMessage replies with "$actInfo:...",
        /// which ChangeFriendActivity applies here.
        /// </summary>
        public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
        {
            friendsInterface.ChangeFriendStatus(user, status);

            if (status == ChatUserStatus.Online)
            {
                LogMessage("main", "<color=\"yellow\"> " + EscapeRichText(user) + " is online. </color>");
            }
            else if (status == ChatUserStatus.Offline)
            {
                LogMessage("main", "<color=\"yellow\"> " + EscapeRichText(user) + " is offline. </color>");
            }

            if (status == ChatUserStatus.Online)
            {
                chatClient.SendPrivateMessage(user, "$actReq");
            }

            Debug.Log("On chat status update " + user + " " + status + " " + friendsInterface.IsApprovedFriend(user));
        }

        /// <summary>
        /// Sends only in ConnectedToFrontEnd state; otherwise the text stays in the field. Removing
        /// "$" and ":" keeps typed text from being read as a command by receivers, e.g. "$f_req"
        /// goes out as "f_req". With "user:bob" on screen the message goes privately to "bob".
        /// </summary>
        public void SendChatMessage()
        {
            if (chatClient.State == ChatState.ConnectedToFrontEnd)
            {
                chatInputField.text = chatInputField.text.Replace("$", string.Empty);
                chatInputField.text = chatInputField.text.Replace(":", string.Empty);
                if (currentChatName.Contains(":"))
                {
                    string[] currentChatNamesplit = currentChatName.Split(char.Parse(":"));
                    chatClient.SendPrivateMessage(currentChatNamesplit[1], chatInputField.text);
                    chatInputField.text = string.Empty;
                }
                else
                {
                    chatClient.PublishMessage(currentChatName, chatInputField.text);
                    chatInputField.text = string.Empty;
                } 
            }
        }

        /// <summary>
        /// Sends the current activity to each friend whose UI entry shows online; entries without a
        /// UI object are skipped.
        /// </summary>
        public void InformFriendsAboutCurrentActivity()
        {

            foreach (FriendCollection each in friendsInterface.friendCollectionList)
            {
                if (each != null && each.ui_friend != null)
                {
                    if (each.ui_friend.isOnline)
                    {
                        chatClient.SendPrivateMessage(each.friendName, "$actInfo:" + PhotonGameManager.instance.GetActivityInfoAboutPlayer());
                    }
                }
            }
        }

        /// <summary>
        /// Puts a zero-width space after each "&lt;" so TextMeshPro shows user text such as
        /// "&lt;b&gt;" as plain text and does not read it as a tag; null or empty input is returned
        /// as is.
        /// </summary>
        private static string EscapeRichText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return text.Replace("<", "<\u200B");
        }

        private void OnDisable()
        {

        }
        /// <summary>
        /// Copies destroyed in Awake never made a client, so only the live instance disconnects.
        /// </summary>
        private void OnDestroy()
        {
            if (chatClient != null)
            {
                chatClient.Disconnect();
            }
        }

    }

}
