/*
 * A serializable record of one owned card, holding its identity, visuals, stats and two prices.
 * UpdateData parses the JSON text in itemData into jsonData and copies quality and both prices
 * from it. GenerateDescription turns the nonzero stats in jsonData into display lines.
 * LoadTranslation pulls the card's name and sprite from TranslationsManager and rebuilds the
 * description, so jsonData has to be set first by UpdateData or Clear. SwapData and CopyData move
 * fields between records and then re-run UpdateData so the derived values follow the new itemData,
 * while Clear resets fields.
 */
using UnityEngine;
using dalvinia;

[System.Serializable]
public class InventoryCard
{
    [Header("Visuals")]
    public Sprite              sprite;    

    public InventoryCardScriptable cardShared;

    public bool                cardInsertedInSlot;

    public JSONCard jsonData;

    [Header("Stats")]
    public int    quality                    = 0;
    public ECardType         type;
    public ECardWeaponType weaponType;

    /// <summary>
    /// Cleared in bulk by CardWeaponCollection.RestartMarking; SwapData and CopyData leave it on
    /// each record as it was.
    /// </summary>
    public bool         isMarked                   = false;
    public string cardID = string.Empty;
    public string cardInstanceID = string.Empty;
    public string cardName = string.Empty;
    public string cardDescription = string.Empty;
    /// <summary>
    /// UpdateData parses this text into jsonData; swaps and copies move this text, not jsonData
    /// itself.
    /// </summary>
    public string itemData = string.Empty;
    public int dublicatesCount;

    public dalvinia.UICardSlot cardSlot;
    /// <summary>
    /// Both prices stay at 100 until UpdateData reads creditprice and cyberiumprice from the parsed
    /// itemData.
    /// </summary>
    public int crPrice = 100;
    public int cbPrice = 100;

    public void UpdateData()
    {
        jsonData = JsonUtility.FromJson<JSONCard>(itemData);

        // When parsing gives null, quality and both prices keep their previous values.
        if(jsonData != null)
        {
            quality          = jsonData.quality;
            crPrice          = jsonData.creditprice;
            cbPrice          = jsonData.cyberiumprice;
        }
    }

    public string GenerateDescriptionItem(float value, string name)
    {
        string result = string.Empty;

        // Only positive values get the " + " prefix; zero and negative values start with the
        // number itself. For example, 1.5 and "damage" give " + 1.50 damage" plus a newline, since
        // F2 always prints two decimals.
        if(value > 0f)
            result = result + " + ";
        else if(value > 0f)
            result = result + " - ";
        
        result = result + value.ToString("F2") + " " + name + "\n";

        return result;
    }

    public string GenerateDescription()
    {
        // Appends one line per nonzero stat in a fixed order, so a card with damage 2 and ammo -1
        // yields the damage line before the ammo line; an all-zero jsonData, as Clear leaves it,
        // gives an empty string.
        string result = string.Empty;

        if(jsonData.accuracy != 0)
        {
            result = result + GenerateDescriptionItem(jsonData.accuracy, "accuracy");
        }

        if(jsonData.damage     != 0)
        {
            result = result + GenerateDescriptionItem(jsonData.damage, "damage");
        }

        if(jsonData.ammo       != 0)
        {
            result = result + GenerateDescriptionItem(jsonData.ammo, "ammo");
        }

        if(jsonData.ammoregen != 0)
        {
            result = result + GenerateDescriptionItem(jsonData.ammoregen, "ammoregen");
        }

        if(jsonData.attackrange != 0)
        {
            result = result + GenerateDescriptionItem(jsonData.attackrange, "attackrange");
        }

        if(jsonData.attackspeed != 0)
        {
            result = result + GenerateDescriptionItem(jsonData.attackspeed, "attackspeed");
        }

        if(jsonData.bodydamage != 0)
        {
            // Some labels differ from the field names, such as bodydamage shown as health damage;
            // the labels are English literals, not translated text.
            result = result + GenerateDescriptionItem(jsonData.bodydamage, "health damage");
        }

        if(jsonData.effectchance != 0)
        {
            result = result + GenerateDescriptionItem(jsonData.effectchance, "effectchance");
        }

        if(jsonData.pellets != 0)
        {
            result = result + GenerateDescriptionItem(jsonData.pellets, "pellets");
        }

        if(jsonData.piercedamage != 0)
        {
            result = result + GenerateDescriptionItem(jsonData.piercedamage, "piercedamage");
        }

        if(jsonData.reloadspeed != 0)
        {
            result = result + GenerateDescriptionItem(jsonData.reloadspeed, "reloadspeed");
        }

        if(jsonData.shielddamage != 0)
        {
            result = result + GenerateDescriptionItem(jsonData.shielddamage, "shield damage");
        }

        if(jsonData.magsize != 0)
        {
            result = result + GenerateDescriptionItem(jsonData.magsize, "magsize size");
        }

        if(jsonData.criticalchance != 0)
        {
            result = result + GenerateDescriptionItem(jsonData.criticalchance, "critical chance");
        }

        if(jsonData.criticaldamage != 0)
        {
            result = result + GenerateDescriptionItem(jsonData.criticaldamage, "critical damage");
        }

        return result;
    }

