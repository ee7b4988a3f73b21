/*
 * Drives the friends list UI. LoadFriends asks the PlayFabTesting singleton for the player's
 * friends. RecievedPlayfabFriendsList then builds one entry per friend under friendsListTransform
 * and records it in friendCollectionList, and AddFriends registers those names with the Photon
 * chat client. Status and activity updates are matched to entries by name through that list.
 * Friend requests and acceptances travel as private chat messages, and ShowAcceptFriendDialogue
 * stores the name that AcceptFriend later uses.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab.ClientModels;
using TMPro;
namespace dalvinia
{
    public class FriendsInterface : MonoBehaviour
    {
        public TMP_InputField friendInput;
        public JSON_FriendCollection friendCollection;
        public PhotonChatClient chatClient;
        public GameObject ui_FriendAcceptDialogue;
        public GameObject friendEntryPrefab;
        public Transform friendsListTransform;
        public Transform pendingListTransform;
        public Transform blackListTransform;
        string currentFriendToAccept;
        public List<FriendCollection> friendCollectionList;

        // Start is called before the first frame update
        void Start()
        {

        }
        public void AddFriend()
        {
            // The request goes to whatever name is typed; AddFriends then re-sends only the names
            // already in friendCollectionList.
            chatClient.SendPrivateMessage(friendInput.text, "$f_req");
            AddFriends();
        }
        public void AddFriend(string name, bool approved = false)
        {
        }
        public void ChangeFriendStatus(string friendName, int status)
        {

            foreach (var item in friendCollectionList)
            {

                if (item.friendName.Equals(friendName))
                {
                    // 2 shows online, 1 or 0 shows offline, and any other value leaves the entry
                    // as it is; only the first entry with that name is updated.
                    if (status == 2)
                    {
                        item.ui_friend.StatusToOnline();
                    }
                    else if (status == 1 || status == 0)
                    {
                        item.ui_friend.StatusToOffline();
                    }

                    break;
                }
            }
        }
        public void ChangeFriendActivity(string friendName, string info)
        {

            foreach (var item in friendCollectionList)
            {

                if (item.friendName.Equals(friendName))
                {
                    item.ui_friend.SetActivityInfo(info);
                    break;
                }
            }
        }
        public bool IsApprovedFriend(string fname)
        {
            return false;
        }

        public void FriendAccept(string fname)
        {
            // LoadFriends is handed to the PlayFab add call as its callback, and it rebuilds the
            // list from PlayFab.
            PlayFabTesting.instance.AddFriend(PlayFabTesting.FriendIdType.DisplayName, fname, LoadFriends);
        }

        public void ShowAcceptFriendDialogue(string friend)
        {
            // Held until AcceptFriend runs, so the dialogue must be shown before accepting.
            currentFriendToAccept = friend;
            ui_FriendAcceptDialogue.SetActive(true);
        }
        public void AcceptFriend()
        {
            PlayFabTesting.instance.AddFriend(PlayFabTesting.FriendIdType.DisplayName, currentFriendToAccept, LoadFriends);
            chatClient.SendPrivateMessage(currentFriendToAccept, "$f_acpt");
            // RecievedPlayfabFriendsList calls AddFriends again once the rebuilt list is in place.
            AddFriends();
        }
        public void AddFriends()
        {
            // Names go in list order; an empty list sends an empty array.
            string[] fr = new string[friendCollectionList.Count];
            for (int i = 0; i < friendCollectionList.Count; i++)
            {
                fr[i] = friendCollectionList[i].friendName;
            }
            chatClient.AddFriends(fr);
        }
        public void LoadFriends()
        {
            // Without the PlayFabTesting singleton nothing is requested and the list stays as it
            // is.
            if (PlayFabTesting.instance)
            {
                PlayFabTesting.instance.GetFriends(RecievedPlayfabFriendsList);
            }
        }
        public void SaveFriends()
        {

        }
        public void RecievedPlayfabFriendsList(List<FriendInfo> _friends)
        {
            foreach (var item in friendsListTransform)
            {
                // Destroy takes effect at the end of the frame, so removing children while
                // iterating the Transform does not skip any.
                Destroy(((Transform)item).gameObject);
            }
            if (friendCollectionList != null)
            {
                friendCollectionList.Clear();
            }
            foreach (var friendInfo in _friends)
            {
                // The label and the stored friendName both use TitleDisplayName, the name that
                // status and activity lookups match against.
                var _go = Instantiate(friendEntryPrefab, friendsListTransform);
                var ui_f = _go.GetComponent<UI_Friend>();
                if (ui_f)
                {
                    ui_f.nameLabelText.text = friendInfo.TitleDisplayName;
                }
                FriendCollection fc = new FriendCollection();
                fc.friendName = friendInfo.TitleDisplayName;
                fc.ui_friendObject = _go;
                fc.ui_friend = ui_f;
                friendCollectionList.Add(fc);
            }
            AddFriends();
        }
    }

    [System.Serializable]
    public class FriendCollection
    {
        public string friendName;
        public GameObject ui_friendObject;
        public UI_Friend ui_friend;
    }

    /// <summary>
    /// Serializable shape for saved friends: an approved-flagged list and a blacklist, each entry
    /// keyed by friendName.
    /// </summary>
    [System.Serializable]
    public class JSON_FriendCollection
    {
        public JSON_FriendItem[] friends;
        public JSON_FriendItem[] blacklist;
    }
    [System.Serializable]
    public class JSON_FriendItem
    {
        public string friendName;
        public bool approved;
    }
}
