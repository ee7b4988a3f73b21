/*
 * Drives the inventory screen's info panel: it shows the player's two virtual currency balances,
 * builds a text description of whatever is selected in the main item grid, and opens the weapon
 * upgrade panel. Item data comes from two places, matched by item ID: the UIInventoryItem cells
 * held in itemCollectionUI.selectedItems, and the PlayFab inventory and catalog lists held by
 * PlayFabTesting.instance. ItemsChanged and OpenUpgradeInterface both first call
 * CleanSelectedList, so cells destroyed by a grid rebuild are dropped before selectedItems[0] is
 * read. The two serializable classes pair a card type or quality with sprites for inspector setup.
 */
using UnityEngine;

using UnityEngine.UI;
using TMPro;
using PlayFab.ClientModels;

namespace dalvinia
{
    /// <summary>
    /// Inspector-editable pairing of a card type with its sprite.
    /// </summary>
    [System.Serializable]
    public class CardTypeImage
    {
        public ECardType type;
        public Sprite sprite;
    }

    /// <summary>
    /// Inspector-editable set of three sprites for one card quality value.
    /// </summary>
    [System.Serializable]
    public class CardQualityImage
    {
        public int quality;
        public Sprite spriteBackground;
        public Sprite spriteSmall;
        public Sprite spriteBig;
    }

    public class UIInventoryInterface : MonoBehaviour
    {
        public UIItemCollection itemCollectionUI;
        public UIItemCollection itemCollectionLootboxUI;
        public ItemCollection itemsCollection;
        public TextMeshProUGUI descriptionText;

        public UIUpgradeWeaponInterface uiUpgradeWeaponInterface;

        public TextMeshProUGUI textCreditsCount;
        public TextMeshProUGUI textCuberiumCount;

        /// <summary>
        /// Balances are re-read every time the panel is enabled, so they reflect playerInventory as
        /// it stands at that moment.
        /// </summary>
        void OnEnable()
        {
            UpdateCurrency();
        }

        public void UpdateCurrency()
        {
            if (PlayFabTesting.instance)
            {
                int resultVal = 0;
                // TryGetValue writes 0 to resultVal when the key is absent, so a missing currency
                // shows as 0 rather than the previous value.
                PlayFabTesting.instance.playerInventory.VirtualCurrency.TryGetValue("CR", out resultVal);
                textCreditsCount.text = resultVal.ToString();
                PlayFabTesting.instance.playerInventory.VirtualCurrency.TryGetValue("CB", out resultVal);
                textCuberiumCount.text = resultVal.ToString();
            }
        }

        public void CleanSelectedList()
        {
            // Walks backwards so RemoveAt does not shift an unvisited entry into the current
            // index; the == null test is also true for cells that Unity has destroyed, such as
            // those removed by a grid rebuild.
            for (int i = itemCollectionUI.selectedItems.Count - 1; i >= 0; --i)
            {
                if (itemCollectionUI.selectedItems[i] == null)
                {
                    itemCollectionUI.selectedItems.RemoveAt(i);
                }
            }

            for (int i = itemCollectionLootboxUI.selectedItems.Count - 1; i >= 0; --i)
            {
                if (itemCollectionLootboxUI.selectedItems[i] == null)
                {
                    itemCollectionLootboxUI.selectedItems.RemoveAt(i);
                }
            }
        }

