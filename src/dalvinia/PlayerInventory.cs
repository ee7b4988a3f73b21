/*
 * Loads the player's items and currency from PlayFab, restores which weapon or armor instance
 * fills each of six equipment slots, and saves changes to that choice. Start requests the
 * inventory; UserInventoryLoaded fills the currency labels and collections, then
 * LoadSavedInventory asks for the saved choice, which arrives in LoadSavedInventoryFromPlayFab as
 * six "ID,instanceID,quality" strings. That method fills empty slots with defaults, records the
 * choice in savedInventory, builds or refreshes a WeaponParameters entry per equipment item and
 * hands the chosen ones to PlayerInventoryRoom. SaveInventory writes the choice back, and its
 * callback runs the same loader again.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab.ClientModels;
using TMPro;

namespace dalvinia
{
    /// <summary>
    /// Per-weapon record of six slot name and quality pairs keyed by weaponID; Serializable so
    /// Unity can serialize it, with unset slots left null.
    /// </summary>
    [System.Serializable]
    public class JSON_Saved_Weapon
    {
        public string weaponID;
        public string slot01_name = null, slot01_quality = null;
        public string slot02_name = null, slot02_quality = null;
        public string slot03_name = null, slot03_quality = null;
        public string slot04_name = null, slot04_quality = null;
        public string slot05_name = null, slot05_quality = null;
        public string slot06_name = null, slot06_quality = null;
    }
    /// <summary>
    /// Current slot selection: for each of the six slots a catalog ID, an item instance ID and a
    /// quality. SaveInventory packs each slot as "ID,instanceID,quality" and the loader splits it
    /// back into these fields.
    /// </summary>
    [System.Serializable]
    public class JSON_Saved_Inventory
    {
        public JSON_Saved_Weapon[] weapons = null;
        public string selectedPrimaryID;
        public string selectedSecondaryID;
        public string selectedMeleeID;
        /// <summary>
        /// Instance IDs, not catalog IDs, are what the loader and SaveInventory compare against
        /// WeaponParameters.ItemInstanceId to find the chosen object.
        /// </summary>
        public string selectedPrimaryInstanceID;
        public string selectedSecondaryInstanceID;
        public string selectedMeleeInstanceID;
        public int selectedPrimaryQuality = 0, selectedSecondaryQuality = 0, selectedMeleeQuality = 0;
        public string selectedHeadID;
        public string selectedBodyID;
        public string selectedLegsID;
        public string selectedHeadInstanceID;
        public string selectedBodyInstanceID;
        public string selectedLegsInstanceID;
        public int selectedHeadQuality = 0, selectedBodyQuality = 0, selectedLegsQuality = 0;
    }
    public class PlayerInventory : MonoBehaviour
    {
        /// <summary>
        /// WeaponSelectionInterface and ModificationInterface are swapped on and off as a pair when
        /// card editing opens and closes.
        /// </summary>
        public GameObject WeaponSelectionInterface;
        public GameObject ModificationInterface;
        public TextMeshProUGUI modificationWeaponNameText;
        public InventoryCardScriptable cardSharedScriptable;
        /// <summary>
        /// Holds one entry per owned weapon or armor instance; the loader adds new instances and
        /// updates existing ones in place, so objects held elsewhere keep pointing at live entries.
        /// </summary>
        public List<WeaponParameters> weaponParameters;
        public ItemCollection itemCollection = null;
        public CardCollection cardCollection = null;
        public UICardWeaponCollection uiCardWeaponCollection = null;
        public UIWeaponSelectionInterface weaponSelectionInterface = null;
        public UICharacterInterface characterInterface = null;
        public UIInventoryInterface inventoryInterface = null;
        public UIWeaponCustomisationInterface weaponCustomisationInterface = null;

        /// <summary>
        /// Each label shows the raw balance stored under the virtual currency key used for it in
        /// UserInventoryLoaded; null entries are skipped.
        /// </summary>
        public TextMeshProUGUI[] cyberiumCountLabels;
        public TextMeshProUGUI[] creditsCountLabels;

        /// <summary>
        /// Shared selection state, written by the loader from the saved strings and by
        /// SaveInventory from the character panel.
        /// </summary>
        public JSON_Saved_Inventory savedInventory = null;
        /// <summary>
        /// Set by the OpenModificationInterfaceFor methods; the instance ID is the weapon that
        /// insert and eject requests target, so one of those methods must run first.
        /// </summary>
        private string currentWeaponCardEditorId, currentWeaponCardEditorInstanceId;
        private int currentWeaponCardEditorQuality = 0;

        public GameObject cardsUIInsertionAlertObject;
        public GameObject cardsUIEjectionAlertObject;

        public delegate void D_Void();
        /// <summary>
        /// Raised at the end of LoadSavedInventoryFromPlayFab, after the room has received the
        /// selected slots.
        /// </summary>
        public D_Void inventorySelectedWeaponsUpdated = null;
        /// <summary>
        /// Raised at the end of UserInventoryLoaded, once collections, interfaces and databases
        /// have been refreshed.
        /// </summary>
        public D_Void inventoryUpdated = null;

        public int powerLevel;
        /// <summary>
        /// Set only by the loader; SaveInventory does nothing until it is true, so a save cannot
        /// run before a selection exists.
        /// </summary>
        private bool weaponsBeenLoaded = false;

        /// <summary>
        /// Without a PlayFabTesting instance no request is made and nothing in this component is
        /// populated.
        /// </summary>
        private void Start()
        {
            if (PlayFabTesting.instance)
            {
                PlayFabTesting.instance.GetInventory(UserInventoryLoaded);
            }
        }

        /// <summary>
        /// Callback for GetInventory. The card and item collections are filled before
        /// LoadSavedInventory because the loader's default-slot step reads itemCollection.items.
        /// </summary>
        public void UserInventoryLoaded()
        {
            // With no inventory yet, leaves labels, collections and interfaces untouched.
            if (PlayFabTesting.instance.playerInventory == null)
                return;

            foreach (TextMeshProUGUI label in cyberiumCountLabels)
            {
                if (label)
                {
                    // The balance is read with the dictionary indexer, so the currency key must be
                    // present in VirtualCurrency.
                    label.text = PlayFabTesting.instance.playerInventory.VirtualCurrency["CB"].ToString();
                }
            }
            foreach (TextMeshProUGUI label in creditsCountLabels)
            {
                if (label)
                {
                    label.text = PlayFabTesting.instance.playerInventory.VirtualCurrency["CR"].ToString();
                }
            }
            
            // The card collection also receives the three catalogs, while the item collection only
            // needs the player's inventory.
            cardCollection.UserInventoryLoaded(PlayFabTesting.instance.playerInventory, PlayFabTesting.instance.catalogCards, PlayFabTesting.instance.catalogWeapons, PlayFabTesting.instance.catalogResources);
            itemCollection.UserInventoryLoaded(PlayFabTesting.instance.playerInventory);
            LoadSavedInventory();

            weaponSelectionInterface.UpdateInterface();
            characterInterface.UpdateInterface();

            if (WeaponsDatabase.instance)
                WeaponsDatabase.instance.UpdateDatabaseByPlayFabData();

            if (CardsDatabase.instance)
                CardsDatabase.instance.UpdateDatabaseByPlayFabData();

            if (UIMenuSingleton.instance)
                UIMenuSingleton.instance.uiCharacterCustomisation.GetComponent<UICharacterCustomisationInterface>().LoadSaved();

            if (inventoryUpdated != null)
                inventoryUpdated();
        }
        /// <summary>
        /// Receives one "ID,instanceID,quality" string per slot. An empty, null or ",,0" string
        /// (what SaveInventory writes for an unset slot) is replaced by the first item of that
        /// slot's type in itemCollection.items, in list order. For example, an empty main with a
        /// first primary item of ID A, instance X and quality 2 becomes "A,X,2".
        /// </summary>
        public void LoadSavedInventoryFromPlayFab(string main, string offhand, string melee, string head, string body, string legs)
        {
            // Hides the sync indicator shown by LoadSavedInventory or SaveInventory before the
            // request.
            PhotonGameManager.instance.ShowSyncUI(false);
            foreach (InventoryItem item in itemCollection.items)
            {
                if (item.itemType == EInventoryItemType.weapon_primary)
                    if (main == null || main.Equals(string.Empty) || main.Equals(",,0"))
                    {
                        main = item.itemID + "," + item.itemInstanceID + "," + item.item_quality;
                        // An item has one type, so moving on skips only checks that could not
                        // match it.
                        continue;
                    }
                if (item.itemType == EInventoryItemType.weapon_secondary)
                    if (offhand == null || offhand.Equals(string.Empty) || offhand.Equals(",,0"))
                    {
                        offhand = item.itemID + "," + item.itemInstanceID + "," + item.item_quality;
                        continue;
                    }
                if (item.itemType == EInventoryItemType.weapon_melee)
                    if (melee == null || melee.Equals(string.Empty) || melee.Equals(",,0"))
                    {
                        melee = item.itemID + "," + item.itemInstanceID + "," + item.item_quality;
                        continue;
                    }
                if (item.itemType == EInventoryItemType.armor_head)
                    if (head == null || head.Equals(string.Empty) || head.Equals(",,0"))
                    {
                        head = item.itemID + "," + item.itemInstanceID + "," + item.item_quality;
                        continue;
                    }
                if (item.itemType == EInventoryItemType.armor_body)
                    if (body == null || body.Equals(string.Empty) || body.Equals(",,0"))                    {
                        body = item.itemID + "," + item.itemInstanceID + "," + item.item_quality;
                        continue;
                    }
                if (item.itemType == EInventoryItemType.armor_legs)
                    if (legs == null || legs.Equals(string.Empty) || legs.Equals(",,0"))                    {
                        legs = item.itemID + "," + item.itemInstanceID + "," + item.item_quality;
                    }
            }
            // From here SaveInventory is allowed to run.
            weaponsBeenLoaded = true;
            Debug.Log("<b>[inventory]</b>Loading weapons selection: " + main + " " + offhand + " " + melee + " " + head + " " + body + " " + legs);

            // Only logs; processing continues with whatever strings remain.
            if(main.Length<2 || offhand.Length<2 || melee.Length<2 || head.Length < 2 || body.Length < 2 || legs.Length < 2)
            {
                Debug.LogError("Can't select even default weapons or armor, something wrong with inventory!");
            }
            string[] mainSplit = main.Split(',');
            string[] offhandSplit = offhand.Split(',');
            string[] meleeSplit = melee.Split(',');
            string[] headSplit = head.Split(',');
            string[] bodySplit = body.Split(',');
            string[] legsSplit = legs.Split(',');

            // Only a three-part string updates the slot; any other count leaves the previous
            // savedInventory values. ",,0" splits into "", "" and "0", giving empty IDs and
            // quality 0.
            if(mainSplit.Length == 3)
            {
                savedInventory.selectedPrimaryID = mainSplit[0];
                savedInventory.selectedPrimaryInstanceID = mainSplit[1];
                // int.Parse takes the third part as the quality, so "A,X,2" stores 2.
                savedInventory.selectedPrimaryQuality = int.Parse(mainSplit[2]);
            }
            if (offhandSplit.Length == 3)
            {
                savedInventory.selectedSecondaryID = offhandSplit[0];
                savedInventory.selectedSecondaryInstanceID = offhandSplit[1];
                savedInventory.selectedSecondaryQuality = int.Parse(offhandSplit[2]);
            }
            if (meleeSplit.Length == 3)
            {
                savedInventory.selectedMeleeID = meleeSplit[0];
                savedInventory.selectedMeleeInstanceID = meleeSplit[1];
                savedInventory.selectedMeleeQuality = int.Parse(meleeSplit[2]);
            }
            if (headSplit.Length == 3)
            {
                savedInventory.selectedHeadID = headSplit[0];
                savedInventory.selectedHeadInstanceID = headSplit[1];
                savedInventory.selectedHeadQuality = int.Parse(headSplit[2]);
            }
            if (bodySplit.Length == 3)
            {
                savedInventory.selectedBodyID = bodySplit[0];
                savedInventory.selectedBodyInstanceID = bodySplit[1];
                savedInventory.selectedBodyQuality = int.Parse(bodySplit[2]);
            }
            if (legsSplit.Length == 3)
            {
                savedInventory.selectedLegsID = legsSplit[0];
                savedInventory.selectedLegsInstanceID = legsSplit[1];
                savedInventory.selectedLegsQuality = int.Parse(legsSplit[2]);
            }
            // Walks the raw PlayFab items, taking only the six equipment classes; other item
            // classes and items with no class are ignored.
            foreach (ItemInstance curItem in PlayFabTesting.instance.playerInventory.Inventory)
            {
                if (curItem.ItemClass != null)
                    if (curItem.ItemClass.Equals("weapon_primary") || curItem.ItemClass.Equals("weapon_secondary") || curItem.ItemClass.Equals("weapon_melee")
                        || curItem.ItemClass.Equals("armor_head") || curItem.ItemClass.Equals("armor_body") || curItem.ItemClass.Equals("armor_legs"))
                    {
                        WeaponParameters newWeapPar = new WeaponParameters();
                        newWeapPar.ItemId = curItem.ItemId;
                        newWeapPar.ItemInstanceId = curItem.ItemInstanceId;
                        newWeapPar.CustomData = curItem.CustomData;
                        // Cards are built from the item's custom data using the shared card
                        // scriptable.
                        newWeapPar.LoadCards(null,cardSharedScriptable);

                        // No break, so when several collection items share the ID, the last one's
                        // sprite is kept.
                        foreach (InventoryItem itemInInventory in itemCollection.items)
                        {
                            if(curItem.ItemId == itemInInventory.itemID)
                            {
                                newWeapPar.weaponSprite = itemInInventory.sprite;
                            }
                        }

                        // If CustomData is null, TryGetValue throws and the level falls back to 1.
                        // A present but non-numeric "Level" makes TryParse write 0; a missing key
                        // leaves the default set by WeaponParameters.
                        try
                        {
                            string lvl = string.Empty;
                            if (curItem.CustomData.TryGetValue("Level",  out lvl))
                                int.TryParse(lvl, out newWeapPar.powerLevel);
                        }
                        catch (System.NullReferenceException)
                        {
                            newWeapPar.powerLevel = 1;
                        }
                        // Same pattern for quality, falling back to 0 when CustomData is null;
                        // "abc" also yields 0 through TryParse.
                        try
                        { 
                            string qual = string.Empty;
                            if (curItem.CustomData.TryGetValue("Quality", out qual))
                               int.TryParse(qual, out newWeapPar.quality);
                        }
                        catch(System.NullReferenceException)
                        {
                            newWeapPar.quality = 0;
                        }
                        // Recomputes the level from the values just read, before the object is
                        // added or discarded.
                        newWeapPar.RecountLevel();

                        WeaponParameters newWeapParLocal = null;
                        foreach (WeaponParameters weaponPar in weaponParameters)
                        {
                            // Plain string equality on instance IDs; with duplicates, the last
                            // match in the list is kept.
                            if (weaponPar.ItemInstanceId.Equals(newWeapPar.ItemInstanceId))
                            {
                                newWeapParLocal = weaponPar;
                                //id already in list can continue to set data there
                            }
                        }
                        if ( newWeapParLocal == null)
                        {
                            //wasn't found in local list, so adding
                            weaponParameters.Add(newWeapPar);
                            // Stats are computed once for a newly added entry; selected entries
                            // are recomputed again below.
                            newWeapPar.UpdateWeaponStats();
                        }
                        else
                        {
                            //already in list, changing just the info
                            newWeapParLocal.CustomData = newWeapPar.CustomData;
                            // Only custom data and cards are copied onto the kept object; its
                            // level, quality and sprite stay as they were.
                            newWeapParLocal.LoadCards(null, cardSharedScriptable);
                            // From here on the kept list object is used, so the room and the list
                            // share one instance.
                            newWeapPar = newWeapParLocal;
                        }

                        // The room receives the object kept in the list; the else-if chain
                        // means one instance fills at most one slot, checked in primary-to-legs
                        // order.
                        if (newWeapPar.ItemInstanceId == savedInventory.selectedPrimaryInstanceID)
                        {
                            PlayerInventoryRoom.instance.weaponParametersPrimary = newWeapPar;
                            newWeapPar.UpdateWeaponStats();
                            // WeaponChanged runs after each slot is assigned, so it may run up to
                            // six times in one load.
                            PlayerInventoryRoom.instance.WeaponChanged(); 
                        }
                        else if (newWeapPar.ItemInstanceId == savedInventory.selectedSecondaryInstanceID)
                        {
                            PlayerInventoryRoom.instance.weaponParametersSecondary = newWeapPar;
                            newWeapPar.UpdateWeaponStats();
                            PlayerInventoryRoom.instance.WeaponChanged();
                        }
                        else if (newWeapPar.ItemInstanceId == savedInventory.selectedMeleeInstanceID)
                        {
                            PlayerInventoryRoom.instance.weaponParametersMelee = newWeapPar;
                            newWeapPar.UpdateWeaponStats();
                            PlayerInventoryRoom.instance.WeaponChanged();
                        }
                        else if (newWeapPar.ItemInstanceId == savedInventory.selectedHeadInstanceID)
                        {
                            PlayerInventoryRoom.instance.weaponParametersHead = newWeapPar;
                            newWeapPar.UpdateWeaponStats();
                            PlayerInventoryRoom.instance.WeaponChanged();
                        }
                        else if (newWeapPar.ItemInstanceId == savedInventory.selectedBodyInstanceID)
                        {
                            PlayerInventoryRoom.instance.weaponParametersBody = newWeapPar;
                            newWeapPar.UpdateWeaponStats();
                            PlayerInventoryRoom.instance.WeaponChanged();
                        }
                        else if (newWeapPar.ItemInstanceId == savedInventory.selectedLegsInstanceID)
                        {
                            PlayerInventoryRoom.instance.weaponParametersLegs = newWeapPar;
                            newWeapPar.UpdateWeaponStats();
                            PlayerInventoryRoom.instance.WeaponChanged();
                        }
                    }
            }

            // Refreshes the selection panel after all slots have been handed to the room.
            weaponSelectionInterface.UpdateInterface(); 
            if(inventorySelectedWeaponsUpdated != null)
                inventorySelectedWeaponsUpdated();
        }
        /// <summary>
        /// Shows the sync indicator and requests the saved selection; LoadSavedInventoryFromPlayFab
        /// is the callback that hides it again.
        /// </summary>
        public void LoadSavedInventory()
        {
            PhotonGameManager.instance.ShowSyncUI(true);
            PlayFabTesting.instance.GetPlayerChoosenWeapons(LoadSavedInventoryFromPlayFab);
        }
        
        /// <summary>
        /// Joins the card instance IDs of the weapon shown in the card UI with commas in list
        /// order, such as "c1,c2,c3" for three cards or an empty string for none, and sends them
        /// for currentWeaponCardEditorInstanceId.
        /// </summary>
        public void TryToInsertSelectedCardsInWeapon()
        {
            WeaponParameters weaponPar = uiCardWeaponCollection.weaponParameters;
            string cardsString = string.Empty;
            int ind = 0;
            
            foreach(InventoryCard card in weaponPar.weaponCards)
            {
                string cardID = " ";
                cardID = card.cardInstanceID;
                if (ind == 0)
                {
                    cardsString = cardID;
                }
                else
                {
                    cardsString = cardsString + "," + cardID;
                }
                ind++;
            }
            // The alert stays visible until CardsSuccessfullyInserted hides it.
            if (cardsUIInsertionAlertObject)
                cardsUIInsertionAlertObject.SetActive(true);

            PlayFabTesting.instance.InsertCardsInWeapon(currentWeaponCardEditorInstanceId, cardsString, CardsSuccessfullyInserted);
        }
        /// <summary>
        /// Callback after insertion: hides the alert and returns from the modification panel to the
        /// weapon selection.
        /// </summary>
        public void CardsSuccessfullyInserted()
        {
            if (cardsUIInsertionAlertObject)
                cardsUIInsertionAlertObject.SetActive(false);

            if (ModificationInterface)
                ModificationInterface.SetActive(false);

            if (WeaponSelectionInterface)
                WeaponSelectionInterface.SetActive(true);
        }
        /// <summary>
        /// Reloads cards from each weapon's stored custom data, discarding unsaved local card
        /// placement, and the weapon's stats with them.
        /// </summary>
        public void CardsInsertionCancelled()
        {
            foreach (WeaponParameters weapon in weaponParameters)
            {
                weapon.LoadCards(null,cardSharedScriptable);
                weapon.UpdateWeaponStats();
            }
        }
        /// <summary>
        /// Does nothing when no card is selected. The request sends the card's cardID, while
        /// insertion sends cardInstanceID values.
        /// </summary>
        public void TryToEjectSelectedCard()
        {
            if (!uiCardWeaponCollection.currentlySelectedCard)
                return;

            if (cardsUIEjectionAlertObject)
                cardsUIEjectionAlertObject.SetActive(true);

            PlayFabTesting.instance.EjectCardFromWeapon(currentWeaponCardEditorInstanceId, uiCardWeaponCollection.currentlySelectedCard.cardData.cardID  ,  CardEjected);
        }
        /// <summary>
        /// Callback after ejection: clears the selected card's local data, hides the eject button,
        /// and reloads both the weapon's card slots and the card collection so the card appears as
        /// available.
        /// </summary>
        public void CardEjected()
        {
            if (cardsUIEjectionAlertObject)
                cardsUIEjectionAlertObject.SetActive(false);

            uiCardWeaponCollection.currentlySelectedCard.cardData.Clear();
            uiCardWeaponCollection.currentlySelectedCard.UpdateData();
            uiCardWeaponCollection.buttonUIEjectObject.SetActive(false);
            uiCardWeaponCollection.LoadCards();
            uiCardWeaponCollection.cardsCollectionUI.LoadCards();
        }

        /// <summary>
        /// Records the primary slot as the card editor's target, points the card UI at the room's
        /// primary parameters, and swaps to the modification panel. weaponParameters is assigned
        /// before LoadCards so the card list is built for this weapon.
        /// </summary>
        public void OpenModificationInterfaceForPrimary()
        {
            currentWeaponCardEditorId = savedInventory.selectedPrimaryID;
            currentWeaponCardEditorInstanceId = savedInventory.selectedPrimaryInstanceID;
            currentWeaponCardEditorQuality = savedInventory.selectedPrimaryQuality;
            uiCardWeaponCollection.weaponParameters = PlayerInventoryRoom.instance.weaponParametersPrimary;
            uiCardWeaponCollection.LoadCards();
            ModificationInterface.SetActive(true);
            WeaponSelectionInterface.SetActive(false);
            // The title shows the catalog item ID of the weapon being edited.
            modificationWeaponNameText.text = uiCardWeaponCollection.weaponParameters.ItemId;
        }
        /// <summary>
        /// Same steps as the primary variant, targeting the secondary slot.
        /// </summary>
        public void OpenModificationInterfaceForSecondary()
        {
            currentWeaponCardEditorId = savedInventory.selectedSecondaryID;
            currentWeaponCardEditorInstanceId = savedInventory.selectedSecondaryInstanceID;
            currentWeaponCardEditorQuality = savedInventory.selectedSecondaryQuality;
            uiCardWeaponCollection.weaponParameters = PlayerInventoryRoom.instance.weaponParametersSecondary;
            uiCardWeaponCollection.LoadCards();
            ModificationInterface.SetActive(true);
            WeaponSelectionInterface.SetActive(false);
            modificationWeaponNameText.text = uiCardWeaponCollection.weaponParameters.ItemId;
        }
        /// <summary>
        /// Same steps as the primary variant, targeting the melee slot.
        /// </summary>
        public void OpenModificationInterfaceForMelee()
        {
            currentWeaponCardEditorId = savedInventory.selectedMeleeID;
            currentWeaponCardEditorInstanceId = savedInventory.selectedMeleeInstanceID;
            currentWeaponCardEditorQuality = savedInventory.selectedMeleeQuality;
            uiCardWeaponCollection.weaponParameters = PlayerInventoryRoom.instance.weaponParametersMelee;
            uiCardWeaponCollection.LoadCards();
            ModificationInterface.SetActive(true);
            WeaponSelectionInterface.SetActive(false);
            modificationWeaponNameText.text = uiCardWeaponCollection.weaponParameters.ItemId;
        }
        /// <summary>
        /// Same steps as the primary variant, targeting the armor head slot.
        /// </summary>
        public void OpenModificationInterfaceForHead()
        {
            currentWeaponCardEditorId = savedInventory.selectedHeadID;
            currentWeaponCardEditorInstanceId = savedInventory.selectedHeadInstanceID;
            currentWeaponCardEditorQuality = savedInventory.selectedHeadQuality;
            uiCardWeaponCollection.weaponParameters = PlayerInventoryRoom.instance.weaponParametersHead;
            uiCardWeaponCollection.LoadCards();
            ModificationInterface.SetActive(true);
            WeaponSelectionInterface.SetActive(false);
            modificationWeaponNameText.text = uiCardWeaponCollection.weaponParameters.ItemId;
        }
        /// <summary>
        /// Same steps as the primary variant, targeting the armor body slot.
        /// </summary>
        public void OpenModificationInterfaceForBody()
        {
            currentWeaponCardEditorId = savedInventory.selectedBodyID;
            currentWeaponCardEditorInstanceId = savedInventory.selectedBodyInstanceID;
            currentWeaponCardEditorQuality = savedInventory.selectedBodyQuality;
            uiCardWeaponCollection.weaponParameters = PlayerInventoryRoom.instance.weaponParametersBody;
            uiCardWeaponCollection.LoadCards();
            ModificationInterface.SetActive(true);
            WeaponSelectionInterface.SetActive(false);
            modificationWeaponNameText.text = uiCardWeaponCollection.weaponParameters.ItemId;
        }
        /// <summary>
        /// Same steps as the primary variant, targeting the armor legs slot.
        /// </summary>
        public void OpenModificationInterfaceForLegs()
        {
            currentWeaponCardEditorId = savedInventory.selectedLegsID;
            currentWeaponCardEditorInstanceId = savedInventory.selectedLegsInstanceID;
            currentWeaponCardEditorQuality = savedInventory.selectedLegsQuality;
            uiCardWeaponCollection.weaponParameters = PlayerInventoryRoom.instance.weaponParametersLegs;
            uiCardWeaponCollection.LoadCards();
            ModificationInterface.SetActive(true);
            WeaponSelectionInterface.SetActive(false);
            modificationWeaponNameText.text = uiCardWeaponCollection.weaponParameters.ItemId;
        }
        /// <summary>
        /// Reassigns the room's weapons, reads the current picks from the character panel, packs
        /// each slot as "ID,instanceID,quality" and sends them; the save callback then reruns the
        /// loader with the stored strings.
        /// </summary>
        public void SaveInventory()
        {
            //just triggering save when the empty inventory is updated by updateLevel in character UI
            if (!weaponsBeenLoaded)
                return; 

            // Only the three weapon slots are cleared and reassigned here; the armor slots in the
            // room keep their objects.
            PlayerInventoryRoom.instance.weaponParametersPrimary = null;
            PlayerInventoryRoom.instance.weaponParametersSecondary = null;
            PlayerInventoryRoom.instance.weaponParametersMelee = null;

            // Matches by saved instance ID; an else-if chain, so an entry fills at most one weapon
            // slot, and a slot with no match stays null.
            foreach (WeaponParameters wP in weaponParameters)
            {
                if (wP.ItemInstanceId.Equals(savedInventory.selectedPrimaryInstanceID))
                {
                    PlayerInventoryRoom.instance.weaponParametersPrimary = wP;
                }
                else if (wP.ItemInstanceId.Equals(savedInventory.selectedSecondaryInstanceID))
                {
                    PlayerInventoryRoom.instance.weaponParametersSecondary = wP;
                }
                else if (wP.ItemInstanceId.Equals(savedInventory.selectedMeleeInstanceID))
                {
                    PlayerInventoryRoom.instance.weaponParametersMelee = wP;
                }
            }
            PlayerInventoryRoom.instance.WeaponChanged();

            // A slot whose card UI has no item keeps its previous saved selection rather than
            // being cleared. The character panel is brought up to the selection first, so a pick
            // made in the weapon selection is not overwritten by the panel's older one.
            characterInterface.UpdateInterface();
            if (characterInterface.weaponPrimaryCardUI.data.itemID != null)
            {
                savedInventory.selectedPrimaryID = characterInterface.weaponPrimaryCardUI.data.itemID;
                savedInventory.selectedPrimaryInstanceID = characterInterface.weaponPrimaryCardUI.data.itemInstanceID;
                savedInventory.selectedPrimaryQuality = characterInterface.weaponPrimaryCardUI.data.item_quality;
            }
            if (characterInterface.weaponSecondaryCardUI.data.itemID != null)
            {
                savedInventory.selectedSecondaryID = characterInterface.weaponSecondaryCardUI.data.itemID;
                savedInventory.selectedSecondaryInstanceID = characterInterface.weaponSecondaryCardUI.data.itemInstanceID;
                savedInventory.selectedSecondaryQuality = characterInterface.weaponSecondaryCardUI.data.item_quality;
            }
            if (characterInterface.weaponMeleeCardUI.data.itemID != null)
            {
                savedInventory.selectedMeleeID = characterInterface.weaponMeleeCardUI.data.itemID;
                savedInventory.selectedMeleeInstanceID = characterInterface.weaponMeleeCardUI.data.itemInstanceID;
                savedInventory.selectedMeleeQuality = characterInterface.weaponMeleeCardUI.data.item_quality;
            }
            if (characterInterface.weaponHeadCardUI.data.itemID != null)
            {
                savedInventory.selectedHeadID = characterInterface.weaponHeadCardUI.data.itemID;
                savedInventory.selectedHeadInstanceID = characterInterface.weaponHeadCardUI.data.itemInstanceID;
                savedInventory.selectedHeadQuality = characterInterface.weaponHeadCardUI.data.item_quality;
            }
            if (characterInterface.weaponBodyCardUI.data.itemID != null)
            {
                savedInventory.selectedBodyID = characterInterface.weaponBodyCardUI.data.itemID;
                savedInventory.selectedBodyInstanceID = characterInterface.weaponBodyCardUI.data.itemInstanceID;
                savedInventory.selectedBodyQuality = characterInterface.weaponBodyCardUI.data.item_quality;
            }
            if (characterInterface.weaponLegsCardUI.data.itemID != null)
            {
                savedInventory.selectedLegsID = characterInterface.weaponLegsCardUI.data.itemID;
                savedInventory.selectedLegsInstanceID = characterInterface.weaponLegsCardUI.data.itemInstanceID;
                savedInventory.selectedLegsQuality = characterInterface.weaponLegsCardUI.data.item_quality;
            }

            // Lets the party manager know that the character's stats changed, when one exists.
            if (PhotonGameManager.instance && PhotonGameManager.instance.partyManager)
                PhotonGameManager.instance.partyManager.CharacterStatsChanged();
            
            string primaryID, secondaryID, meleeID, headID, bodyID, legsID;
            // For ID A, instance X and quality 2 this gives "A,X,2"; a slot never set gives ",,0",
            // which the loader treats as empty and refills with a default.
            primaryID = savedInventory.selectedPrimaryID + "," + savedInventory.selectedPrimaryInstanceID + "," + savedInventory.selectedPrimaryQuality;
            secondaryID = savedInventory.selectedSecondaryID + "," + savedInventory.selectedSecondaryInstanceID + "," + savedInventory.selectedSecondaryQuality;
            meleeID = savedInventory.selectedMeleeID + "," + savedInventory.selectedMeleeInstanceID + "," + savedInventory.selectedMeleeQuality;
            headID = savedInventory.selectedHeadID + "," + savedInventory.selectedHeadInstanceID + "," + savedInventory.selectedHeadQuality;
            bodyID = savedInventory.selectedBodyID + "," + savedInventory.selectedBodyInstanceID + "," + savedInventory.selectedBodyQuality;
            legsID = savedInventory.selectedLegsID + "," + savedInventory.selectedLegsInstanceID + "," + savedInventory.selectedLegsQuality;

            Debug.Log("Saving selection: " + primaryID + " " + secondaryID + " " + meleeID + " " + headID + " " + bodyID + " " + legsID);
            PhotonGameManager.instance.ShowSyncUI(true);
            // WeaponsSavedToPlayfab is the callback and reloads the selection from the values
            // passed to it.
            PlayFabTesting.instance.SetPlayerChoosenWeapons(primaryID, secondaryID, meleeID, headID, bodyID, legsID, WeaponsSavedToPlayfab);

            //to get updated power level for  the last selected weapon
            if (PlayerInventoryRoom.instance.weaponParametersPrimary != null)
            {
                // Power level comes from the selection panel's card data for that slot, falling
                // back to 1 when the card has no data.
                if (weaponSelectionInterface.weaponPrimaryCardUI.data != null)
                {
                    PlayerInventoryRoom.instance.weaponParametersPrimary.powerLevel = weaponSelectionInterface.weaponPrimaryCardUI.data.item_level;
                }
                else
                {
                    PlayerInventoryRoom.instance.weaponParametersPrimary.powerLevel = 1;
                }
            }
            if (PlayerInventoryRoom.instance.weaponParametersSecondary != null)
            {
                if (weaponSelectionInterface.weaponSecondaryCardUI.data != null)
                {
                    PlayerInventoryRoom.instance.weaponParametersSecondary.powerLevel = weaponSelectionInterface.weaponSecondaryCardUI.data.item_level;
                }
                else
                {
                    PlayerInventoryRoom.instance.weaponParametersSecondary.powerLevel = 1;
                }
            }
            if (PlayerInventoryRoom.instance.weaponParametersMelee != null)
            {
                if (weaponSelectionInterface.weaponMeleeCardUI.data != null)
                {
                    PlayerInventoryRoom.instance.weaponParametersMelee.powerLevel = weaponSelectionInterface.weaponMeleeCardUI.data.item_level;
                }
                else
                {
                    PlayerInventoryRoom.instance.weaponParametersMelee.powerLevel = 1;
                }
            }
        }
        /// <summary>
        /// Hides the sync indicator and feeds the six saved strings back through the loader so the
        /// room and interfaces match what was stored.
        /// </summary>
        public void WeaponsSavedToPlayfab(string primaryWeapon, string secondaryWeapon, string meleeWeapon, string headArmor, string bodyArmor, string legsArmor)
        {
            PhotonGameManager.instance.ShowSyncUI(false);
            LoadSavedInventoryFromPlayFab(primaryWeapon, secondaryWeapon, meleeWeapon, headArmor, bodyArmor, legsArmor);
        }
        /// <summary>
        /// Opens the customisation panel and, when the selection panel has a primary weapon model,
        /// passes its Weapon component, slot index 0, the item ID and the stored colors; without a
        /// model the panel opens with nothing loaded.
        /// </summary>
        public void OpenCustomisationInterfaceForPrimary()
        {
            weaponCustomisationInterface.gameObject.SetActive(true);
            if (weaponSelectionInterface.primaryWeaponGameObject)
            {
                weaponCustomisationInterface.CustomizeWeapon(PlayerInventoryRoom.instance.weaponParametersPrimary.ItemInstanceId, weaponSelectionInterface.primaryWeaponGameObject.GetComponent<Weapon>() , 0, PlayerInventoryRoom.instance.weaponParametersPrimary.ItemId, PlayerInventoryRoom.instance.weaponParametersPrimary.colorsString);
            }
        }
        /// <summary>
        /// Same as the primary variant with slot index 1 and the secondary weapon model.
        /// </summary>
        public void OpenCustomisationInterfaceForSecondary()
        {
            weaponCustomisationInterface.gameObject.SetActive(true);
            if (weaponSelectionInterface.secondaryWeaponGameObject)
            {
                Renderer[] weaponMeshRenderer = weaponSelectionInterface.secondaryWeaponGameObject.GetComponent<Weapon>().weaponMeshRenderer;
                weaponCustomisationInterface.CustomizeWeapon(PlayerInventoryRoom.instance.weaponParametersSecondary.ItemInstanceId, weaponSelectionInterface.secondaryWeaponGameObject.GetComponent<Weapon>(), 1, PlayerInventoryRoom.instance.weaponParametersSecondary.ItemId , PlayerInventoryRoom.instance.weaponParametersSecondary.colorsString);
            }
        }
        /// <summary>
        /// Same as the primary variant with slot index 2 and the melee weapon model.
        /// </summary>
        public void OpenCustomisationInterfaceForMelee()
        {
            weaponCustomisationInterface.gameObject.SetActive(true);
            if (weaponSelectionInterface.meleeWeaponGameObject)
            {
                Renderer[] weaponMeshRenderer = weaponSelectionInterface.meleeWeaponGameObject.GetComponent<Weapon>().weaponMeshRenderer;
                weaponCustomisationInterface.CustomizeWeapon(PlayerInventoryRoom.instance.weaponParametersMelee.ItemInstanceId, weaponSelectionInterface.meleeWeaponGameObject.GetComponent<Weapon>(), 2, PlayerInventoryRoom.instance.weaponParametersMelee.ItemId, PlayerInventoryRoom.instance.weaponParametersMelee.colorsString);
            }
        }
        /// <summary>
        /// The head, body and legs variants customise the armor slot on the character view; they
        /// have no weapon object to pass.
        /// </summary>
        public void OpenCustomisationInterfaceForHead()
        {
            weaponCustomisationInterface.gameObject.SetActive(true);
            weaponCustomisationInterface.CustomizeWeapon(PlayerInventoryRoom.instance.weaponParametersHead.ItemInstanceId, null, 3, PlayerInventoryRoom.instance.weaponParametersHead.ItemId, PlayerInventoryRoom.instance.weaponParametersHead.colorsString);
        }
        /// <summary>
        /// Slot index 4, with the body armor's instance ID, item ID and colors.
        /// </summary>
        public void OpenCustomisationInterfaceForBody()
        {
            weaponCustomisationInterface.gameObject.SetActive(true);
            weaponCustomisationInterface.CustomizeWeapon(PlayerInventoryRoom.instance.weaponParametersBody.ItemInstanceId, null, 4, PlayerInventoryRoom.instance.weaponParametersBody.ItemId, PlayerInventoryRoom.instance.weaponParametersBody.colorsString);
        }
        /// <summary>
        /// Slot index 5, with the legs armor's instance ID, item ID and colors.
        /// </summary>
        public void OpenCustomisationInterfaceForLegs()
        {
            weaponCustomisationInterface.gameObject.SetActive(true);
            weaponCustomisationInterface.CustomizeWeapon(PlayerInventoryRoom.instance.weaponParametersLegs.ItemInstanceId, null, 5, PlayerInventoryRoom.instance.weaponParametersLegs.ItemId, PlayerInventoryRoom.instance.weaponParametersLegs.colorsString);
        }
    }
}
