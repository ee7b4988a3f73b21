/*
 * Keeps one static reference to the menu controller and lets UI buttons switch menu panels on and
 * off. Awake replaces any earlier instance with this one and then calls the chat client's
 * UpdateMenuLinks, so the static field is already set while that call runs. Each Show method
 * toggles its own panel on its own, so several panels can be open at once. ShowLevelResults only
 * opens its panel, and HideShowCamera sets the camera object to the state it is given.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UIMenuSingleton : MonoBehaviour
{
	/// <summary>
	/// Public and static so code outside the menu can reach it without searching the scene; it
	/// points at the most recently awakened menu.
	/// </summary>
	public static UIMenuSingleton instance;
	[Header("Main Container")]
    public GameObject uiMap;
    public GameObject uiFriends;
    public GameObject uiModification;
    public GameObject uiInventory;
    public GameObject uiCards;
    public GameObject uiSync;
    public GameObject uiLevelResults;
    public GameObject uiCharacterCustomisation;
    public GameObject uiMenu;
    public Text uiOfflinePlayerName;
    public GameObject LootBoxContents;
	public GameObject cameraMainObject;
    public GameObject colorSelection;

    private void Awake()
    {
        if (instance)
        {
            // Destroy is given the component, so only the older UIMenuSingleton script is removed
            // and its GameObject stays in the scene.
            Destroy(instance);
        }

		instance = this;

        dalvinia.PhotonChatClient.instance.UpdateMenuLinks();
    }
    
	public void Show_FakeMenuButtonu()
    {
        if (uiMenu)
        {
            // activeInHierarchy is false when a parent is inactive, so in that case the toggle
            // sets the panel itself active, yet it stays hidden until the parent is shown; every
            // toggle below behaves the same way.
            if (uiMenu.activeInHierarchy)
            {
                uiMenu.SetActive(false);
            }
            else
            {
                uiMenu.SetActive(true);
            }
        }
    }

    public void Show_Map()
    {
        // An unassigned or destroyed reference tests false, which makes the button do nothing
        // instead of throwing.
        if (uiMap)
        {
            if (uiMap.activeInHierarchy)
            {
                uiMap.SetActive(false);
            }
            else
            {
                uiMap.SetActive(true);
            }
        }
    }

    public void Show_Friends()
    {
        if (uiFriends)
        {
            if (uiFriends.activeInHierarchy)
            {
                uiFriends.SetActive(false);
            }
            else
            {
                uiFriends.SetActive(true);
            }
        }
    }

    public void Show_CharacterCustomisation()
    {
        if (uiCharacterCustomisation)
        {
            if (uiCharacterCustomisation.activeInHierarchy)
            {
                uiCharacterCustomisation.SetActive(false);
            }
            else
            {
                uiCharacterCustomisation.SetActive(true);
            }
        }
    }

    public void Show_Modification()
    {
        if (uiModification)
        {
            if (uiModification.activeInHierarchy)
            {
                uiModification.SetActive(false);
            }
            else
            {
                uiModification.SetActive(true);
            }
        }
    }

    public void Show_Inventory()
    {
        if(uiInventory)
        {
            if(uiInventory.activeInHierarchy)
            {
                uiInventory.SetActive(false);
            }
            else
            {
                uiInventory.SetActive(true);
            }
        }
    }

    public void Show_Cards()
    {
        if (uiCards)
        {
            if (uiCards.activeInHierarchy)
            {
                uiCards.SetActive(false);
            }
            else
            {
                uiCards.SetActive(true);
            }
        }
    }

    public void ShowLevelResults()
    {
        uiLevelResults.SetActive(true);
    }

	public void HideShowCamera(bool showCamera)
	{
		if(cameraMainObject)
		{
			// True shows the camera object and false hides it; nothing happens if no camera object
			// is assigned.
			cameraMainObject.SetActive (showCamera);
		}
	}
}
