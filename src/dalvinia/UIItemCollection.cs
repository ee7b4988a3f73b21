/*
 * Builds and filters the grid of UIInventoryItem cells for an ItemCollection and tracks which
 * cells are selected. Every filter setter, the text filter callback and DeselectedItems go through
 * LoadItems, which destroys all existing cells and creates a new one for each item that passes the
 * type filter, the search text and the equipped-item check. Cells report selection through
 * SelectedItem and DeselectedItem, which update selectedItems and raise selectionChanged. Because
 * a rebuild destroys the cells, any entries left in selectedItems afterwards refer to destroyed
 * objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

namespace dalvinia
{
    // inventory collection visual representation
    public class UIItemCollection : MonoBehaviour
    {
        /// <summary>
        /// When useTypeFilter is set, only items of typeFilter pass; weapon_any also lets through
        /// the three concrete weapon types.
        /// </summary>
        [Header("Whitelist filter")]
        public bool useTypeFilter;
        public EInventoryItemType typeFilter;

        [Header("Search Filter")]
        public InputField inputTextFilter;
        public string textFilter = string.Empty;

        [Header("Requirements")]
        public UIInventoryItem itemUIPrefab;
        public ItemCollection itemsCollection;
        public Dropdown sortingDropdown;
        public Transform viewportContent;
        /// <summary>
        /// Indexed like itemsCollection.items; slots for filtered-out items stay null.
        /// </summary>
        public UIInventoryItem[] itemsUI;


        public UICardSelection selectionCard;
        public bool multipleSelectionAllowed;
        public List<UIInventoryItem> selectedItems;
        public GameObject lootBoxContents;
        public bool hideEquipped;

        [Header("Events")]
        public UnityEngine.Events.UnityEvent selectionChanged;

        // Start is called before the first frame update
        void Start()
        {
            // The selection list is created here rather than on enable; LoadItems does not touch
            // it, so OnEnable can run first.
            selectedItems = new List<UIInventoryItem>();
            // Resets the scrolled content to its origin.
            viewportContent.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
        }

        void OnEnable()
        {
            CheckPointers();
            LoadItems();
        }

        public void CheckPointers()
        {
            // Adopts the singleton's loot box panel only when none has been assigned in the
            // inspector.
            if(UIMenuSingleton.instance && UIMenuSingleton.instance.LootBoxContents && !lootBoxContents)
            {
                lootBoxContents = UIMenuSingleton.instance.LootBoxContents;
            }
        }

        public void LoadItems()
        {
            if (viewportContent.transform.childCount > 0)
            {
                // Each child is detached before Destroy, which is deferred to the end of the
                // frame; without SetParent(null), childCount would not drop and the loop would
                // never end.
                while (viewportContent.transform.childCount > 0)
                {
                    Transform child = viewportContent.transform.GetChild(0);
                    child.SetParent(null);
                    Destroy(child.gameObject);
                }
            }

            if (itemsCollection != null && itemUIPrefab != null && viewportContent != null)
            {
                // A fresh array on each load drops references to the cells just destroyed.
                itemsUI = new UIInventoryItem[itemsCollection.items.Count];

                CreateCells();
            }
            else
            {
                Debug.LogError("UIItemCollection has null properties : " + this.name);
            }

        }

        void CreateCells()
        {
            if (itemsCollection != null && itemUIPrefab != null && viewportContent != null)
            {
                int batchSize = itemsCollection.items.Count;

                for (int i = 0; i < batchSize; i++)
                {
                    if (
                        !useTypeFilter ||
                       (typeFilter == EInventoryItemType.weapon_any && (
                            itemsCollection.items[i].itemType == EInventoryItemType.weapon_melee
                            || itemsCollection.items[i].itemType == EInventoryItemType.weapon_primary
                            || itemsCollection.items[i].itemType == EInventoryItemType.weapon_secondary)
                        )
                        || itemsCollection.items[i].itemType == typeFilter)
                    {
                        // Search is a case-insensitive substring match on name or description; an
                        // empty field, or no field assigned, lets every item pass, e.g. "RIF"
                        // matches a name "Old rifle".
                        if(!inputTextFilter || 
                            inputTextFilter.text.Length == 0 ||
                            itemsCollection.items[i].itemName.ToLower().Contains(inputTextFilter.text.ToLower()) ||
                            itemsCollection.items[i].itemDescription.ToLower().Contains(inputTextFilter.text.ToLower()))
                        {
                            // Any empty equipped-weapon slot triggers FixParameters before the
                            // equipped check reads the three slots' instance IDs.
                            if (PlayerInventoryRoom.instance.weaponParametersPrimary == null ||
                               PlayerInventoryRoom.instance.weaponParametersSecondary == null ||
                               PlayerInventoryRoom.instance.weaponParametersMelee == null)
                            {
                                Debug.LogError("Why we have empty weapon slot? Lets fix this");
                                PlayerInventoryRoom.instance.FixParameters();
                            }

                            // With hideEquipped set, an item is skipped when its instance ID
                            // matches the primary, secondary or melee slot; if any slot is still
                            // null after the fix, every item is skipped.
                            if (!hideEquipped ||
                                ((PlayerInventoryRoom.instance.weaponParametersPrimary != null &&
                                PlayerInventoryRoom.instance.weaponParametersSecondary != null &&
                                PlayerInventoryRoom.instance.weaponParametersMelee != null) &&
                                (!itemsCollection.items[i].itemInstanceID.Equals(PlayerInventoryRoom.instance.weaponParametersPrimary.ItemInstanceId) &&
                                !itemsCollection.items[i].itemInstanceID.Equals(PlayerInventoryRoom.instance.weaponParametersSecondary.ItemInstanceId) &&
                                !itemsCollection.items[i].itemInstanceID.Equals(PlayerInventoryRoom.instance.weaponParametersMelee.ItemInstanceId))))
                            {

                                itemsUI[i] = Instantiate(itemUIPrefab, viewportContent);
                                itemsUI[i].nameText.text = itemsCollection.items[i].itemName;
                                itemsUI[i].data = itemsCollection.items[i];
                                itemsUI[i].UpdateData();
                                // The owner is set after UpdateData, and the cell needs it before
                                // it can report selection.
                                itemsUI[i].uiItemCollection = this;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole grid on every text change.
        /// </summary>
        public void TextFilterValueChanged()
        {
            LoadItems();
        }

        // inventory filter interface

        public void NoFilter()
        {
            this.useTypeFilter = false;
            LoadItems();
        }

        public void SetFilterCards()
        {
            typeFilter = EInventoryItemType.card;
            this.useTypeFilter = true;
            LoadItems();
        }

        public void SetFilterWeaponsPrimary()
        {
            typeFilter = EInventoryItemType.weapon_primary;
            this.useTypeFilter = true;
            LoadItems();
        }

        public void SetFilterLootBox()
        {
            typeFilter = EInventoryItemType.lootbox;
            this.useTypeFilter = true;
            LoadItems();
        }

        public void SetFilterWeaponsSecondary()
        {
            typeFilter = EInventoryItemType.weapon_secondary;
            this.useTypeFilter = true;
            LoadItems();
        }

        public void SetFilterWeaponsMelee()
        {
            typeFilter = EInventoryItemType.weapon_melee;
            this.useTypeFilter = true;
            LoadItems();
        }

        public void SetFilterArmorHead()
        {
            typeFilter = EInventoryItemType.armor_head;
            this.useTypeFilter = true;
            LoadItems();
        }

        public void SetFilterArmorBody()
        {
            typeFilter = EInventoryItemType.armor_body;
            this.useTypeFilter = true;
            LoadItems();
        }

        public void SetFilterArmorLegs()
        {
            typeFilter = EInventoryItemType.armor_legs;
            this.useTypeFilter = true;
            LoadItems();
        }

        public void SetFilterWeapons()
        {
            typeFilter = EInventoryItemType.weapon_any;
            this.useTypeFilter = true;
            LoadItems();
        }

        public void SetFilterResources()
        {
            typeFilter = EInventoryItemType.resource;
            this.useTypeFilter = true;
            LoadItems();
        }

        public void SetFilterCraft()
        {
            typeFilter = EInventoryItemType.craft;
            this.useTypeFilter = true;
            LoadItems();
        }

        public void SelectedItem(UIInventoryItem item)
        {
            // In single-selection mode the previous cell is unhighlighted without reporting and
            // replaced in slot 0, so this method keeps the list at one entry.
            if (!multipleSelectionAllowed)
            {
                if (selectedItems.Count == 0)
                {
                    selectedItems.Add(item);
                }
                else
                {
                    selectedItems[0].Deselect();
                    selectedItems[0] = item;
                }
            }
            else
            {
                // In multiple-selection mode each report appends the cell.
                selectedItems.Add(item);
            }

            selectionChanged.Invoke();
        }

        public void DeselectedItem(UIInventoryItem item)
        {
            // Remove drops the first matching entry and does nothing when the cell is not in the
            // list; selectionChanged fires either way.
            selectedItems.Remove(item);
            selectionChanged.Invoke();
        }

        public void DeselectedItems()
        {
            // An empty selection returns early, avoiding a rebuild and the event.
            if (selectedItems.Count == 0) return;
            
            // Clearing the list does not unhighlight the cells, so the grid is rebuilt to get
            // fresh, unselected cells.
            selectedItems.Clear();
            LoadItems();
            selectionChanged.Invoke();
        }

        public void ShowLootBoxContents()
        {
            // Does nothing when no panel was assigned or adopted in CheckPointers.
            if (lootBoxContents)
            {
                lootBoxContents.SetActive(true);
            }
        }

    }
}
