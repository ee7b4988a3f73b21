// Stand-in for Photon Chat (ExitGames.Client.Photon.Chat): ChatClient, IChatClientListener, ChatState,
// ChatUserStatus and the chat's AuthenticationValues. The chat server is in this process: channels,
// connected users, friends and statuses are shared by every ChatClient, so two clients can talk.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ExitGames.Client.Photon.Chat
{
    public enum ChatState
    {
        Uninitialized, ConnectingToNameServer, ConnectedToNameServer, Authenticating, Authenticated,
        ConnectingToFrontEnd, ConnectedToFrontEnd, Disconnecting, Disconnected
    }

    public static class ChatUserStatus
    {
        public const int Offline = 0, Invisible = 1, Online = 2, Away = 3, DND = 4, LFG = 5, Playing = 6;
    }

    public class AuthenticationValues
    {
        public string UserId { get; set; }
        public AuthenticationValues() { }
        public AuthenticationValues(string userId) { UserId = userId; }
    }

    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnDisconnected();
        void OnConnected();
        void OnChatStateChange(ChatState state);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
        void OnUnsubscribed(string[] channels);
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
    }

    /// <summary>
    /// The calls reach the in-process server at once; what the server answers waits in this client's
    /// inbox and reaches the listener at the next Service(), as the network would deliver it.
    /// A private message's channel is named "own user:other user" on each side.
    /// </summary>
    public class ChatClient
    {
        class Channel
        {
            public readonly List<ChatClient> subscribers = new List<ChatClient>();
            public readonly List<string> senders = new List<string>();
            public readonly List<object> messages = new List<object>();
        }

        /// <summary>A channel message waiting in an inbox (consecutive ones of a channel arrive together), or any other answer.</summary>
        class Delivery
        {
            public string channel, sender;
            public object message;
            public Action other;
        }

        static readonly Dictionary<string, Channel> channels = new Dictionary<string, Channel>();
        static readonly List<ChatClient> online = new List<ChatClient>();

        static ChatClient()
        {
            Host.HostReset += () => { channels.Clear(); online.Clear(); };
        }

        readonly IChatClientListener listener;
        readonly List<Delivery> inbox = new List<Delivery>();
        readonly HashSet<string> friends = new HashSet<string>();
        int status = ChatUserStatus.Offline;
        object statusMessage;

        public ChatClient(IChatClientListener listener, ConnectionProtocol protocol = ConnectionProtocol.Udp)
        {
            this.listener = listener;
        }

        public string ChatRegion { get; set; } = "EU";
        public ChatState State { get; private set; }
        public string UserId { get; private set; }

        bool Connected { get { return State == ChatState.ConnectedToFrontEnd; } }

        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            if (State != ChatState.Uninitialized && State != ChatState.Disconnecting && State != ChatState.Disconnected) return false;
            UserId = authValues != null && !string.IsNullOrEmpty(authValues.UserId) ? authValues.UserId : Guid.NewGuid().ToString();
            State = ChatState.ConnectingToNameServer;
            Answer(() =>
            {
                foreach (ChatState step in new[] { ChatState.ConnectedToNameServer, ChatState.Authenticating, ChatState.Authenticated, ChatState.ConnectingToFrontEnd, ChatState.ConnectedToFrontEnd })
                {
                    State = step;
                    listener.OnChatStateChange(step);
                }
                if (!online.Contains(this)) online.Add(this);
                listener.OnConnected();
            });
            return true;
        }

        /// <summary>Leaves every channel and goes offline for the friends at once; OnDisconnected comes at the next Service().</summary>
        public void Disconnect()
        {
            if (State == ChatState.Uninitialized || State == ChatState.Disconnected || State == ChatState.Disconnecting) return;
            if (status != ChatUserStatus.Offline) SetOnlineStatus(ChatUserStatus.Offline);
            foreach (Channel c in channels.Values) c.subscribers.Remove(this);
            online.Remove(this);
            State = ChatState.Disconnecting;
            Answer(() =>
            {
                State = ChatState.Disconnected;
                listener.OnChatStateChange(ChatState.Disconnected);
                listener.OnDisconnected();
            });
        }

        /// <summary>The network drops: every connected client is disconnected, as a timeout would end it.</summary>
        internal static void Drop()
        {
            foreach (ChatClient client in online.ToArray()) client.Disconnect();
        }

        /// <summary>Hands the answers waiting since the last call to the listener.</summary>
        public void Service()
        {
            Delivery[] due = inbox.ToArray();
            inbox.Clear();
            for (int i = 0; i < due.Length; i++)
            {
                try
                {
                    if (due[i].other != null)
                    {
                        due[i].other();
                        continue;
                    }
                    int end = i;
                    while (end + 1 < due.Length && due[end + 1].other == null && due[end + 1].channel == due[i].channel) end++;
                    var batch = due.Skip(i).Take(end - i + 1).ToArray();
                    i = end;
                    listener.OnGetMessages(batch[0].channel, batch.Select(d => d.sender).ToArray(), batch.Select(d => d.message).ToArray());
                }
                catch (Exception e) { Host.LogException(e); }
            }
        }

        void Answer(Action other) { inbox.Add(new Delivery { other = other }); }

        public bool Subscribe(string[] channels) { return Subscribe(channels, 0); }

        /// <summary>Joins the channels; OnSubscribed, then the last messagesFromHistory messages of each (-1: all), come at the next Service().</summary>
        public bool Subscribe(string[] channels, int messagesFromHistory)
        {
            if (!Connected || channels == null || channels.Length == 0) return false;
            var history = new List<Delivery>();
            foreach (string name in channels)
            {
                Channel c;
                if (!ChatClient.channels.TryGetValue(name, out c)) ChatClient.channels[name] = c = new Channel();
                if (!c.subscribers.Contains(this)) c.subscribers.Add(this);
                int count = messagesFromHistory < 0 ? c.messages.Count : Math.Min(messagesFromHistory, c.messages.Count);
                for (int i = c.messages.Count - count; i < c.messages.Count; i++)
                    history.Add(new Delivery { channel = name, sender = c.senders[i], message = c.messages[i] });
            }
            string[] names = channels.ToArray();
            Answer(() => listener.OnSubscribed(names, names.Select(n => true).ToArray()));
            inbox.AddRange(history);
            return true;
        }

        /// <summary>Sends to a channel this client has subscribed: every subscriber, this one too, gets it.</summary>
        public bool PublishMessage(string channelName, object message)
        {
            Channel c;
            if (!Connected || !channels.TryGetValue(channelName, out c) || !c.subscribers.Contains(this)) return false;
            c.senders.Add(UserId);
            c.messages.Add(message);
            foreach (ChatClient subscriber in c.subscribers)
                subscriber.inbox.Add(new Delivery { channel = channelName, sender = UserId, message = message });
            return true;
        }

        /// <summary>The message comes back to the sender, and reaches the connected clients of that user.</summary>
        public bool SendPrivateMessage(string target, object message)
        {
            if (!Connected || string.IsNullOrEmpty(target)) return false;
            string sender = UserId;
            Answer(() => listener.OnPrivateMessage(sender, message, sender + ":" + target));
            foreach (ChatClient other in online.Where(o => o != this && o.UserId == target))
            {
                ChatClient receiver = other;
                receiver.Answer(() => receiver.listener.OnPrivateMessage(sender, message, receiver.UserId + ":" + sender));
            }
            return true;
        }

        /// <summary>Watches these users: the ones online now are reported at the next Service(), later changes as they happen.</summary>
        public bool AddFriends(string[] friends)
        {
            if (!Connected || friends == null) return false;
            foreach (string friend in friends)
            {
                if (!this.friends.Add(friend)) continue;
                ChatClient known = online.FirstOrDefault(o => o.UserId == friend && o.status != ChatUserStatus.Offline);
                if (known != null) ReportStatus(known);
            }
            return true;
        }

        public bool SetOnlineStatus(int status) { return SetStatus(status, null, false); }
        public bool SetOnlineStatus(int status, object message, bool skipMessage = false) { return SetStatus(status, message, !skipMessage); }

        bool SetStatus(int status, object message, bool withMessage)
        {
            if (!Connected) return false;
            this.status = status;
            if (withMessage) statusMessage = message;
            foreach (ChatClient watcher in online.Where(o => o.friends.Contains(UserId)).ToArray())
                watcher.ReportStatus(this);
            return true;
        }

        /// <summary>Tells this client a friend's status; an invisible friend shows as offline.</summary>
        void ReportStatus(ChatClient friend)
        {
            string user = friend.UserId;
            int shown = friend.status == ChatUserStatus.Invisible ? ChatUserStatus.Offline : friend.status;
            object message = friend.statusMessage;
            Answer(() => listener.OnStatusUpdate(user, shown, message != null, message));
        }
    }
}
