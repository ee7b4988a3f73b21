/*
 * Creates an enemy's ranged and melee weapons and routes attack calls and animation events to
 * whichever one is current. LoadWeapons comes first: it instantiates each prefab under its hand
 * transform, wires owner, target and animator, scales stats by level and player power, spawns
 * holster models and equips one weapon. The shooting methods rely on currentWeapon having been set
 * by it. TakeMainHandWeapon and TakeMeleeWeapon hide the previous weapon, show the new one and
 * swap holster visibility. The animator's WeaponType is 1 for the ranged weapon and 0 for melee,
 * and attack speed, combo and shoot triggers also go through the animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace dalvinia
{
    public class
    AI_Weapons : MonoBehaviour
    {
        /// <summary>
        /// Becomes each weapon's owner, and its enemyToGroup is copied to each weapon's enemyTo.
        /// </summary>
        public LivingForm livingForm;

        public Animator animator;
        /// <summary>
        /// Replaced in Awake by the AI_StateController on this GameObject.
        /// </summary>
        public AI_StateController aiStateController;

        public bool                     startWithMeleeWeapon;

        [HideInInspector]
        public Transform                attackTarget;

        public Transform                mainHandWeaponTransform;
        public Transform                mainHandWeaponHolsterTransform;
        public Weapon                   mainHandWeaponPrefab;

        [HideInInspector]
        public Weapon                   mainHandWeapon;

        /// <summary>
        /// Holster model instance spawned from the main weapon prefab's prefabHolsterModel;
        /// TakeMeleeWeapon shows it.
        /// </summary>
        GameObject                      mainHandWeaponHolster;

        public Transform                meleeWeaponTransform;
        public Transform                meleeWeaponHolsterTransform;
        public Weapon                   meleeWeaponPrefab;

        Weapon                          meleeWeapon;

        GameObject                      meleeWeaponHolster;

        public bool                     fakeDamage;

        Weapon                          currentWeapon;
        /// <summary>
        /// State of animator layer 1 taken at the last melee attack call; it keeps its old value
        /// when the animator's GameObject is inactive.
        /// </summary>
        public AnimatorStateInfo animatorInfo;

        /// <summary>
        /// True for meleeComboTimer seconds after each melee attack call; while true, AttackEnded
        /// leaves started set.
        /// </summary>
        bool isMeleeCombo = false;

        private float meleeComboTimer = 0.2f;

        public bool     ikIsEnabled = true;

        private void Awake()
        {
            aiStateController = GetComponent<AI_StateController>();
        }

        private void OnEnable()
        {
            // Refills the magazine and clears the reload flag each time the component is enabled
            // after a main weapon exists.
            if(mainHandWeapon)
            {
                mainHandWeapon.currentAmmoMagazine = mainHandWeapon.currentAmmoMagazineMax;
                mainHandWeapon.reloadStarted = false;
            }
        }

        public void LoadWeapons()
        {
            if (mainHandWeaponPrefab)
            {
                mainHandWeapon = Instantiate(mainHandWeaponPrefab, mainHandWeaponTransform).GetComponent<Weapon>();
                mainHandWeapon.attackTarget = attackTarget;
                mainHandWeapon.owner = livingForm;
                mainHandWeapon.enemyTo = livingForm.enemyToGroup;
                // Loaded weapons start hidden; the equip call at the end of this method shows one.
                mainHandWeapon.gameObject.SetActive(false);
                mainHandWeapon.fakeDamage = fakeDamage;
                mainHandWeapon.animator = animator;
                // Only the ranged weapon reports reloads to the state controller.
                mainHandWeapon.d_reloadingStarted += aiStateController.ReloadingStarted;

                // Power scaling runs only when all these singletons and a level generator exist;
                // otherwise the prefab's stats stay as they are.
                if (PlayerInventoryRoom.instance && PhotonGameManager.instance && GameRoomManager.instance && GameRoomManager.instance.levelGenerator)
                {
                    mainHandWeapon.powerLevel = GameRoomManager.instance.levelGenerator.levelPower;
                    // When the player is below levelPowerMax, both buffs grow by the factor times
                    // the power gap. Factor 0.1, level power 10 and player power 6 add 0.4. A
                    // player above level power gives a negative term, and the buffs are floored at
                    // 0.
                    if (PlayerInventoryRoom.instance.powerLevel < GameRoomManager.instance.levelGenerator.levelPowerMax)
                    {
                        mainHandWeapon.damage.shieldDamageBuff += (PhotonGameManager.instance.parameters.powerLevelDemodificatorForEnemies * (GameRoomManager.instance.levelGenerator.levelPower - PlayerInventoryRoom.instance.powerLevel));
                        mainHandWeapon.damage.healthDamageBuff += (PhotonGameManager.instance.parameters.powerLevelDemodificatorForEnemies * (GameRoomManager.instance.levelGenerator.levelPower - PlayerInventoryRoom.instance.powerLevel));

                        if (mainHandWeapon.damage.shieldDamageBuff < 0)
                            mainHandWeapon.damage.shieldDamageBuff = 0;

                        if (mainHandWeapon.damage.healthDamageBuff < 0)
                            mainHandWeapon.damage.healthDamageBuff = 0;
                    }

                    // powerLevel never goes below 1 before the stats are modified.
                    if (mainHandWeapon.powerLevel < 1)
                        mainHandWeapon.powerLevel = 1;

                    mainHandWeapon.ModifyWeaponStats(EWeaponOwner.enemy);
                }

                if (mainHandWeaponHolsterTransform && mainHandWeaponPrefab)
                {
                    mainHandWeaponHolster = Instantiate(mainHandWeaponPrefab.prefabHolsterModel, mainHandWeaponHolsterTransform);
                    mainHandWeaponHolster.SetActive(false);
                }
            }

            if (meleeWeaponPrefab)
            {
                meleeWeapon = Instantiate(meleeWeaponPrefab, meleeWeaponTransform).GetComponent<Weapon>();
                meleeWeapon.attackTarget = attackTarget;
                meleeWeapon.owner = livingForm;
                meleeWeapon.enemyTo = livingForm.enemyToGroup;
                meleeWeapon.gameObject.SetActive(false);
                meleeWeapon.fakeDamage = fakeDamage;
                meleeWeapon.animator = animator;

                if (PlayerInventoryRoom.instance && PhotonGameManager.instance && GameRoomManager.instance && GameRoomManager.instance.levelGenerator)
                {
                    meleeWeapon.powerLevel = GameRoomManager.instance.levelGenerator.levelPower;
                    // The melee buff uses levelPowerMin as its threshold, not levelPowerMax.
                    if (PlayerInventoryRoom.instance.powerLevel < GameRoomManager.instance.levelGenerator.levelPowerMin)
                    {
                        meleeWeapon.damage.shieldDamageBuff += (PhotonGameManager.instance.parameters.powerLevelDemodificatorForEnemies * (GameRoomManager.instance.levelGenerator.levelPower - PlayerInventoryRoom.instance.powerLevel));
                        meleeWeapon.damage.healthDamageBuff += (PhotonGameManager.instance.parameters.powerLevelDemodificatorForEnemies * (GameRoomManager.instance.levelGenerator.levelPower - PlayerInventoryRoom.instance.powerLevel));

                        if (meleeWeapon.damage.shieldDamageBuff < 0)
                            meleeWeapon.damage.shieldDamageBuff = 0;

                        if (meleeWeapon.damage.healthDamageBuff < 0)
                            meleeWeapon.damage.healthDamageBuff = 0;
                    }

                    // When the player's power plus powerLevelMaxGap is still under levelPowerMax,
                    // the power level is multiplied by the rounded gap scale: a scale of 1.6
                    // rounds to 2 and turns 5 into 10.
                    if (PlayerInventoryRoom.instance.powerLevel + PhotonGameManager.instance.parameters.powerLevelMaxGap < GameRoomManager.instance.levelGenerator.levelPowerMax)
                    {
                        meleeWeapon.powerLevel *= Mathf.RoundToInt(PhotonGameManager.instance.parameters.powerLevelMaxGapScale);
                    }

                    if (meleeWeapon.powerLevel < 1)
                        meleeWeapon.powerLevel = 1;

                    meleeWeapon.ModifyWeaponStats(EWeaponOwner.enemy);
                }

                if (meleeWeaponHolsterTransform && meleeWeaponPrefab)
                {
                    meleeWeaponHolster = Instantiate(meleeWeaponPrefab.prefabHolsterModel, meleeWeaponHolsterTransform);
                    meleeWeaponHolster.SetActive(false);
                }
            }

            // The ranged weapon is equipped unless startWithMeleeWeapon is set or none was loaded;
            // the melee path still sets WeaponType to 0 even if no melee weapon exists.
            if (mainHandWeapon && !startWithMeleeWeapon)
            {
                TakeMainHandWeapon();
                animator.SetInteger("WeaponType", 1);
            }
            else
            {
                TakeMeleeWeapon();
                animator.SetInteger("WeaponType", 0);
            }
        }

        public bool TakeMainHandWeapon()
        {
            if (!mainHandWeapon)
                return false;

            animator.SetInteger("WeaponType", 1);

            // The previous weapon is hidden first, so only the new one stays active.
            if (currentWeapon)
                currentWeapon.gameObject.SetActive(false);
            currentWeapon = mainHandWeapon;
            currentWeapon.started = false;
            if (mainHandWeapon)
                mainHandWeapon.gameObject.SetActive(true);
            if (mainHandWeaponHolster)
                mainHandWeaponHolster.SetActive(false);

            // The weapon in hand hides its own holster model, and the other weapon's holster model
            // is shown.
            if (meleeWeaponHolster)
                meleeWeaponHolster.SetActive(true);

            return true; 
        }

        public bool TakeMeleeWeapon()
        {
            if (!meleeWeapon)
                return false;

            animator.SetInteger("WeaponType", 0);

            if (currentWeapon)
                currentWeapon.gameObject.SetActive(false);
            currentWeapon = meleeWeapon;

            currentWeapon.started = false;

            if (meleeWeapon)
                meleeWeapon.gameObject.SetActive(true);
            if (mainHandWeaponHolster)
                mainHandWeaponHolster.SetActive(true);
            if (meleeWeaponHolster)
                meleeWeaponHolster.SetActive(false);

            return true;
        }

        public Weapon GetCurrentWeapon()
        {
            return currentWeapon;
        }

        public void CurrentWeaponStartShooting()
        {
            if (currentWeapon.weaponType != EBaseWeaponStatsWeaponType.melee)
            {
                // Animator calls are skipped while its GameObject is inactive.
                if (animator.gameObject.activeSelf)
                    animator.SetInteger("WeaponType", 1);

                if (animator.gameObject.activeSelf)
                    animator.SetTrigger("Shoot");
                currentWeapon.StartShooting();
            } 
            else
            {
                // Restarting the coroutine by name resets the combo window on every melee attack
                // call.
                StopCoroutine("MeleeCombo");
                StartCoroutine("MeleeCombo");

                if (animator.gameObject.activeSelf)
                    animatorInfo = animator.GetCurrentAnimatorStateInfo(1);
                // A new Shoot trigger fires only when layer 1 is not already in an ATTACK-tagged
                // state. During an attack, started is cleared and the call only extends the combo
                // window.
                if (!animatorInfo.IsTag("ATTACK"))
                {
                    animator.SetTrigger("Shoot");
                    currentWeapon.started = true;
                }
                else
                    currentWeapon.started = false;

                // Melee animation runs at twice the weapon's attackSpeed, so an attackSpeed of 1.5
                // gives 3.
                SetupAttackAnimationSpeedMultiplier(currentWeapon.attackSpeed * 2);
                
            }
        }

        IEnumerator MeleeCombo()
        {
            isMeleeCombo = true;
            if (animator.gameObject.activeSelf)
                animator.SetBool("AttackInCombo", isMeleeCombo);
            // After the wait the combo flag drops, and the animator is told again if it is still
            // active.
            yield return new WaitForSeconds(meleeComboTimer);
            isMeleeCombo = false;
            if (animator.gameObject.activeSelf)
                animator.SetBool("AttackInCombo", isMeleeCombo);
        }

        public void CurrentWeaponStopShooting()
        {
            // Melee weapons have no stop call here; their attack ends through AttackEnded.
            if (currentWeapon.weaponType != EBaseWeaponStatsWeaponType.melee)
                currentWeapon.StopShooting();
        }

        public void CurrentWeaponModelSetActive(bool showHide)
        {
            if (currentWeapon && currentWeapon.objectGraphicModel)
                currentWeapon.objectGraphicModel.SetActive(showHide);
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
            // Only the melee weapon reacts, with sword wave effect 0 and an attack-start notice.
            if (currentWeapon == meleeWeapon)
            {
                currentWeapon.ShowSwordWaveEffect(0);
                meleeWeapon.AnimationAttackStarted();
            }
        }

        public void AttackEnded()
        {
                if (currentWeapon == meleeWeapon)
                    meleeWeapon.AnimationAttackEnded();
                // While the combo window is open, started is left as it is.
                if(!isMeleeCombo)
                    currentWeapon.started = false;
        }

        public void SetupAttackAnimationSpeedMultiplier(float speed)
        {
            if (animator.gameObject.activeSelf)
                animator.SetFloat("AttackSpeed", speed);
        }

        /// <summary>
        /// Appends the renderers of both loaded weapons to the caller's list without clearing it.
        /// </summary>
        public void GetRenderers(List<Renderer> stealthObjectRenderers)
        {
            if (meleeWeapon)
                foreach (Renderer r in meleeWeapon.renderers)
                {
                    stealthObjectRenderers.Add(r);
                }


            if (mainHandWeapon)
                foreach (Renderer r in mainHandWeapon.renderers)
                {
                    stealthObjectRenderers.Add(r);
                }
        }

        public void HideHolsterWeapons()
        {
            if (mainHandWeaponHolster)
                mainHandWeaponHolster.SetActive(false);
            if (meleeWeaponHolster)
                meleeWeaponHolster.SetActive(false);
        }

        public void ShowHolsterWeapons()
        {
            // A holster model is shown only for the weapon that is current.
            if (mainHandWeaponHolster && currentWeapon == mainHandWeapon)
                mainHandWeaponHolster.SetActive(true);
            if (meleeWeaponHolster && currentWeapon == meleeWeapon)
                meleeWeaponHolster.SetActive(true);
        }
    }
}
