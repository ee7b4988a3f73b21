/*
 * Manages a character's three weapon slots (main hand, off hand and melee). It spawns each weapon
 * and its holster model from prefabs, switches which one is drawn, and relays animation events and
 * input to the drawn weapon. LoadWeapons rebuilds all slots, choosing prefabs from the owner's
 * player stats for remote Photon players, then starts stat loading and draws the main hand weapon.
 * For the local owner, a coroutine waits for the level generator, applies inventory stats with
 * power scaling, and sets statsLoaded, which makes later LoadWeapons calls return at once. The
 * Take methods keep one weapon active and show the holster models of the other two, and shooting,
 * reloading, IK and sound calls act on currentWeapon.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;

namespace dalvinia
{
    public class CharacterWeapons : MonoBehaviour
    {
        #region Variables

        public LivingForm livingForm;

        public Animator animator;

        [HideInInspector]
        public PlayerAttackTarget attackMarkerObject;

        public Transform mainHandWeaponTransform;

        public Transform mainHandWeaponHolsterTransform;

        public Weapon mainHandWeaponPrefab;

        /// <summary>
        /// Spawned instance of mainHandWeaponPrefab under mainHandWeaponTransform; it stays null
        /// until LoadWeapons runs with that prefab set.
        /// </summary>
        private Weapon mainHandWeapon;

        /// <summary>
        /// Holster model spawned from the prefab's prefabHolsterModel; it is shown only while
        /// another weapon is drawn.
        /// </summary>
        private GameObject mainHandWeaponHolster;

        public Transform offHandWeaponTransform;

        public Transform offHandWeaponHolsterTransform;

        public Weapon offHandWeaponPrefab;

        private Weapon offHandWeapon;

        private GameObject offHandWeaponHolster;

        public Transform meleeWeaponTransform;

        public Transform meleeWeaponHolsterTransform;

        public Weapon meleeWeaponPrefab;

        private Weapon meleeWeapon;

        private GameObject meleeWeaponHolster;

        public bool fakeDamage;

        /// <summary>
        /// The drawn weapon, either one of the three spawned instances or null; in this class only
        /// the Take methods assign it.
        /// </summary>
        public Weapon currentWeapon;

        private AnimatorStateInfo animatorInfo;

        /// <summary>
        /// Seconds that MeleeCombo keeps AttackInCombo true.
        /// </summary>
        public float meleeComboTimer = 0.05f;

        private bool isMeleeCombo;

        /// <summary>
        /// Melee swing index sent to the animator; CurrentWeaponStartShooting cycles it 0, 1, 0, 1.
        /// </summary>
        private int comboCount;

        private PhotonView m_PhotonView;

        /// <summary>
        /// Set once the local owner's stat pass begins; while true, LoadWeapons returns
        /// immediately.
        /// </summary>
        public bool statsLoaded;

        public ReloadingIndicator reloadingIndicator;

        #endregion


        #region Main

        void Awake()
        {
            // Cached once because LoadWeapons and LoadStatsFromRoomInventory decide ownership from
            // it; without a PhotonView, weapons are marked as another player's and no stats load.
            m_PhotonView = GetComponent<PhotonView>();
        }

        public void Start()
        {
            if (!animator) { animator = GetComponent<Animator>(); }
            // Falls back to the animator held by a CharacterSkin component, which must be present
            // when this GameObject has no Animator.
            if (!animator) { animator = GetComponent<CharacterSkin>().animator; }
            // Only starts the stat coroutine for the local owner once weapons exist; weapons
            // spawned later by LoadWeapons get stats from the second call there.
            if (mainHandWeapon || offHandWeapon || meleeWeapon)
            {
                LoadStatsFromRoomInventory();
            }

            if (reloadingIndicator)
            {
                reloadingIndicator.gameObject.SetActive(false);
            }
            
            if (livingForm)
            {
                // Health and shields are refreshed as local whoever owns the PhotonView.
                livingForm.UpdateHealthAndShields(EWeaponOwner.local);
            }
        }

        public void LoadWeapons()
        {
            if (statsLoaded) { return; }
            // Existing instances are destroyed so that a repeated call replaces the weapons
            // instead of stacking them; the fields are reassigned below only for slots that have a
            // prefab.
            if (mainHandWeapon)
            {
                Destroy(mainHandWeapon.gameObject);
            }

            if (offHandWeapon)
            {
                Destroy(offHandWeapon.gameObject);
            }

            if (meleeWeapon)
            {
                Destroy(meleeWeapon.gameObject);
            }

            if (mainHandWeaponHolster)
            {
                Destroy(mainHandWeaponHolster.gameObject);
            }

            if (offHandWeaponHolster)
            {
                Destroy(offHandWeaponHolster.gameObject);
            }

            if (meleeWeaponHolster)
            {
                Destroy(meleeWeaponHolster.gameObject);
            }

            // For a remote player, prefabs come from the weapon database entries whose IDs match
            // that player's stats, found by the owner's nickname. Without a PlayerInventoryRoom no
            // weapons are spawned at all; without a PhotonGameManager the inspector prefabs are
            // kept.
            if (m_PhotonView && !m_PhotonView.isMine)
            {
                if (!PlayerInventoryRoom.instance) { return; }
                if (PhotonGameManager.instance)
                {
                    PlayerStats _player = PhotonGameManager.instance.GetPlayerStats(m_PhotonView.owner.NickName);
                    WeaponNamePair[] _weaponData = PlayerInventoryRoom.instance.weaponDatabase.weapons;
                    foreach (WeaponNamePair item in _weaponData)
                    {
                        // Each database entry fills at most one slot, checked in main, off, melee
                        // order; if mhWeaponId and ohWeaponId were equal, only the main-hand
                        // prefab would be set from that entry.
                        if (item.weaponID.Equals(_player.mhWeaponId))
                        {
                            mainHandWeaponPrefab = item.weaponPrefab;
                            continue;
                        }
                        if (item.weaponID.Equals(_player.ohWeaponId))
                        {
                            offHandWeaponPrefab = item.weaponPrefab;
                            continue;
                        }
                        if (item.weaponID.Equals(_player.meWeaponId))
                        {
                            meleeWeaponPrefab = item.weaponPrefab;
                            continue;
                        }
                    }
                }
            }

            if (mainHandWeaponPrefab)
            {
                // The weapon is spawned under its hand anchor, receives the shared marker, owner,
                // animator and reload indicator, and stays inactive until a Take method draws it.
                mainHandWeapon = Instantiate(mainHandWeaponPrefab, mainHandWeaponTransform).GetComponent<Weapon>();
                mainHandWeapon.attackMarkerObject = attackMarkerObject;
                mainHandWeapon.owner = livingForm;
                mainHandWeapon.gameObject.SetActive(false);//Turn Off. The Turn On is called in TakeMainHand Weapon method
                mainHandWeapon.fakeDamage = fakeDamage;
                mainHandWeapon.animator = animator;
                mainHandWeapon.reloadingIndicator = reloadingIndicator;

                // The weapon is marked local only when this client owns the PhotonView; a missing
                // PhotonView counts as another player.
                if (m_PhotonView && m_PhotonView.isMine)
                {
                    mainHandWeapon.weaponOwner = EWeaponOwner.local;
                }
                else
                {
                    mainHandWeapon.weaponOwner = EWeaponOwner.otherplayer;
                }



                // The holster model starts hidden, and the Take methods decide when it shows.
                mainHandWeaponHolster = Instantiate(mainHandWeaponPrefab.prefabHolsterModel, mainHandWeaponHolsterTransform);
                mainHandWeaponHolster.SetActive(false);

                // Colors come from the room inventory's primary parameters; the melee slot below
                // gets no colors.
                if (PlayerInventoryRoom.instance)
                {
                    mainHandWeapon.colorsString = PlayerInventoryRoom.instance.weaponParametersPrimary.colorsString;
                    mainHandWeapon.ApplyColors();
                }
            }

            if (offHandWeaponPrefab)
            {
                offHandWeapon = Instantiate(offHandWeaponPrefab, offHandWeaponTransform).GetComponent<Weapon>();
                offHandWeapon.attackMarkerObject = attackMarkerObject;
                offHandWeapon.owner = livingForm;
                offHandWeapon.gameObject.SetActive(false);//Turn Off. The Turn On is called in TakeOffHand Weapon method
                offHandWeapon.fakeDamage = fakeDamage;
                offHandWeapon.animator = animator;
                offHandWeapon.reloadingIndicator = reloadingIndicator;

                if (m_PhotonView && m_PhotonView.isMine)
                {
                    offHandWeapon.weaponOwner = EWeaponOwner.local;
                }
                else
                {
                    offHandWeapon.weaponOwner = EWeaponOwner.otherplayer;
                }

                offHandWeaponHolster = Instantiate(offHandWeaponPrefab.prefabHolsterModel, offHandWeaponHolsterTransform);
                offHandWeaponHolster.SetActive(false);

                if (PlayerInventoryRoom.instance)
                {
                    offHandWeapon.colorsString = PlayerInventoryRoom.instance.weaponParametersSecondary.colorsString;
                    offHandWeapon.ApplyColors();
                }
            }

            if (meleeWeaponPrefab)
            {
                meleeWeapon = Instantiate(meleeWeaponPrefab, meleeWeaponTransform).GetComponent<Weapon>();
                meleeWeapon.attackMarkerObject = attackMarkerObject;
                meleeWeapon.owner = livingForm;
                meleeWeapon.gameObject.SetActive(false);//Turn Off. The Turn On is called in TakeMelee Weapon method
                meleeWeapon.fakeDamage = fakeDamage;
                meleeWeapon.animator = animator;
                meleeWeapon.reloadingIndicator = reloadingIndicator;

                if (m_PhotonView && m_PhotonView.isMine)
                {
                    meleeWeapon.weaponOwner = EWeaponOwner.local;
                }
                else
                {
                    meleeWeapon.weaponOwner = EWeaponOwner.otherplayer;
                }

                meleeWeaponHolster = Instantiate(meleeWeaponPrefab.prefabHolsterModel, meleeWeaponHolsterTransform);
                meleeWeaponHolster.SetActive(false);
            }

            // Stats are requested after every slot exists, then the main hand is drawn;
            // TakeMainHandWeapon changes nothing when no main-hand weapon was spawned.
            LoadStatsFromRoomInventory();
            TakeMainHandWeapon();
        }

        public void LoadStatsFromRoomInventory()
        {
            // Only the PhotonView owner loads stats; objects without a PhotonView skip it
            // entirely.
            if (!m_PhotonView) { return; }
            if (m_PhotonView.isMine == true)
            {
                StartCoroutine(WaithWhileNoLevelGeneratorIsPresent());
            }
        }

        public IEnumerator WaithWhileNoLevelGeneratorIsPresent()
        {
            // Polls once per second; it needs GameRoomManager.instance to exist and keeps waiting
            // as long as no level generator is assigned.
            while (!GameRoomManager.instance.levelGenerator)
            {
                yield return new WaitForSeconds(1f);
            }

            if (PlayerInventoryRoom.instance)
            {
                // statsLoaded is set before any weapon gets stats, even when no parameters or
                // weapons are present, so every later LoadWeapons call is ignored from here on.
                statsLoaded = true;
                // The off-hand and melee blocks are nested inside this check too, so no slot gets
                // stats when weaponParametersPrimary is null.
                if (PlayerInventoryRoom.instance.weaponParametersPrimary != null)
                {
                    if (PlayerInventoryRoom.instance.weaponParametersPrimary != null &&
                        PlayerInventoryRoom.instance.weaponParametersPrimary.weaponStats != null &&
                        mainHandWeapon != null)
                    {

                        mainHandWeapon.LoadStatsFromStats(PlayerInventoryRoom.instance.weaponParametersPrimary.weaponStats);
                        mainHandWeapon.powerLevel = PlayerInventoryRoom.instance.weaponParametersPrimary.powerLevel;

                        // When the player's power plus the allowed gap is below the level's
                        // maximum power, the weapon's power is divided by powerLevelMaxGapScale.
                        // Example: player 10, gap 5 and level max 20 give 15 < 20, so a weapon
                        // power of 12 with scale 2 becomes 6.
                        if (PlayerInventoryRoom.instance.powerLevel + PhotonGameManager.instance.parameters.powerLevelMaxGap < GameRoomManager.instance.levelGenerator.levelPowerMax)
                        {
                            mainHandWeapon.powerLevel = Mathf.RoundToInt(mainHandWeapon.powerLevel / PhotonGameManager.instance.parameters.powerLevelMaxGapScale);
                        }

                        // Keeps power at 1 or more: a power of 1 with scale 2 rounds to 0 and is
                        // lifted back to 1 here.
                        if (mainHandWeapon.powerLevel < 1) { mainHandWeapon.powerLevel = 1; }
                        // Stats are recalculated only after the power level is final.
                        mainHandWeapon.ModifyWeaponStats(EWeaponOwner.local);
                    }

                    if (PlayerInventoryRoom.instance.weaponParametersSecondary != null &&
                        PlayerInventoryRoom.instance.weaponParametersSecondary.weaponStats != null &&
                        offHandWeapon != null)
                    {
                        offHandWeapon.LoadStatsFromStats(PlayerInventoryRoom.instance.weaponParametersSecondary.weaponStats);
                        offHandWeapon.powerLevel = PlayerInventoryRoom.instance.weaponParametersSecondary.powerLevel;
                        // Same scaling and minimum of 1 as the main hand, using the off-hand
                        // parameters.
                        if (PlayerInventoryRoom.instance.powerLevel + PhotonGameManager.instance.parameters.powerLevelMaxGap < GameRoomManager.instance.levelGenerator.levelPowerMax)
                        {
                            offHandWeapon.powerLevel = Mathf.RoundToInt(offHandWeapon.powerLevel / PhotonGameManager.instance.parameters.powerLevelMaxGapScale);
                        }
                        if (offHandWeapon.powerLevel < 1) { offHandWeapon.powerLevel = 1; }
                        offHandWeapon.ModifyWeaponStats(EWeaponOwner.local);
                    }

                    if (PlayerInventoryRoom.instance.weaponParametersMelee != null &&
                        PlayerInventoryRoom.instance.weaponParametersMelee.weaponStats != null &&
                        meleeWeapon != null)
                    {
                        meleeWeapon.LoadStatsFromStats(PlayerInventoryRoom.instance.weaponParametersMelee.weaponStats);
                        meleeWeapon.powerLevel = PlayerInventoryRoom.instance.weaponParametersMelee.powerLevel;
                        if (PlayerInventoryRoom.instance.powerLevel + PhotonGameManager.instance.parameters.powerLevelMaxGap < GameRoomManager.instance.levelGenerator.levelPowerMax)
                        {
                            meleeWeapon.powerLevel = Mathf.RoundToInt(meleeWeapon.powerLevel / PhotonGameManager.instance.parameters.powerLevelMaxGapScale);
                        }
                        if (meleeWeapon.powerLevel < 1) { meleeWeapon.powerLevel = 1; }
                        meleeWeapon.ModifyWeaponStats(EWeaponOwner.local);
                    }
                }
            }
        }

        void OnAnimatorIK(int layerIndex)
        {
            // Reads base layer 0; during Slide or KnockDown states the hands follow the animation
            // instead of the weapon.
            animatorInfo = animator.GetCurrentAnimatorStateInfo(0);
            if (!animatorInfo.IsTag("Slide") && !animatorInfo.IsTag("KnockDown"))
            {
                if (currentWeapon)
                {
                    if (currentWeapon.leftHandIK)
                    {
                        // Full weight pins the left hand to the weapon's left-hand target on each
                        // IK pass.
                        animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1);
                        animator.SetIKPosition(AvatarIKGoal.LeftHand, currentWeapon.leftHandIK.position);
                    }

                    if (currentWeapon.rightHandIK)
                    {
                        animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
                        animator.SetIKPosition(AvatarIKGoal.RightHand, currentWeapon.rightHandIK.position);
                    }
                }
            }
        }
        #endregion


        #region Functional

        /// <summary>
        /// Returns false and changes nothing when no main-hand weapon was spawned; otherwise it
        /// hides the previous weapon, draws this one and shows only the other two holster models.
        /// </summary>
        public bool TakeMainHandWeapon()
        {
            if (!mainHandWeapon)
            {
                return false;
            }

            if (currentWeapon)
            {
                currentWeapon.gameObject.SetActive(false);
            }

            currentWeapon = mainHandWeapon;
            // Clears the attack flag that CurrentWeaponStartShooting may have set on this weapon
            // earlier.
            currentWeapon.started = false;

            if (mainHandWeapon)
            {
                mainHandWeapon.gameObject.SetActive(true);
            }

            if (mainHandWeaponHolster)
            {
                mainHandWeaponHolster.SetActive(false);
            }

            if (meleeWeaponHolster)
            {
                meleeWeaponHolster.SetActive(true);
            }

            if (offHandWeaponHolster)
            {
                offHandWeaponHolster.SetActive(true);
            }

            if (animator)
            {
                // WeaponType selects the animator's weapon pose; only this Take method checks the
                // animator for null, and the off-hand and melee versions require one.
                animator.SetInteger("WeaponType", currentWeapon.weaponAnimationType);
            }

            return true;
        }

        /// <summary>
        /// Same switch as the main hand; only the off-hand holster is hidden.
        /// </summary>
        public bool TakeOffHandWeapon()
        {
            if(!offHandWeapon)
            {
                return false;
            }

            if (currentWeapon)
            {
                currentWeapon.gameObject.SetActive(false);
            }

            currentWeapon = offHandWeapon;
            currentWeapon.started = false;

            if (offHandWeapon)
            {
                offHandWeapon.gameObject.SetActive(true);
            }

            if (mainHandWeaponHolster)
            {
                mainHandWeaponHolster.SetActive(true);
            }

            if (offHandWeaponHolster)
            {
                offHandWeaponHolster.SetActive(false);
            }

            if (meleeWeaponHolster)
            {
                meleeWeaponHolster.SetActive(true);
            }

            animator.SetInteger("WeaponType", currentWeapon.weaponAnimationType);

            return true;
        }

        /// <summary>
        /// Same switch as the main hand; only the melee holster is hidden.
        /// </summary>
        public bool TakeMeleeWeapon()
        {
            if (!meleeWeapon)
            {
                return false;
            }

            if (currentWeapon)
            {
                currentWeapon.gameObject.SetActive(false);
            }

            currentWeapon = meleeWeapon;
            currentWeapon.started = false;

            if (meleeWeapon)
            {
                meleeWeapon.gameObject.SetActive(true);
            }

            if (mainHandWeaponHolster)
            {
                mainHandWeaponHolster.SetActive(true);
            }

            if (offHandWeaponHolster)
            {
                offHandWeaponHolster.SetActive(true);
            }

            if (meleeWeaponHolster)
            {
                meleeWeaponHolster.SetActive(false);
            }

            animator.SetInteger("WeaponType", currentWeapon.weaponAnimationType);

            return true;
        }

        public Weapon GetCurrentWeapon()
        {
            return currentWeapon;
        }

        public Weapon GetMainHandWeapon()
        {
            return mainHandWeapon;
        }

        public Weapon GetOffHandWeapon()
        {
            return offHandWeapon;
        }

        public Weapon GetMeleeWeapon()
        {
            return meleeWeapon;
        }

        /// <summary>
        /// Stores the marker for weapons spawned by later LoadWeapons calls and pushes it to any
        /// already spawned.
        /// </summary>
        public void SetMarkerObject(PlayerAttackTarget _marker)
        {
            attackMarkerObject = _marker;

            if (mainHandWeapon)
            {
                mainHandWeapon.attackMarkerObject = attackMarkerObject;
            }

            if (offHandWeapon)
            {
                offHandWeapon.attackMarkerObject = attackMarkerObject;
            }

            if (meleeWeapon)
            {
                meleeWeapon.attackMarkerObject = attackMarkerObject;
            }

        }
        #endregion


        #region Animation Events

        public void CurrentWeaponStartShooting()
        {
            if(!currentWeapon) { return; }

            // Ranged weapons trigger Shoot and start firing on every call.
            if (currentWeapon.weaponType != EBaseWeaponStatsWeaponType.melee)
            {
                animator.SetTrigger("Shoot");
                currentWeapon.StartShooting();
            }
            else
            {
                // Melee reads layer 1; a swing already in an ATTACK-tagged state is not restarted,
                // and started is cleared instead.
                animatorInfo = animator.GetCurrentAnimatorStateInfo(1);
                if (!animatorInfo.IsTag("ATTACK"))
                {
                    // The counter is sent before it advances, so successive swings use 0, 1, 0, 1;
                    // a comboCount of 1 becomes 2, which wraps to 0.
                    animator.SetInteger("AttackComboCounter", comboCount);
                    currentWeapon.ShowSwordWaveEffect(comboCount);
                    animator.SetTrigger("Shoot");
                    currentWeapon.started = true;
                    // The weapon's attackSpeed sets the animator multiplier through the inverse
                    // below.
                    SetupAttackAnimationSpeedMultiplier(currentWeapon.attackSpeed);
                    comboCount++;
                    if (comboCount > 1)
                    {
                        comboCount = 0;
                    }
                }
                else
                {
                    currentWeapon.started = false;
                }
            }
        }

        public void AnimationAttackEnded()
        {
        }

        private IEnumerator MeleeCombo()
        {
            isMeleeCombo = true;
            animator.SetBool("AttackInCombo", isMeleeCombo);
            yield return new WaitForSeconds(meleeComboTimer);
            isMeleeCombo = false;
            animator.SetBool("AttackInCombo", isMeleeCombo);
            Debug.Log("ComboEnded");
            comboCount = 0;
            animator.SetInteger("AttackComboCounter", comboCount);
        }

        public void CurrentWeaponStopShooting()
        {
            // Melee weapons are not stopped here; their swings end through AttackEnded.
            if (currentWeapon != null && currentWeapon.weaponType != EBaseWeaponStatsWeaponType.melee)
            {
                currentWeapon.StopShooting();
            }
        }

        public void SetTargetPosition(GameObject target)
        {
            if (currentWeapon)
            {
                currentWeapon.SetTargetPosition(target);
            }
        }

        public void AttackStarted()
        {
            // Animation event; only the melee weapon reacts, and only while it is drawn.
            if (currentWeapon == meleeWeapon)
            {
                meleeWeapon.AnimationAttackStarted();
            }
                
        }

        public void AttackEnded()
        {
            if (currentWeapon == meleeWeapon)
            {
                meleeWeapon.AnimationAttackEnded();
            }

            // isMeleeCombo is raised only by MeleeCombo, so otherwise every attack end clears
            // started; a current weapon must exist here.
            if(!isMeleeCombo)
            { 
                currentWeapon.started = false;
            }
        }

        public void SetupAttackAnimationSpeedMultiplier(float speed)
        {
            // Sends the inverse: attackSpeed 2 gives 0.5 and 0.5 gives 2, so a larger attackSpeed
            // gives a smaller multiplier.
            animator.SetFloat("AttackSpeed", 1 / speed);
        }

        public void ReloadWeapon()
        {
            // Requires a drawn weapon; melee weapons never reload.
            if (currentWeapon.weaponType == EBaseWeaponStatsWeaponType.melee) return;

            // A weapon with neither magazine nor reserve ammo is swapped out instead of reloaded.
            if (currentWeapon.currentAmmoMagazine <= 0 && currentWeapon.currentAmmo <= 0)
            {
                // An empty rifle switches to the off hand if it has any magazine or reserve ammo,
                // else to melee. Any other empty ranged weapon checks the main hand the same way,
                // so an empty non-rifle main hand goes straight to melee. The first branch needs
                // an off-hand weapon and the second a main-hand weapon.
                if (currentWeapon.weaponType == EBaseWeaponStatsWeaponType.rifle)
                {
                    if (offHandWeapon.currentAmmoMagazine <= 0 && offHandWeapon.currentAmmo <= 0)
                    {
                        TakeMeleeWeapon();
                    }
                    else
                    {
                        TakeOffHandWeapon();
                    }
                }
                else
                if (mainHandWeapon.currentAmmoMagazine <= 0 && mainHandWeapon.currentAmmo <= 0)
                {
                    TakeMeleeWeapon();
                }
                else
                {
                    TakeMainHandWeapon();
                }
            }
            else
            {
                // Any ammo left, in the magazine or in reserve, leads to StartReloading.
                currentWeapon.StartReloading();
            }
        }

        public void AddOffHandAmmo(int ammo)
        {
            // Ammo for an empty slot is dropped.
            if (!offHandWeapon)
            {
                return;
            }

            offHandWeapon.AddAmmo(ammo);
        }

        public void AddMainHandAmmo(int ammo)
        {
            if (!mainHandWeapon)
            {
                return;
            }

            mainHandWeapon.AddAmmo(ammo);
        }

        public bool DoYouNeedAmmoInMainHand()
        {
            // An empty slot never asks for ammo.
            if (!mainHandWeapon)
            {
                return false;
            }

            return mainHandWeapon.DoYouNeedAmmo();
        }
        
        public bool DoYouNeedAmmoInOffHand()
        {
            if (!offHandWeapon)
            {
                return false;
            }

            return offHandWeapon.DoYouNeedAmmo();
        }

        public void WeaponSound_Cock()
        {
            // Animation-event relay; it does nothing while no weapon is drawn, as do the two
            // below.
            if (!currentWeapon)
            {
                return;
            }

            currentWeapon.WeaponSound_Cock();
        }

        public void WeaponSound_MagIn()
        {
            if (!currentWeapon)
            {
                return;
            }

            currentWeapon.WeaponSound_MagIn();
        }

        public void WeaponSound_MagOut()
        {
            if (!currentWeapon)
            {
                return;
            }

            currentWeapon.WeaponSound_MagOut();
        }

        #endregion
    }
}
