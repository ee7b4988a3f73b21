/*
 * One friend row in the friends list. It opens a button panel whose buttons follow the allow
 * flags. It sends a party invite or opens a private chat through the PhotonChatClient singleton,
 * with the name label as the recipient. It also switches between the online and offline
 * indicators.
 */
using TMPro;
using UnityEngine;

namespace dalvinia
{
    public class UI_Friend : MonoBehaviour
    {
        public TextMeshProUGUI nameLabelText;
        public TextMeshProUGUI activityLabelText;
        public GameObject statusOnline;
        public GameObject statusOffline;
        public GameObject addToPartyButton;
        public GameObject messageButton;
        public GameObject removeButton;
        public GameObject butonsPanel;
        public bool isOnline;
        public bool isAddToPartyAllowed = true;
        public bool isMessageAllowed = true;
        public bool isRemoveAllowed = true;

        public void ShowButtonsPanel()
        {
            // Each button is set from its allow flag on every call, regardless of isOnline, before
            // the panel itself is toggled.
            if (isAddToPartyAllowed)
            {
                addToPartyButton.SetActive(true);
            }
            else
            {
                addToPartyButton.SetActive(false);
            }
            if (isMessageAllowed)
            {
                messageButton.SetActive(true);
            }
            else
            {
                messageButton.SetActive(false);
            }
            if (isRemoveAllowed)
            {
                removeButton.SetActive(true);
            }
            else
            {
                removeButton.SetActive(false);
            }
            // An open panel closes and a closed one opens.
            if (butonsPanel.activeInHierarchy)
            {
                butonsPanel.SetActive(false);
            }
            else
            {
                butonsPanel.SetActive(true);
            }
        }

        public void AddToParty()
        {
            if (PhotonChatClient.instance)
            {
                // The invite is "$invite:" followed by PhotonGameManager's room name, sent to the
                // name in the label.
                PhotonChatClient.instance.SendPrivateMessage(nameLabelText.text, "$invite:" + PhotonGameManager.instance.myRoomName);
            }
        }
        public void OpenPrivateMessage()
        {
            if (PhotonChatClient.instance)
            {
                PhotonChatClient.instance.ShowPrivateMessageDialogue(nameLabelText.text);
            }
        }

        public void StatusToOffline()
        {
            // Offline hides the party and message buttons; the remove button is left as it is.
            statusOnline.SetActive(false);
            statusOffline.SetActive(true);
            addToPartyButton.SetActive(false);
            messageButton.SetActive(false);
            isOnline = false;
        }
        public void StatusToOnline()
        {
            // Online shows the party and message buttons regardless of the allow flags.
            statusOnline.SetActive(true);
            statusOffline.SetActive(false);
            addToPartyButton.SetActive(true);
            messageButton.SetActive(true);
            isOnline = true;
        }
        public void SetActivityInfo(string info)
        {
            activityLabelText.text = info;
        }
    }
}
