/*
 * A chat tab button that colours its image by selection and, when closed, asks the chat client to
 * remove the tab named tabName.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
namespace dalvinia
{
    public class UI_TabButton : MonoBehaviour
    {
        public string tabName = "default";

        public Color selectedColor;
        public Color deselectedColor;

        public Button tabButton;

        public bool isSelected;
        public TextMeshProUGUI nameText;
        public GameObject closeButtonObject;
        public void HideCloseButton()
        {
            closeButtonObject.SetActive(false);
        }

        // Start is called before the first frame update
        void Start()
        {
            // Applies the Inspector value of isSelected so the colour is right from the first
            // frame.
            if (isSelected)
            {
                SelectTab();
            }
            else
            {
                DeselectTab();
            }
        }
        public void CloseTab()
        {
            if (PhotonChatClient.instance)
            {
                // tabName must match the name the chat client uses for this tab; without a client
                // nothing happens.
                PhotonChatClient.instance.RemoveChatTab(tabName);
            }
        }
        public void SelectTab()
        {
            isSelected = true;
            tabButton.image.color = selectedColor;
        }
        public void DeselectTab()
        {
            isSelected = false;
            tabButton.image.color = deselectedColor;
        }
    }
}