        public void ItemsChanged()
        {
            CleanSelectedList();

            // With no selection neither branch runs, and descriptionText keeps whatever it last
            // showed.
            if (itemCollectionUI.selectedItems.Count == 1)
            {
                descriptionText.text = string.Empty;
                // Matches by ItemId, not instance ID, so when the player owns several copies the
                // first inventory entry found decides the catalog and CustomData used; the break
                // at the end stops after that one.
                foreach (var myItem in PlayFabTesting.instance.playerInventory.Inventory)
                {
                    if (itemCollectionUI.selectedItems[0].data.itemID == myItem.ItemId)
                    {
                        if (myItem.CatalogVersion.Equals("weapons"))
                        {
                            if (myItem.ItemClass == "weapon_primary" || myItem.ItemClass == "weapon_secondary" || myItem.ItemClass == "weapon_melee")
                            {
                                descriptionText.text += "type: weapon \n";
                            }
                            else if (myItem.ItemClass == "loot_box")
                            {
                                descriptionText.text += "type: data box \n";
                            }

                            descriptionText.text += "name: " + itemCollectionUI.selectedItems[0].data.itemName + "\n";

                            // The CustomData entry count picks which lines a data box gets: 2
                            // entries adds its quality, 4 adds the level limits, and any other
                            // count adds neither.
                            if (myItem.CustomData != null && myItem.CustomData.Count == 2 && myItem.ItemClass == "loot_box")
                            {
                                descriptionText.text += "quality: " + itemCollectionUI.selectedItems[0].data.item_quality + "\n";
                            }
                            else if (myItem.CustomData != null && myItem.CustomData.Count == 4 && myItem.ItemClass == "loot_box")
                            {
                                descriptionText.text += "level max: " + itemCollectionUI.selectedItems[0].data.item_level + "\n";
                                descriptionText.text += "primary max: " + itemCollectionUI.selectedItems[0].data.item_level_LvMa + "\n";
                                descriptionText.text += "secondary max: " + itemCollectionUI.selectedItems[0].data.item_level_LvOf + "\n";
                                descriptionText.text += "melee max: " + itemCollectionUI.selectedItems[0].data.item_level_LvMe + "\n";
                            }

                            // Prices and the description are appended only when a catalog entry
                            // with the same ItemId exists; a price of 0 or a missing currency key
                            // adds no line, e.g. CR 150 and no CB gives just "CR: 150".
                            foreach (var item in PlayFabTesting.instance.catalogWeapons.Catalog)
                            {
                                if (myItem.ItemId.Equals(item.ItemId))
                                {
                                    try
                                    {
                                        uint resultVal = 0;
                                        uint resultVals = 0;
                                        item.VirtualCurrencyPrices.TryGetValue("CR", out resultVal);
                                        item.VirtualCurrencyPrices.TryGetValue("CB", out resultVals);
                                        if (resultVal > 0)
                                        {
                                            descriptionText.text += "CR: " + resultVal.ToString() + "\n";
                                        }
                                        if (resultVals > 0)
                                        {
                                            descriptionText.text += "CB: " + resultVals.ToString() + "\n";
                                        }                                    
                                    }
                                    catch (System.Exception)
                                    {
                                    }

                                    descriptionText.text += itemCollectionUI.selectedItems[0].data.itemDescription + "\n";

                                    break;
                                }
                            }
                        }
                        else if (myItem.CatalogVersion.Equals("cards"))
                        {
                            // Cards and resources take their name and description from the
                            // selected cell's data; cards add quality, resources add the stack
                            // count.
                            descriptionText.text += "type: card \n";
                            descriptionText.text += "name: " + itemCollectionUI.selectedItems[0].data.itemName + "\n";
                            descriptionText.text += "quality: " + itemCollectionUI.selectedItems[0].data.item_quality + "\n";
                            descriptionText.text += itemCollectionUI.selectedItems[0].data.itemDescription + "\n";
                        }
                        else if (myItem.CatalogVersion.Equals("resources"))
                        {
                            descriptionText.text += "type: resource \n";
                            descriptionText.text += "name: " + itemCollectionUI.selectedItems[0].data.itemName + "\n";
                            descriptionText.text += "count: " + itemCollectionUI.selectedItems[0].data.itemCount + "\n";
                            descriptionText.text += itemCollectionUI.selectedItems[0].data.itemDescription + "\n";
                        }

                        break;
                    }
                }
            }
            else if (itemCollectionUI.selectedItems.Count > 1)
            {
                // With several items selected, only the first item's type is checked to decide
                // whether the weapon summary is shown.
                if (itemCollectionUI.selectedItems[0].data.itemType == EInventoryItemType.weapon_any
                    || itemCollectionUI.selectedItems[0].data.itemType == EInventoryItemType.weapon_melee
                    || itemCollectionUI.selectedItems[0].data.itemType == EInventoryItemType.weapon_primary
                    || itemCollectionUI.selectedItems[0].data.itemType == EInventoryItemType.weapon_secondary)
                {

                    descriptionText.text = "Selected items: " + itemCollectionUI.selectedItems.Count;
                    var salvageData = 0;
                    // Adds the CR catalog price of every selected item into salvageData; the inner
                    // break takes the first catalog match for each item.
                    foreach (var myitem in itemCollectionUI.selectedItems)
                    {
                        foreach (var item in PlayFabTesting.instance.catalogWeapons.Catalog)
                        {
                            if (myitem.data.itemID == item.ItemId)
                            {
                                salvageData += (int)item.VirtualCurrencyPrices["CR"];
                                break;
                            }
                        }
                    }
                } 
                else if(itemCollectionUI.selectedItems.Count > 1)
                {
                    // A non-weapon multi-selection clears the description.
                    descriptionText.text = string.Empty;
                }
            }

        }

        public void OpenUpgradeInterface()
        {
            CleanSelectedList();

            // The upgrade panel opens only for exactly one selected item of a weapon type; other
            // selections leave it untouched.
            if (itemCollectionUI.selectedItems.Count == 1)
            {
                if (itemCollectionUI.selectedItems[0].data.itemType == EInventoryItemType.weapon_any
                    || itemCollectionUI.selectedItems[0].data.itemType == EInventoryItemType.weapon_melee
                    || itemCollectionUI.selectedItems[0].data.itemType == EInventoryItemType.weapon_primary
                    || itemCollectionUI.selectedItems[0].data.itemType == EInventoryItemType.weapon_secondary)
                {
                    uiUpgradeWeaponInterface.gameObject.SetActive(true);
                    int boglerCount = 0;
                    // Sums itemCount over every stack in itemsCollection whose itemID equals this
                    // literal, so several stacks contribute together, e.g. stacks of 3 and 4 give
                    // 7.
                    foreach (var item in itemsCollection.items)
                    {
                        if (item.itemID == "Boggler")
                        {
                            boglerCount += item.itemCount;
                        }
                    }

                    // The panel is activated before Init receives the weapon data and that total.
                    uiUpgradeWeaponInterface.Init(itemCollectionUI.selectedItems[0].data, boglerCount);
                }
            }
        }
    }
}