    public void LoadTranslation()
    {
        if(TranslationsManager.instance != null && TranslationsManager.instance.cards != null)
        {
            // The lookup key is cardID; without a matching translation, name, description and
            // sprite all stay unchanged.
            JSONTranslationsCard cardData = TranslationsManager.instance.cards.GetTranslation(cardID);

            if(cardData != null)
            {
                cardName = cardData.name;
                // The description is built from the card's stats, not from the translation entry,
                // and needs jsonData already set.
                cardDescription = GenerateDescription();


                if(cardData.image != null)
                {
                    // The sprite changes only when the image path loads; a failed load keeps the
                    // current sprite.
                    Sprite image = Resources.Load<Sprite>(cardData.image);

                    if(image != null)
                        sprite       = image;
                }
            }
        }
    }

    public void SwapData(InventoryCard from)
    {
        // A scratch instance holds the thirteen fields this card is about to lose, so they survive
        // being overwritten by the values from from.
        InventoryCard currentData = new InventoryCard();

        currentData.cardID               = cardID;
        currentData.cardShared           = cardShared;
        currentData.cardSlot             = cardSlot;
        currentData.sprite               = sprite;
        currentData.cardName             = cardName;
        currentData.cardDescription      = cardDescription;
        currentData.quality              = quality;
        currentData.type                 = type;
        currentData.dublicatesCount      = dublicatesCount;
        currentData.weaponType           = weaponType;
        currentData.itemData             = itemData;
        currentData.cardInstanceID       = cardInstanceID;
        currentData.cardInsertedInSlot   = cardInsertedInSlot;
        
        cardID                           = from.cardID;
        cardShared                       = from.cardShared;
        cardSlot                         = from.cardSlot;
        sprite                           = from.sprite;
        cardName                         = from.cardName;
        cardDescription                  = from.cardDescription;
        quality                          = from.quality;
        type                             = from.type;
        dublicatesCount                  = from.dublicatesCount;
        weaponType                       = from.weaponType;
        itemData                         = from.itemData;
        cardInstanceID                   = from.cardInstanceID;
        cardInsertedInSlot               = from.cardInsertedInSlot;

        from.cardID                      = currentData.cardID;
        from.cardShared                  = currentData.cardShared;
        from.cardSlot                    = currentData.cardSlot;
        from.sprite                      = currentData.sprite;
        from.cardName                    = currentData.cardName;
        from.cardDescription             = currentData.cardDescription;
        from.quality                     = currentData.quality;
        from.type                        = currentData.type;
        from.dublicatesCount             = currentData.dublicatesCount;
        from.weaponType                  = currentData.weaponType;
        from.itemData                    = currentData.itemData;
        from.cardInstanceID              = currentData.cardInstanceID;
        from.cardInsertedInSlot          = currentData.cardInsertedInSlot;

        // jsonData and both prices are not swapped field by field. Each side re-derives them,
        // along with quality, from its new itemData, so a quality swapped above can be replaced by
        // the parsed value.
        from.UpdateData();
        UpdateData();
    }

    /// <summary>
    /// A one-way copy of twelve fields; cardSlot and isMarked stay as they were on this card, and
    /// UpdateData then rebuilds jsonData and the prices from the copied itemData.
    /// </summary>
    public void CopyData(InventoryCard from)
    {    
        sprite   = from.sprite;
        cardID          = from.cardID;
        cardName        = from.cardName;
        cardDescription = from.cardDescription;
        quality         = from.quality;
        type            = from.type;
        cardShared      = from.cardShared;
        cardInstanceID  =  from.cardInstanceID;
        dublicatesCount = from.dublicatesCount;
        itemData        = from.itemData;
        weaponType      = from.weaponType;
        cardInsertedInSlot = from.cardInsertedInSlot;
        UpdateData();
    }

    /// <summary>
    /// Resets identity and display fields and replaces jsonData with a fresh all-zero JSONCard;
    /// itemData, type, dublicatesCount, cardShared, cardSlot and both prices are left untouched.
    /// </summary>
    public void Clear()
    {
        sprite   = null;
        cardName = string.Empty;
        cardID   = string.Empty;
        cardDescription = string.Empty;
        quality         = 0;
        cardInsertedInSlot = false;
        cardInstanceID  = string.Empty;
        weaponType = ECardWeaponType.primary;
        jsonData = new JSONCard();
    }

    public int CountPriceInCR()
    {
        return crPrice;
    }


    public int CountPriceInCB()
    {
        return cbPrice;
    }
}
