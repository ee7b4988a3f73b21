/*
 * A serializable inventory item record filled from the player's inventory. LoadTranslation looks
 * up itemID in the TranslationsManager items table and sets the name, description, icon path and
 * sprite. CopyData and SwapData move identity, display and some level fields between records, and
 * Clear blanks the string identity fields.
 */
using UnityEngine;
using dalvinia;

[System.Serializable]
public class InventoryItem
{    
    [Header("Visuals")]    
    public Sprite sprite;

    [Header("Stats")]
    public string itemID;
    public string itemInstanceID;
    public string itemName;
    public string itemDescription;
    public string itemIconLocation;
    /// <summary>
    /// ItemCollection sets this from RemainingUses, or to 1 when the item has none.
    /// </summary>
    public int itemCount              = 1;
    public int item_level             = 1;
    public string itemColorsData;
    public int item_level_LvMa        = 1;
    public int item_level_LvOf        = 1;
    public int item_level_LvMe        = 1;
    public int item_quality           = 1;

    public void LoadTranslation()
    {
        if(TranslationsManager.instance != null && TranslationsManager.instance.items != null)
        {
            JSONTranslationsCard cardData = TranslationsManager.instance.items.GetTranslation(itemID);

            if(cardData != null)
            {
                itemName    = cardData.name;
                itemDescription = cardData.description;
                itemIconLocation = cardData.image;
                // The sprite is assigned even when loading fails, so a bad icon path leaves it
                // null.
                sprite = Resources.Load<Sprite>(itemIconLocation);
            }
        }
    }

    public void UpdateLevel()
    {
    }

    public int GetLevel()
    {
        UpdateLevel();

        return 0;
    }

    /// <summary>
    /// Counts, levels, quality, type and sprite keep their values.
    /// </summary>
    public void Clear()
    {
        itemID          = string.Empty;
        itemName        = string.Empty;
        itemDescription = string.Empty;
        itemInstanceID  = string.Empty;
        itemColorsData  = string.Empty;
    }    

    public EInventoryItemType itemType;

    public void CopyData(InventoryItem item)
    {
        itemID          = item.itemID;
        itemInstanceID  = item.itemInstanceID;
        itemName        = item.itemName;
        itemDescription = item.itemDescription;
        itemColorsData  = item.itemColorsData;
        item_level      = item.item_level;
        item_quality    = item.item_quality;
        itemType        = item.itemType;
    }

    /// <summary>
    /// This record first snapshots itself with CopyData and takes six fields from item; item then
    /// takes all eight CopyData fields from the snapshot, so item_level and item_quality pass only
    /// from this record to item.
    /// </summary>
    public void SwapData(InventoryItem item)
    {
        InventoryItem currentData = new InventoryItem();
        currentData.CopyData(this);

        itemInstanceID  = item.itemInstanceID;
        itemID          = item.itemID;
        itemName        = item.itemName;
        itemDescription = item.itemDescription;
        itemColorsData  = item.itemColorsData;
        itemType        = item.itemType;

        item.CopyData(currentData);
    }
}
