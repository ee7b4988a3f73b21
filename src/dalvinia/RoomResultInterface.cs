/*
 * Fills the result screen's item collection from the loot that the room manager's loot manager
 * collected, turning each picked-up entry into an InventoryItem, and then has the UI collection
 * reload its items. It does nothing when no room manager instance exists.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Interface to show result level end
/// </summary>

namespace dalvinia
{
    public class RoomResultInterface : MonoBehaviour
    {
        public ItemCollection itemCollection;
        public UIItemCollection uiitemCollection;
        public CardCollection cardCollection;
        public UICardCollection uicardCollection;
        public GameObject rewardsCollection;
        public LootManager lootManager;
        public TextMeshProUGUI resultHeaderText;

        public void UpdateLoot()
        {
            if (!GameRoomManager.instance)
            {
                return;
            }
            // The list is replaced rather than appended to, so calling this again does not
            // duplicate entries.
            itemCollection.items = new List<InventoryItem>();
            foreach (var pi in GameRoomManager.instance.lootManager.CollectedLoot)
            {
                InventoryItem ii = new InventoryItem();
                // Both the display name and the ID take the loot entry's item ID.
                ii.itemName = pi.itemId;
                ii.itemID = pi.itemId;
                ii.itemCount = pi.count;
                ii.itemType = pi.itemType;
                ii.item_level = pi.level;
                ii.item_quality = pi.quality;
                itemCollection.items.Add(ii);
            }

            uiitemCollection.LoadItems();

        }

    }
}
