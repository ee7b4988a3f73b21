/*
 * Drives an equipment screen with three weapon slots (primary, secondary, melee) and three armor
 * slots (head, body, legs). It reads the saved selection IDs from playerInventory, finds the
 * matching items in the inventory collection, fills the slot cards, spawns weapon prefabs on
 * showcase stands or moves them onto a character model, rebuilds the armor mesh, and computes a
 * power level from the weapon levels. Start must run first, because it creates the card data
 * objects that UpdateInterface and TryToSelectItem copy into. The Select* methods open a picker
 * and record the slot being chosen in currentSelection. TryToSelectItem then writes the pick into
 * savedInventory, saves it, and calls UpdateInterface to rebuild everything from that saved state.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace dalvinia
{
    public class UIWeaponSelectionInterface : MonoBehaviour
    {
        /// <summary>
        /// Holds savedInventory and itemCollection. The selected*ID and selected*InstanceID pairs
        /// in savedInventory decide what each slot shows, and UpdateInterface searches
        /// itemCollection to resolve them.
        /// </summary>
        public PlayerInventory playerInventory;
        public GameObject playerShowcaseObject;
        public UIInventoryItem weaponPrimaryCardUI;
        public UIInventoryItem weaponSecondaryCardUI;
        public UIInventoryItem weaponMeleeCardUI;
        /// <summary>
        /// Backing data for the three cards. Start makes each of these the data object of its card,
        /// so CopyData on them changes what the card shows after UpdateData.
        /// </summary>
        private InventoryItem weaponPrimaryItem;
        private InventoryItem weaponSecondaryItem;
        private InventoryItem weaponMeleeItem;
        public GameObject weaponSelectionPanel;
        public UIItemCollection itemCollectionUI;
        public Transform primaryWeaponShowcaseStandTransform;
        public Transform secondaryWeaponShowcaseStandTransform;
        public Transform meleeWeaponShowcaseStandTransform;
        /// <summary>
        /// Slot being chosen in the picker: 0 is primary, 1 is secondary and 2 is melee. The
        /// Select* methods set it, and FixUnselected and TryToSelectItem read it. With any other
        /// value, TryToSelectItem only refreshes the interface.
        /// </summary>
        public int currentSelection = 0;
        public CharacterWeapons characterShowcaseWeapons;
        /// <summary>
        /// When true, spawned weapons are moved off their stands onto the character's hand and
        /// holster transforms. When false, they stay on the stands.
        /// </summary>
        public bool displayOnCharacter;
        /// <summary>
        /// Holds the last weapon UpdateInterface instantiated for each slot. UpdateCharacterDisplay
        /// reparents these objects, and ClearCharacterDisplay tests them to decide whether a slot
        /// had a weapon.
        /// </summary>
        [HideInInspector]
        public GameObject primaryWeaponGameObject;
        [HideInInspector]
        public GameObject secondaryWeaponGameObject;
        [HideInInspector]
        public GameObject meleeWeaponGameObject;
        public GameObject weaponSelectionObject;
        /// <summary>
        /// Receives the three armor skinned meshes (head at index 0, body at 1, legs at 2) and
        /// their colors before they are combined.
        /// </summary>
        public CharacterSkinnedMeshItem characterSkinnedMeshItem;
        public TextMeshProUGUI powerLevelText;
        /// <summary>
        /// Keeps the separate weaponSelectionObject active only while this component is enabled.
        /// </summary>
        public void OnEnable()
        {
            if (weaponSelectionObject)
                weaponSelectionObject.SetActive(true);
        }
        public void OnDisable()
        {
            if (weaponSelectionObject)
                weaponSelectionObject.SetActive(false);
        }
        // Start is called before the first frame update
        void Start()
        {
            // Each card gets its own fresh item, so later CopyData calls fill the card in place.
            // The item types are set here so an empty card already carries its slot type.
            weaponPrimaryItem = new InventoryItem();
            weaponSecondaryItem = new InventoryItem();
            weaponMeleeItem = new InventoryItem();
            weaponPrimaryCardUI.data = weaponPrimaryItem;
            weaponSecondaryCardUI.data = weaponSecondaryItem;
            weaponMeleeCardUI.data = weaponMeleeItem;
            weaponPrimaryCardUI.data.itemType = EInventoryItemType.weapon_primary;
            weaponSecondaryCardUI.data.itemType = EInventoryItemType.weapon_secondary;
            weaponMeleeCardUI.data.itemType = EInventoryItemType.weapon_melee;
            // One entry per armor piece; UpdateInterface fills indices 0 to 2.
            characterSkinnedMeshItem.meshSources = new SkinnedMeshRenderer[3];
        }
        /// <summary>
        /// Switching between stand and character display needs a full rebuild, because
        /// UpdateInterface is what clears the old placement and spawns fresh weapons.
        /// </summary>
        public void ChangeDisplayType(bool onCharacter)
        {
            displayOnCharacter = onCharacter;
            UpdateInterface();
        }
        /// <summary>
        /// Does nothing unless displayOnCharacter is set. Each existing weapon is parented to its
        /// character slot with zero local position and rotation, so it sits exactly at the attach
        /// point. Only the primary becomes the character's currentWeapon.
        /// </summary>
        public void UpdateCharacterDisplay()
        {
            if (!displayOnCharacter) return;
            if (primaryWeaponGameObject)
            {
                primaryWeaponGameObject.transform.SetParent(characterShowcaseWeapons.mainHandWeaponTransform);
                primaryWeaponGameObject.transform.localRotation = Quaternion.identity;
                primaryWeaponGameObject.transform.localPosition = Vector3.zero;
                characterShowcaseWeapons.currentWeapon = primaryWeaponGameObject.GetComponent<Weapon>();
            }

            if (secondaryWeaponGameObject)
            {
                secondaryWeaponGameObject.transform.SetParent(characterShowcaseWeapons.offHandWeaponHolsterTransform);
                secondaryWeaponGameObject.transform.localRotation = Quaternion.identity;
                secondaryWeaponGameObject.transform.localPosition = Vector3.zero;
            }
            if (meleeWeaponGameObject)
            {
                meleeWeaponGameObject.transform.SetParent(characterShowcaseWeapons.meleeWeaponHolsterTransform);
                meleeWeaponGameObject.transform.localRotation = Quaternion.identity;
                meleeWeaponGameObject.transform.localPosition = Vector3.zero;
            }

            // Turning the showcase object off and on again makes Unity call OnDisable and OnEnable
            // on its components, so their enable-time code runs again with the new weapons
            // attached.
            playerShowcaseObject.SetActive(false);
            playerShowcaseObject.SetActive(true);
        }
        /// <summary>
        /// Does nothing unless displayOnCharacter is set. For each slot that had a weapon, it
        /// destroys every child of the matching character transform. Destroy is deferred to the end
        /// of the frame, so iterating the children while destroying them still visits them all.
        /// </summary>
        public void ClearCharacterDisplay()
        {
            if (!displayOnCharacter) return;
            if (primaryWeaponGameObject)
            {
                foreach (Transform child in characterShowcaseWeapons.mainHandWeaponTransform)
                    GameObject.Destroy(child.gameObject);
            }
            if (secondaryWeaponGameObject)
            {
                foreach (Transform child in characterShowcaseWeapons.offHandWeaponHolsterTransform)
                    GameObject.Destroy(child.gameObject);
            }
            if (meleeWeaponGameObject)
            {
                foreach (Transform child in characterShowcaseWeapons.meleeWeaponHolsterTransform)
                    GameObject.Destroy(child.gameObject);
            }
        }
        /// <summary>
        /// Rebuilds the whole screen from savedInventory. A slot resolves only when both itemID and
        /// itemInstanceID match, so two copies of the same weapon are told apart. A selection whose
        /// item is no longer in the collection gets its saved ID blanked in memory only, because
        /// this method never calls SaveInventory.
        /// </summary>
        public void UpdateInterface()
        {
            // Reset before each slot. It stays false both when the saved ID is empty and when no
            // inventory item matches.
            bool found = false;
            ClearCharacterDisplay();

            Debug.Log("UpdateInterface, weapons saved : " + playerInventory.savedInventory.selectedPrimaryID + " " + playerInventory.savedInventory.selectedSecondaryID + " " + playerInventory.savedInventory.selectedMeleeID);

            // Levels stay 0 for empty or unresolved slots and feed the power-level formula at the
            // end.
            int primaryLevel = 0;
            int secondaryLevel = 0;
            int meleeLevel = 0;
            // primary weapon
            if (playerInventory.savedInventory.selectedPrimaryID.Length > 0)
            {
                foreach (InventoryItem item in playerInventory.itemCollection.items)
                {
                    if (item.itemID == playerInventory.savedInventory.selectedPrimaryID && item.itemInstanceID == playerInventory.savedInventory.selectedPrimaryInstanceID)
                    {
                        // itemType is set again after the copy, so the card keeps its slot type
                        // whatever type the copied item holds.
                        weaponPrimaryCardUI.data.CopyData(item);
                        weaponPrimaryCardUI.UpdateData();
                        weaponPrimaryCardUI.gameObject.SetActive(true);
                        weaponPrimaryCardUI.data.itemType = EInventoryItemType.weapon_primary;
                        primaryLevel = weaponPrimaryCardUI.data.item_level;

                        // The stand is optional. Without one, no prefab is spawned and
                        // primaryWeaponGameObject keeps whatever it held before.
                        if (primaryWeaponShowcaseStandTransform)
                        {
                            // Looks for the prefab whose weaponID equals the item ID. Old stand
                            // children are removed only once a match exists, so an ID missing from
                            // the database leaves the stand as it was.
                            foreach (WeaponNamePair weaponData in PlayerInventoryRoom.instance.weaponDatabase.weapons)
                            {
                                if (weaponData.weaponID.Equals(item.itemID))
                                {
                                    foreach (Transform child in primaryWeaponShowcaseStandTransform)
                                        GameObject.Destroy(child.gameObject);

                                    primaryWeaponGameObject = Instantiate(weaponData.weaponPrefab.gameObject, primaryWeaponShowcaseStandTransform);
                                    primaryWeaponGameObject.GetComponent<Weapon>().colorsString = item.itemColorsData;
                                    primaryWeaponGameObject.GetComponent<Weapon>().ApplyColors();
                                    PlayerInventoryRoom.instance.weaponParametersPrimary.colorsString = item.itemColorsData;
                                    break;
                                }
                            }
                        }
                        found = true;
                        break;
                    }
                }
            }
            // Only the ID is blanked and the instance ID is kept. With an empty ID, the Length
            // check skips this slot on later calls.
            if (!found)
            {
                playerInventory.savedInventory.selectedPrimaryID = string.Empty;
            }


            // secondary weapon
            found = false;
            // Same lookup as the primary slot, writing to the secondary card, stand and
            // parameters.
            if (playerInventory.savedInventory.selectedSecondaryID.Length > 0)
            {
                foreach (InventoryItem item in playerInventory.itemCollection.items)
                {
                    if (item.itemID == playerInventory.savedInventory.selectedSecondaryID && item.itemInstanceID == playerInventory.savedInventory.selectedSecondaryInstanceID)
                    {
                        weaponSecondaryCardUI.data.CopyData(item);
                        weaponSecondaryCardUI.UpdateData();
                        weaponSecondaryCardUI.gameObject.SetActive(true);
                        weaponSecondaryCardUI.data.itemType = EInventoryItemType.weapon_secondary;
                        secondaryLevel = weaponSecondaryCardUI.data.item_level;

                        if (secondaryWeaponShowcaseStandTransform)
                        {
                            foreach (WeaponNamePair weaponData in PlayerInventoryRoom.instance.weaponDatabase.weapons)
                            {
                                if (weaponData.weaponID.Equals(item.itemID))
                                {
                                    foreach (Transform child in secondaryWeaponShowcaseStandTransform)
                                        GameObject.Destroy(child.gameObject);

                                    secondaryWeaponGameObject = Instantiate(weaponData.weaponPrefab.gameObject, secondaryWeaponShowcaseStandTransform);
                                    secondaryWeaponGameObject.GetComponent<Weapon>().colorsString = item.itemColorsData;
                                    secondaryWeaponGameObject.GetComponent<Weapon>().ApplyColors();
                                    PlayerInventoryRoom.instance.weaponParametersSecondary.colorsString = item.itemColorsData;
                                    break;
                                }
                            }
                        }


                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                playerInventory.savedInventory.selectedSecondaryID = string.Empty;
            }


            // melee weapon
            found = false;
            // Same lookup again for the melee card, stand and parameters.
            if (playerInventory.savedInventory.selectedMeleeID.Length > 0)
            {
                foreach (InventoryItem item in playerInventory.itemCollection.items)
                {
                    if (item.itemID == playerInventory.savedInventory.selectedMeleeID && item.itemInstanceID == playerInventory.savedInventory.selectedMeleeInstanceID)
                    {
                        weaponMeleeCardUI.data.CopyData(item);
                        weaponMeleeCardUI.UpdateData();
                        weaponMeleeCardUI.gameObject.SetActive(true);
                        weaponMeleeCardUI.data.itemType = EInventoryItemType.weapon_melee;
                        meleeLevel = weaponMeleeCardUI.data.item_level;

                        if (meleeWeaponShowcaseStandTransform)
                        {
                            foreach (WeaponNamePair weaponData in PlayerInventoryRoom.instance.weaponDatabase.weapons)
                            {
                                if (weaponData.weaponID.Equals(item.itemID))
                                {
                                    foreach (Transform child in meleeWeaponShowcaseStandTransform)
                                        GameObject.Destroy(child.gameObject);

                                    meleeWeaponGameObject = Instantiate(weaponData.weaponPrefab.gameObject, meleeWeaponShowcaseStandTransform);
                                    meleeWeaponGameObject.GetComponent<Weapon>().colorsString = item.itemColorsData;
                                    meleeWeaponGameObject.GetComponent<Weapon>().ApplyColors();
                                    PlayerInventoryRoom.instance.weaponParametersMelee.colorsString = item.itemColorsData;
                                    break;
                                }
                            }
                        }
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                playerInventory.savedInventory.selectedMeleeID = string.Empty;
            }

            // head armor
            characterSkinnedMeshItem.NewColors(9);
            found = false;
            // The three armor slots below call SetColorsFrom with starts 0, 3 and 6 and a count of
            // 3 each, giving three separate blocks that together match the NewColors(9) call
            // above.
            if (playerInventory.savedInventory.selectedHeadID.Length > 0)
            {
                foreach (InventoryItem item in playerInventory.itemCollection.items)
                {
                    if (item.itemID == playerInventory.savedInventory.selectedHeadID && item.itemInstanceID == playerInventory.savedInventory.selectedHeadInstanceID)
                    {
                        // Armor IDs are checked against armorDatabase. The mesh itself comes from
                        // weaponParametersHead, not from the database entry.
                        foreach (WeaponNamePair weaponData in PlayerInventoryRoom.instance.armorDatabase.weapons)
                        {
                            if (weaponData.weaponID.Equals(item.itemID))
                            {
                                PlayerInventoryRoom.instance.weaponParametersHead.colorsString = item.itemColorsData;

                                characterSkinnedMeshItem.meshSources[0] = PlayerInventoryRoom.instance.weaponParametersHead.skinnedMeshRenderer;
                                // Start 0 and count 3 for the head; body and legs pass starts 3
                                // and 6.
                                characterSkinnedMeshItem.SetColorsFrom(item.itemColorsData, 0, 3);

                                break;
                            }
                        }
                        // found is set even when the armor database has no entry for the ID, so
                        // the saved ID is kept in that case. The weapon slots behave the same way.
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                playerInventory.savedInventory.selectedHeadID = string.Empty;
            }


            // body armor
            found = false;
            // Body armor follows the head pattern, using meshSources index 1 and color start 3.
            if (playerInventory.savedInventory.selectedBodyID.Length > 0)
            {
                foreach (InventoryItem item in playerInventory.itemCollection.items)
                {
                    if (item.itemID == playerInventory.savedInventory.selectedBodyID && item.itemInstanceID == playerInventory.savedInventory.selectedBodyInstanceID)
                    {
                        foreach (WeaponNamePair weaponData in PlayerInventoryRoom.instance.armorDatabase.weapons)
                        {
                            if (weaponData.weaponID.Equals(item.itemID))
                            {
                                PlayerInventoryRoom.instance.weaponParametersBody.colorsString = item.itemColorsData;
                                characterSkinnedMeshItem.meshSources[1] = PlayerInventoryRoom.instance.weaponParametersBody.skinnedMeshRenderer;
                                characterSkinnedMeshItem.SetColorsFrom(item.itemColorsData, 3, 3);
                                break;
                            }
                        }
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                playerInventory.savedInventory.selectedBodyID = string.Empty;
            }
            

            // legs armor
            found = false;
            // Legs armor uses meshSources index 2 and color start 6.
            if (playerInventory.savedInventory.selectedLegsID.Length > 0)
            {
                foreach (InventoryItem item in playerInventory.itemCollection.items)
                {
                    if (item.itemID == playerInventory.savedInventory.selectedLegsID && item.itemInstanceID == playerInventory.savedInventory.selectedLegsInstanceID)
                    {
                        foreach (WeaponNamePair weaponData in PlayerInventoryRoom.instance.armorDatabase.weapons)
                        {
                            if (weaponData.weaponID.Equals(item.itemID))
                            {
                                PlayerInventoryRoom.instance.weaponParametersLegs.colorsString = item.itemColorsData;
                                characterSkinnedMeshItem.meshSources[2] = PlayerInventoryRoom.instance.weaponParametersLegs.skinnedMeshRenderer;
                                characterSkinnedMeshItem.SetColorsFrom(item.itemColorsData, 6, 3);
                                break;
                            }
                        }
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                playerInventory.savedInventory.selectedLegsID = string.Empty;
            }

            // Combines whatever meshSources hold. A slot not resolved on this call keeps the
            // renderer assigned on an earlier call, or null if it never had one.
            characterSkinnedMeshItem.SkinSpawnAndCombine();
            // Runs after the weapons are spawned on the stands, so it can move them onto the
            // character.
            UpdateCharacterDisplay();

            // The power level is half the sum of two levels, rounded down by integer division.
            // When primary is strictly highest, it pairs with the lower of the other two: primary
            // 10, secondary 4, melee 6 gives (10+4)/2 = 7. Otherwise the higher of secondary and
            // melee pairs with the lowest of all three: primary 5, secondary 8, melee 3 gives
            // (8+3)/2 = 5.
            if (primaryLevel > meleeLevel && primaryLevel > secondaryLevel)
            {
                if (secondaryLevel <= meleeLevel)
                {
                    playerInventory.powerLevel = (primaryLevel + secondaryLevel) / 2;
                }
                else
                {
                    playerInventory.powerLevel = (primaryLevel + meleeLevel) / 2;
                }
            }
            else
            {
                playerInventory.powerLevel = (Math.Max(meleeLevel, secondaryLevel) + Math.Min(primaryLevel, Math.Min(meleeLevel, secondaryLevel))) / 2;
            }
            
            // The value is mirrored to the room and shown as text.
            PlayerInventoryRoom.instance.powerLevel = playerInventory.powerLevel;
            powerLevelText.text = playerInventory.powerLevel.ToString();
        }

        /// <summary>
        /// Opens the picker for the primary slot with nothing preselected and the list reloaded and
        /// filtered to primary weapons. TryToSelectItem applies the choice later.
        /// </summary>
        public void SelectPrimaryWeapon()
        {

            currentSelection = 0;
            weaponSelectionPanel.SetActive(true);
            itemCollectionUI.selectedItems.Clear();
            itemCollectionUI.LoadItems();
            itemCollectionUI.SetFilterWeaponsPrimary();
        }

        /// <summary>
        /// Same as SelectPrimaryWeapon, but for slot 1 with the secondary filter.
        /// </summary>
        public void SelectSecondaryWeapon()
        {

            currentSelection = 1;
            weaponSelectionPanel.SetActive(true);
            itemCollectionUI.selectedItems.Clear();
            itemCollectionUI.LoadItems();
            itemCollectionUI.SetFilterWeaponsSecondary();
        }

        /// <summary>
        /// Same as SelectPrimaryWeapon, but for slot 2 with the melee filter.
        /// </summary>
        public void SelectMeleeWeapon()
        {
            currentSelection = 2;
            weaponSelectionPanel.SetActive(true);
            itemCollectionUI.selectedItems.Clear();
            itemCollectionUI.LoadItems();
            itemCollectionUI.SetFilterWeaponsMelee();
        }
        /// <summary>
        /// If the picker was confirmed with nothing selected, selects the first itemsUI entry whose
        /// type matches currentSelection, skipping null cards and cards without data. If no entry
        /// matches, selectedItems stays empty and TryToSelectItem empties the slot.
        /// </summary>
        public void FixUnselected()
        {
            if (currentSelection == 0 && itemCollectionUI.selectedItems.Count == 0)
            {
                foreach (UIInventoryItem item in itemCollectionUI.itemsUI)
                {
                    if (item != null && item.data != null && item.data.itemType == EInventoryItemType.weapon_primary)
                    {
                        itemCollectionUI.selectedItems.Clear();
                        itemCollectionUI.selectedItems.Add(item);
                        break;
                    }
                }
            }
            else if (currentSelection == 1 && itemCollectionUI.selectedItems.Count == 0)
            {
                foreach (UIInventoryItem item in itemCollectionUI.itemsUI)
                {
                    if (item != null && item.data != null && item.data.itemType == EInventoryItemType.weapon_secondary)
                    {
                        itemCollectionUI.selectedItems.Clear();
                        itemCollectionUI.selectedItems.Add(item);
                        break;
                    }
                }
            }
            else if (currentSelection == 2 && itemCollectionUI.selectedItems.Count == 0)
            {
                foreach (UIInventoryItem item in itemCollectionUI.itemsUI)
                {
                    if (item != null && item.data != null && item.data.itemType == EInventoryItemType.weapon_melee)
                    {
                        itemCollectionUI.selectedItems.Clear();
                        itemCollectionUI.selectedItems.Add(item);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Applies the picker result to the slot in currentSelection, saves the inventory, and
        /// finishes with UpdateInterface, which rebuilds the cards, stands and power level from the
        /// saved IDs.
        /// </summary>
        public void TryToSelectItem()
        {
            FixUnselected();
            if (currentSelection == 0) // primary weapon
            {
                if (itemCollectionUI.selectedItems.Count > 0)
                {
                    // Start made weaponPrimaryItem the card's data, so UpdateData shows this copy.
                    weaponPrimaryItem.CopyData(itemCollectionUI.selectedItems[0].data);
                    weaponPrimaryCardUI.gameObject.SetActive(true);
                    weaponPrimaryCardUI.UpdateData();

                    // Only clears the stand here. The primary prefab is spawned by the
                    // UpdateInterface call at the end.
                    if (primaryWeaponShowcaseStandTransform)
                    {
                        foreach (WeaponNamePair weaponData in PlayerInventoryRoom.instance.weaponDatabase.weapons)
                        {
                            if (weaponData.weaponID.Equals(itemCollectionUI.selectedItems[0].data.itemID))
                            {
                                foreach (Transform child in primaryWeaponShowcaseStandTransform)
                                    GameObject.Destroy(child.gameObject);

                                break;
                            }
                        }
                    }

                    // ID and instance ID together identify the item when UpdateInterface resolves
                    // it later; the quality is saved alongside them.
                    playerInventory.savedInventory.selectedPrimaryID = itemCollectionUI.selectedItems[0].data.itemID;
                    playerInventory.savedInventory.selectedPrimaryInstanceID = itemCollectionUI.selectedItems[0].data.itemInstanceID;
                    playerInventory.savedInventory.selectedPrimaryQuality = itemCollectionUI.selectedItems[0].data.item_quality;
                    playerInventory.SaveInventory();
                }
                else
                {
                    // Nothing is selected, so the slot is emptied, the card hidden, and the saved
                    // selection reset and saved.
                    foreach (Transform child in primaryWeaponShowcaseStandTransform)
                        GameObject.Destroy(child.gameObject);

                    weaponPrimaryItem.Clear();
                    weaponPrimaryCardUI.gameObject.SetActive(false);
                    playerInventory.savedInventory.selectedPrimaryID = string.Empty;
                    playerInventory.savedInventory.selectedPrimaryInstanceID = string.Empty;
                    playerInventory.savedInventory.selectedPrimaryQuality = 0;
                    playerInventory.SaveInventory();
                }
            }
            else if (currentSelection == 1) // secondary weapon
            {
                // The secondary slot also requires the first selected card to be non-null.
                if (itemCollectionUI.selectedItems.Count > 0 && itemCollectionUI.selectedItems[0]!=null)
                {
                    weaponSecondaryItem.CopyData(itemCollectionUI.selectedItems[0].data);
                    weaponSecondaryCardUI.gameObject.SetActive(true);
                    weaponSecondaryCardUI.UpdateData();

                    if (secondaryWeaponShowcaseStandTransform)
                    {
                        foreach (WeaponNamePair weaponData in PlayerInventoryRoom.instance.weaponDatabase.weapons)
                        {
                            if (weaponData.weaponID.Equals(itemCollectionUI.selectedItems[0].data.itemID))
                            {
                                foreach (Transform child in secondaryWeaponShowcaseStandTransform)
                                    GameObject.Destroy(child.gameObject);

                                // A prefab is spawned right away. The closing UpdateInterface can
                                // replace it when it resolves the saved selection and rebuilds the
                                // stand.
                                GameObject newObject = Instantiate(weaponData.weaponPrefab.gameObject, secondaryWeaponShowcaseStandTransform);
                                newObject.GetComponent<Weapon>().colorsString = itemCollectionUI.selectedItems[0].data.itemColorsData;
                                newObject.GetComponent<Weapon>().ApplyColors();
                                break;
                            }
                        }
                    }

                    playerInventory.savedInventory.selectedSecondaryID = itemCollectionUI.selectedItems[0].data.itemID;
                    playerInventory.savedInventory.selectedSecondaryQuality = itemCollectionUI.selectedItems[0].data.item_quality;
                    playerInventory.savedInventory.selectedSecondaryInstanceID = itemCollectionUI.selectedItems[0].data.itemInstanceID;
                    playerInventory.SaveInventory();
                }
                else
                {
                    foreach (Transform child in secondaryWeaponShowcaseStandTransform)
                        GameObject.Destroy(child.gameObject);

                    weaponSecondaryItem.Clear();
                    weaponSecondaryCardUI.gameObject.SetActive(false);
                    playerInventory.savedInventory.selectedSecondaryID = string.Empty;
                    playerInventory.savedInventory.selectedSecondaryQuality = 0;
                    playerInventory.savedInventory.selectedSecondaryInstanceID = string.Empty;
                    playerInventory.SaveInventory();
                }
            }
            else if (currentSelection == 2) // melee weapon
            {
                if (itemCollectionUI.selectedItems.Count > 0)
                {
                    weaponMeleeItem.CopyData(itemCollectionUI.selectedItems[0].data);
                    weaponMeleeCardUI.gameObject.SetActive(true);
                    weaponMeleeCardUI.UpdateData();

                    if (meleeWeaponShowcaseStandTransform)
                    {
                        foreach (WeaponNamePair weaponData in PlayerInventoryRoom.instance.weaponDatabase.weapons)
                        {
                            if (weaponData.weaponID.Equals(itemCollectionUI.selectedItems[0].data.itemID))
                            {
                                foreach (Transform child in meleeWeaponShowcaseStandTransform)
                                    GameObject.Destroy(child.gameObject);

                                GameObject newObject = Instantiate(weaponData.weaponPrefab.gameObject, meleeWeaponShowcaseStandTransform);
                                newObject.GetComponent<Weapon>().colorsString = itemCollectionUI.selectedItems[0].data.itemColorsData;
                                newObject.GetComponent<Weapon>().ApplyColors();
                                break;
                            }
                        }
                    }

                    // Saves the melee ID, quality and instance ID in the same way as the other two
                    // slots.
                    playerInventory.savedInventory.selectedMeleeID = itemCollectionUI.selectedItems[0].data.itemID;
                    playerInventory.savedInventory.selectedMeleeQuality = itemCollectionUI.selectedItems[0].data.item_quality;
                    playerInventory.savedInventory.selectedMeleeInstanceID = itemCollectionUI.selectedItems[0].data.itemInstanceID;
                    playerInventory.SaveInventory();
                }
                else
                {
                    weaponMeleeItem.Clear();
                    weaponMeleeCardUI.gameObject.SetActive(false);
                    playerInventory.savedInventory.selectedMeleeID = string.Empty;
                    playerInventory.savedInventory.selectedMeleeQuality = 0;
                    playerInventory.savedInventory.selectedMeleeInstanceID = string.Empty;
                    playerInventory.SaveInventory();
                }
            }
            // Rebuilds from the saved state so the cards, stands, character and power level all
            // reflect the new choice.
            UpdateInterface();
        }
    }
}
