/*
 * Keeps one persistent holder for the player's equipped item state: six WeaponParameters slots
 * (three weapons, three armour pieces), the weapon and armour databases, and links to inventory
 * and colour data. WeaponChanged looks up each slot's ItemId in the databases, copies the matching
 * prefab or skinned mesh into the slot and has the slot recheck its cards. It then raises the
 * static weaponChanged delegate so that listeners can refresh. Other scripts reach it through the
 * static instance.
 */
using UnityEngine;
using PlayFab;
using PlayFab.Json;
using TMPro;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Concurrent;
using UnitySampleAssets.CrossPlatformInput;
using Newtonsoft.Json.Utilities;

namespace dalvinia
{
    public class PlayerInventoryRoom : MonoBehaviour
    {
        public static PlayerInventoryRoom instance;
        public WeaponDatabase weaponDatabase;
        public WeaponDatabase armorDatabase;
        public WeaponParameters weaponParametersPrimary;
        public WeaponParameters weaponParametersSecondary;
        public WeaponParameters weaponParametersMelee;
        public WeaponParameters weaponParametersHead;
        public WeaponParameters weaponParametersBody;
        public WeaponParameters weaponParametersLegs;
        public string characterColors;

        public delegate void OnDataUpdateDelegate();
        /// <summary>
        /// Static, so subscribers outlive any single instance; it is raised at the end of
        /// WeaponChanged, after every slot has been updated.
        /// </summary>
        public static OnDataUpdateDelegate weaponChanged;

        void Awake()
        {
            // The first instance claims the static field, and its GameObject survives scene loads.
            // Any later instance removes only this component, so the GameObject it sits on
            // remains.
            if (!instance)
            {
                instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(this);
            }
        }

        public void WeaponChanged()
        {
            // Null database entries are skipped. Because of the else-if chain, one entry fills at
            // most one weapon slot, checked in the order primary, secondary, melee. A slot with an
            // empty ItemId never matches; matching uses ordinal, case-sensitive string equality.
            foreach (WeaponNamePair weapon in weaponDatabase.weapons)
            {
                if (weapon == null)
                {
                    continue;
                }
                if (weaponParametersPrimary != null && weaponParametersPrimary.ItemId.Length > 0 && weaponParametersPrimary.ItemId.Equals(weapon.weaponID))
                {
                    weaponParametersPrimary.weaponPrefab = weapon.weaponPrefab;
                    weaponParametersPrimary.CheckCards();
                }
                else if (weaponParametersSecondary != null && weaponParametersSecondary.ItemId.Length > 0 && weaponParametersSecondary.ItemId.Equals(weapon.weaponID))
                {
                    weaponParametersSecondary.weaponPrefab = weapon.weaponPrefab;
                    weaponParametersSecondary.CheckCards();
                }
                else if (weaponParametersMelee != null && weaponParametersMelee.ItemId.Length > 0 && weaponParametersMelee.ItemId.Equals(weapon.weaponID))
                {
                    weaponParametersMelee.weaponPrefab = weapon.weaponPrefab;
                    weaponParametersMelee.CheckCards();
                }
            }
            // Armour follows the same pattern but copies the entry's skinned mesh renderer instead
            // of a prefab, into head, body or legs.
            foreach (WeaponNamePair armor in armorDatabase.weapons)
            {
                if (armor == null)
                {
                    continue;
                }
                if (weaponParametersHead != null && weaponParametersHead.ItemId.Length > 0 && weaponParametersHead.ItemId.Equals(armor.weaponID))
                {
                    weaponParametersHead.skinnedMeshRenderer = armor.skinnedMeshRenderer;
                    weaponParametersHead.CheckCards();
                }
                else if (weaponParametersBody != null && weaponParametersBody.ItemId.Length > 0 && weaponParametersBody.ItemId.Equals(armor.weaponID))
                {
                    weaponParametersBody.skinnedMeshRenderer = armor.skinnedMeshRenderer;
                    weaponParametersBody.CheckCards();
                }
                else if (weaponParametersLegs != null && weaponParametersLegs.ItemId.Length > 0 && weaponParametersLegs.ItemId.Equals(armor.weaponID))
                {
                    weaponParametersLegs.skinnedMeshRenderer = armor.skinnedMeshRenderer;
                    weaponParametersLegs.CheckCards();
                }
            }
            // Invoked only when at least one listener is attached; a null delegate means there are
            // none.
            if (weaponChanged != null)
            {
                weaponChanged.Invoke();
            }
        }

        public PlayerInventory playerInventory;

        public int powerLevel;

        public ColorPalletesDatabase colorsPallete;

        public void FixParameters()
        {
            // Asks the linked PlayerInventory to reload from PlayFab, passing an empty string for
            // every argument; playerInventory must be assigned.
            playerInventory.LoadSavedInventoryFromPlayFab(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Returns the first armour entry with this id, or null when none matches. An entry that is
        /// null itself is skipped here, as in WeaponChanged.
        /// </summary>
        public WeaponNamePair GetArmorData(string id)
        {
            foreach (WeaponNamePair armor in armorDatabase.weapons)
            {
                // Ordinal, case-sensitive comparison; a null id matches nothing, so the result is
                // null.
                if (armor != null && armor.weaponID.Equals(id))
                {
                    return armor;
                }
            }
            return null;
        }
    }
}
