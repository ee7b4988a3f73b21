using UnityEngine;

namespace dalvinia
{
    /// <summary>
    /// The character panel: one item cell per equipped slot, three weapons and three armour
    /// pieces. UpdateInterface fills each cell with the inventory item saved for its slot (matched
    /// on item and instance ID) and hides the cell when there is none; an empty cell's item has a
    /// null itemID, which PlayerInventory.SaveInventory reads as "keep the saved choice".
    /// </summary>
    public class UICharacterInterface : MonoBehaviour
    {
        public PlayerInventory playerInventory;

        public UIInventoryItem weaponPrimaryCardUI;
        public UIInventoryItem weaponSecondaryCardUI;
        public UIInventoryItem weaponMeleeCardUI;
        public UIInventoryItem weaponHeadCardUI;
        public UIInventoryItem weaponBodyCardUI;
        public UIInventoryItem weaponLegsCardUI;

        public void UpdateInterface()
        {
            JSON_Saved_Inventory saved = playerInventory.savedInventory;
            ShowSlot(weaponPrimaryCardUI, saved.selectedPrimaryID, saved.selectedPrimaryInstanceID, EInventoryItemType.weapon_primary);
            ShowSlot(weaponSecondaryCardUI, saved.selectedSecondaryID, saved.selectedSecondaryInstanceID, EInventoryItemType.weapon_secondary);
            ShowSlot(weaponMeleeCardUI, saved.selectedMeleeID, saved.selectedMeleeInstanceID, EInventoryItemType.weapon_melee);
            ShowSlot(weaponHeadCardUI, saved.selectedHeadID, saved.selectedHeadInstanceID, EInventoryItemType.armor_head);
            ShowSlot(weaponBodyCardUI, saved.selectedBodyID, saved.selectedBodyInstanceID, EInventoryItemType.armor_body);
            ShowSlot(weaponLegsCardUI, saved.selectedLegsID, saved.selectedLegsInstanceID, EInventoryItemType.armor_legs);
        }

        void ShowSlot(UIInventoryItem cardUI, string itemID, string itemInstanceID, EInventoryItemType itemType)
        {
            InventoryItem shown = new InventoryItem();
            cardUI.data = shown;

            if (!string.IsNullOrEmpty(itemID) && playerInventory.itemCollection)
            {
                foreach (InventoryItem item in playerInventory.itemCollection.items)
                {
                    if (item.itemID == itemID && item.itemInstanceID == itemInstanceID)
                    {
                        shown.CopyData(item);
                        shown.itemType = itemType;
                        cardUI.gameObject.SetActive(true);
                        cardUI.UpdateData();
                        return;
                    }
                }
            }
            cardUI.gameObject.SetActive(false);
        }
    }
}
