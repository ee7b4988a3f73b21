/*
 * Keeps the weapon HUD in step with the local player. Init finds that player's CharacterFight
 * through GameRoomManager and subscribes to its weapon swaps. UpdateWeaponStats copies the three
 * inventory weapon sprites into the hand images and sets the interface animator's WeaponType from
 * the current weapon. Init is registered on local player changes and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dalvinia
{
    public class PlayerWeaponStats : MonoBehaviour
    {
        public CharacterFight characterFight;
        public CharacterWeapons characterWeapons;

        public Animator interfaceAnimator;

        public Image imageMainHand;
        public Image imageOffHand;
        public Image imageMeleeHand;

        void Start()
        {
            Init();
            UpdateWeaponStats();
        }

        void Init()
        {
            // Re-runs on every local player change so the icons follow the new player; the handler
            // is kept registered only once.
            GameRoomManager.instance.delegateLocalPlayerChanged -= Init;
            GameRoomManager.instance.delegateLocalPlayerChanged += Init;
            // With no local player yet, only the subscription is made; the fields are filled when
            // the player-changed event fires.
            if (!GameRoomManager.instance.localPlayerObject) return;

            characterFight = GameRoomManager.instance.localPlayerObject.GetComponent<CharacterFight>();
            if (characterFight)
            {
                characterWeapons = characterFight.characterWeapons;
                // Also kept subscribed only once, however often Init runs.
                characterFight.weaponSwapped -= UpdateWeaponStats;
                characterFight.weaponSwapped += UpdateWeaponStats;
            }
            else
                Debug.LogError("Cannot find local player CharacterFight");
        }

        void OnDestroy()
        {
            if (GameRoomManager.instance != null)
                GameRoomManager.instance.delegateLocalPlayerChanged -= Init;
        }

        public void SwitchWeapon()
        {
            GameRoomManager.instance.TouchSwapWeapon();
            // The HUD is refreshed directly after the swap request, independently of the
            // weaponSwapped subscription.
            UpdateWeaponStats();
        }

        public void UpdateWeaponStats()
        {
            // A missing CharacterFight triggers Init again, so an update made before the local
            // player existed can still succeed once it does.
            if (!characterFight) Init();
            if (!PlayerInventoryRoom.instance || !characterFight)
            {
                Debug.LogError("No PlayerInventory to UpdateWeaponStats");
                return;
            }
            
            // Update sprites
            if (imageMainHand) imageMainHand.sprite = PlayerInventoryRoom.instance.weaponParametersPrimary.weaponSprite;
            if (imageOffHand) imageOffHand.sprite = PlayerInventoryRoom.instance.weaponParametersSecondary.weaponSprite;
            if (imageMeleeHand) imageMeleeHand.sprite = PlayerInventoryRoom.instance.weaponParametersMelee.weaponSprite;

            // Update weapon animation
            if (characterWeapons.currentWeapon.weaponType == EBaseWeaponStatsWeaponType.rifle)
            {
                // Rifle maps to 0, pistol to 1 and every other weapon type to 2; a pistol, for
                // example, sets WeaponType to 1.
                interfaceAnimator.SetInteger("WeaponType", 0);
            }
            else if (characterWeapons.currentWeapon.weaponType == EBaseWeaponStatsWeaponType.pistol)
            {
                interfaceAnimator.SetInteger("WeaponType", 1);
            }
            else
            {
                interfaceAnimator.SetInteger("WeaponType", 2);
            }
        }

    }
}
