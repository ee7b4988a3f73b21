/*
 * Turns a PlayFab inventory result into the items list. Each ItemInstance whose class is exactly
 * "card" is skipped. Every other instance becomes an InventoryItem with its ID, instance ID and
 * name, a translation lookup, a type mapped from ItemClass, levels, quality and colors read from
 * CustomData, and a count from RemainingUses. After the whole list is built, UpdateLevel runs on
 * each item and stateChanged fires once.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using System;
using PlayFab;
using PlayFab.ClientModels;

public class ItemCollection : MonoBehaviour
{
    /// <summary>
    /// Replaced with a new list on every non-null load, so earlier entries never carry over.
    /// </summary>
    public List<InventoryItem> items;
    public UnityEvent          stateChanged;

    public void UserInventoryLoaded(GetUserInventoryResult playerInventory)
    {        
        // A null result returns early: the old list stays and stateChanged does not fire.
        if(playerInventory == null)
            return;

        items = new List<InventoryItem>();

        foreach(ItemInstance catalogItem in playerInventory.Inventory)
        {
            if(catalogItem.ItemClass != null && catalogItem.ItemClass.Equals("card"))
                continue;

            InventoryItem tmpItem = new InventoryItem();

            tmpItem.itemID          = catalogItem.ItemId;
            tmpItem.itemInstanceID  = catalogItem.ItemInstanceId;
            tmpItem.itemName        = catalogItem.DisplayName;

            // Runs after the display name is set, so a translation that is found replaces it.
            tmpItem.LoadTranslation();

            // A null or unrecognised class keeps the enum's default value; the item_card_ classes
            // map to card here, while plain "card" was skipped above.
            if(catalogItem.ItemClass != null)
            {
                if(catalogItem.ItemClass.Equals("weapon_primary"))
                    tmpItem.itemType =  EInventoryItemType.weapon_primary;  
                else if(catalogItem.ItemClass.Equals("weapon_secondary"))
                    tmpItem.itemType =  EInventoryItemType.weapon_secondary;    
                else if(catalogItem.ItemClass.Equals("weapon_melee"))
                    tmpItem.itemType =  EInventoryItemType.weapon_melee;     
                else if(catalogItem.ItemClass.Equals("armor_head"))
                    tmpItem.itemType =  EInventoryItemType.armor_head;            
                else if(catalogItem.ItemClass.Equals("armor_body"))
                    tmpItem.itemType =  EInventoryItemType.armor_body;          
                else if(catalogItem.ItemClass.Equals("armor_legs"))
                    tmpItem.itemType =  EInventoryItemType.armor_legs;  
                else if(catalogItem.ItemClass.Equals("resource"))
                    tmpItem.itemType =  EInventoryItemType.resource;   
                else if(catalogItem.ItemClass.Equals("loot_box") || catalogItem.ItemClass.Equals("cargo_weapon"))
                    tmpItem.itemType =  EInventoryItemType.lootbox;                                         
                else if(catalogItem.ItemClass.Equals("item_card_0") || catalogItem.ItemClass.Equals("item_card_1") || catalogItem.ItemClass.Equals("item_card_2"))
                    tmpItem.itemType =  EInventoryItemType.card;                          
            }
            
            // If CustomData is present while ItemClass is null, the item counts as not a resource.
            if(catalogItem.CustomData != null && catalogItem.ItemClass != "resource" && catalogItem.CustomData.ContainsKey("Quality"))
            {
                // int.TryParse writes 0 on failure, so a value such as "high" turns the default
                // quality of 1 into 0; the level keys below behave the same way.
                int.TryParse(catalogItem.CustomData["Quality"], out tmpItem.item_quality);                
            }

            if(catalogItem.CustomData != null && catalogItem.ItemClass != "resource" && catalogItem.CustomData.ContainsKey("Level"))
            {
                int.TryParse(catalogItem.CustomData["Level"], out tmpItem.item_level);                
            }

            if(catalogItem.CustomData != null && catalogItem.ItemClass != "resource" && catalogItem.CustomData.ContainsKey("LvMa"))
            {
                int.TryParse(catalogItem.CustomData["LvMa"], out tmpItem.item_level_LvMa);                
            }            

            if(catalogItem.CustomData != null && catalogItem.ItemClass != "resource" && catalogItem.CustomData.ContainsKey("LvOf"))
            {
                int.TryParse(catalogItem.CustomData["LvOf"], out tmpItem.item_level_LvOf);                
            }  

            if(catalogItem.CustomData != null && catalogItem.ItemClass != "resource" && catalogItem.CustomData.ContainsKey("LvMe"))
            {
                int.TryParse(catalogItem.CustomData["LvMe"], out tmpItem.item_level_LvMe);                
            }             

            if(catalogItem.CustomData != null && catalogItem.ItemClass != "resource" && catalogItem.CustomData.ContainsKey("colors"))
            {
                // The colors text is stored as-is, with no parsing.
                tmpItem.itemColorsData = catalogItem.CustomData["colors"];
            }

            // An item with 5 remaining uses gets itemCount 5; items without RemainingUses count as
            // 1.
            tmpItem.itemCount       = catalogItem.RemainingUses.HasValue ? catalogItem.RemainingUses.Value : 1;

            items.Add(tmpItem);
        }

        foreach(InventoryItem item in items)
        {
            // Runs only after every item has been added.
            item.UpdateLevel();
        }

        // Listeners are told once, after items holds the full new list.
        stateChanged.Invoke();
    }
}
