/*
 * Keeps a list of tab buttons with one selected. AddTab instantiates a tab from the prefab,
 * selects the first tab added and deselects later ones, and wires each tab's click to
 * DeselectOthers. DeselectOthers raises eventTabClicked with the clicked tab's name, selects that
 * tab and deselects the rest. RemoveTab never removes the first tab in the list and reselects it
 * afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace dalvinia
{
    [System.Serializable]
    public class MyStringEvent : UnityEvent<string>
    {
        
    }
    
    public class UI_TabGroup : MonoBehaviour
    {
        public List<UI_TabButton> tabButtons;
        public Transform tabsTransform;

        public GameObject tabPrefab;

        public MyStringEvent eventTabClicked;
    
        /// <summary>
        /// Returns the name of the first selected tab, or an empty string when none is selected.
        /// </summary>
        public string GetSelectedTabName()
        {
            foreach (UI_TabButton tabButton in tabButtons)
            {
                if (tabButton.isSelected)
                {
                    return tabButton.tabName;
                }
            }

            return string.Empty;
        }
        public void DeselectOthers(UI_TabButton in_button)
        {
            foreach (UI_TabButton tabButton in tabButtons)
            {
                if (tabButton == in_button)
                {
                    // The event fires before the clicked tab's SelectTab runs.
                    eventTabClicked.Invoke(tabButton.tabName);
                    tabButton.SelectTab();
                }
                else
                {
                    tabButton.DeselectTab();
                }
            }
        }
        
        public UI_TabButton AddTab(string in_name)
        {
            GameObject newTb = Instantiate(tabPrefab, tabsTransform);
            UI_TabButton tab_btn_new = newTb.GetComponent<UI_TabButton>();
            Button tab_newButton = newTb.GetComponent<Button>();
            
            if (tab_btn_new)
            {
                tabButtons.Add(tab_btn_new);
            }
            else
            {
                Destroy(newTb);
            }

            if (tabButtons.Count == 1)
            {
                tab_btn_new.isSelected = true;
                tab_btn_new.SelectTab();
                // The first tab's close button is hidden, and RemoveTab also keeps tabButtons[0].
                tab_btn_new.HideCloseButton();
            }
            else
            {
                tab_btn_new.isSelected = false;
                tab_btn_new.DeselectTab();
            }

            tab_newButton.onClick.AddListener(delegate()
            {
                DeselectOthers(tab_btn_new);        
            });
            
            tab_btn_new.tabName = in_name;

            // Only the part after the first colon is shown. For example, "room:Lobby" shows
            // "Lobby" and "a:b:c" shows "b", while tabName keeps the full string.
            if (in_name.Contains(":"))
            {
                string[] splitName = in_name.Split(':');

                tab_btn_new.nameText.text = splitName[1];
            }
            else
            {
                tab_btn_new.nameText.text = in_name;
            }

            return tab_btn_new;
        }

        public void RemoveTab(string in_name)
        {
            foreach (UI_TabButton tabButton in tabButtons)
            {
                if (tabButton.tabName.Equals(in_name))
                {
                    if (tabButton != tabButtons[0])
                    {
                        GameObject tabToDestroy = tabButton.gameObject;
                        tabButtons.Remove(tabButton);
                        Destroy(tabToDestroy);
                        // Leaving the loop right after Remove stops the foreach from continuing
                        // over a list that has just changed, which would throw.
                        break;
                    }
                }
            }

            DeselectOthers(tabButtons[0]);
        }
    }
}
