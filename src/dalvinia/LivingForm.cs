/*
 * Tracks health and shields for a damageable entity. Hits go to shields before health, and shields
 * regrow in a once-per-second coroutine after a quiet period. UpdateHealthAndShields scales both
 * maxima by a power level taken from the room, level and player singletons, then refills both
 * values. Timed status effects run as separate coroutines that deal tick damage each fixed step,
 * and a capped list records which AI controllers are attacking. Changes are reported through
 * UnityEvents and through the optional stats bar created in Awake.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;


namespace dalvinia
{

/// <summary>
/// These are concrete UnityEvent subclasses so the generic events can be serialized and wired up in
/// the inspector.
/// </summary>
[Serializable]
public class MyStatusEffectEvent : UnityEvent<StatusEffectStats, LivingForm> {}

[Serializable]
public class MyDamageEvent : UnityEvent<float, LivingForm> {}

[Serializable]
public class MyFloatEvent : UnityEvent<float> {}

/// <summary>
/// Pairs a status kind with the icon shown while any effect of that kind runs; TakeEffect ignores
/// kinds that are not listed here.
/// </summary>
[Serializable]
public class LivingFormStatusEffectType
{
    public Image statusEffectImageObject;
    public ELivingFormStatus statusEffect;
}

/// <summary>
/// Holds the running state of one applied effect; EffectEnumerator counts down the two hidden
/// TimeLeft fields.
/// </summary>
[Serializable]
public class LivingFormStatusEffect
{
    public ELivingFormStatus statusEffect;
    public float currentEffectTime = 0f;
    [HideInInspector]
    public float currentEffectTimeLeft = 0f;
    public float currentEffectDamagePerTick = 0f;
    public float currentEffectTickTime = 0f;
    [HideInInspector]
    public float currentEffectTickTimeLeft = 0f;
}

public class LivingForm : MonoBehaviour
{
    public ELivingFormMaterial structureMaterial;
    public float healthMax = 100f;
    public float shieldsMax = 100f;
    public float armor = 1f;
    public float resistanceFire = 1f;
    public float resistanceCryotic = 1f;
    public float resistancePoison = 1f;
    public float resistanceImpact = 1f;
    /// <summary>
    /// Seconds without damage before shields start to regrow. shieldRecoveryRate is the fraction of
    /// shieldsMax added per one-second step, so 0.1 with a max of 100 adds 10 each second.
    /// </summary>
    public float shieldRecoveryDamageDelay = 3f;
    public float shieldRecoveryRate;
    public int enemyGroup;
    public int enemyToGroup; // Neutral or Enemy

    [Space]
    public float health;
    public float shields;
    /// <summary>
    /// Cached so the recovery loop does not create a new wait object every second.
    /// </summary>
    private WaitForSeconds waitShield;
    private float lastDamageTakenTime;


    [Space]
    public MyDamageEvent takeDamage_Event;
    public MyStatusEffectEvent updateStatusEffect_Event;
    public UnityEvent statusEffectsUpdate;
    public MyTwoFloatsEvent shieldsValueChanged;
    /// <summary>
    /// Fired from DamageTaken on every hit that leaves health at zero or below, not only on the
    /// first such hit.
    /// </summary>
    public UnityEvent healthIsZero;
    public Vector3 splatterParticleShift;

    [Header("Status effects")]
    public List<LivingFormStatusEffectType> effectTypes;
    [HideInInspector]
    public List<LivingFormStatusEffect> statusEffects;

    public StatusEffects statusEffectsManager;
    public GameObject statusEffectsPrefab;

    [Header("StatsUI")]
    public GameObject uiStatsPrefab;
    [HideInInspector]
    public LivingFormUI uiStats;
    [Space]
    public bool showDamageNumbers = true;
    /// <summary>
    /// When set, TakeDamage and status-effect ticks hold health at 1 instead of letting it reach
    /// zero.
    /// </summary>
    public bool lockOn1hp = false;
    /// <summary>
    /// Starts at 1 so the (usedPowerLevel - 1) scaling in effect ticks adds nothing until
    /// UpdateHealthAndShields sets it.
    /// </summary>
    private int usedPowerLevel = 1;

    public GameObject minimapObject;
    public bool isPlayer = false;

    private PhotonView m_PhotonView;


    public GameObject shieldDamageEffectPrefab;
    private GameObject shieldDamageEffectObject;

    public List<AI_StateController> underAttackBy;
    /// <summary>
    /// AIAttackerAdd refuses new attackers once underAttackBy holds this many.
    /// </summary>
    public int maxUnderAttackCount = 3;

    void Awake()
    {
        waitShield = new WaitForSeconds(1f);

        if (minimapObject)
        {
            minimapObject.SetActive(true);
        }

        if (uiStatsPrefab)
        {
            // The stats UI and the status-effects object are created as children, so they follow
            // this transform.
            GameObject uiStatsObject = Instantiate(uiStatsPrefab, transform);
            uiStats = uiStatsObject.GetComponent<LivingFormUI>();
        }

        if (statusEffectsPrefab)
        {
            GameObject seObject = Instantiate(statusEffectsPrefab, transform);
            statusEffectsManager = seObject.GetComponent<StatusEffects>();
            statusEffectsManager.livingForm = this;
            statusEffectsManager.characterController = GetComponent<CharacterController>();
        }

        // Only players fetch the PhotonView, and StartStatusEffect reads it only on the player
        // path.
        if (isPlayer)
            m_PhotonView = GetComponent<PhotonView>();

        if (shieldDamageEffectPrefab)
            shieldDamageEffectObject = Instantiate(shieldDamageEffectPrefab, transform);
    }

    void OnEnable()
    {
        // No regeneration loop is started when shieldsMax is zero or less.
        if (shieldsMax > 0)
        {
            StartCoroutine(ShieldRecovery());
        }

        // Resetting the damage clock makes regeneration wait the full delay after each enable.
        lastDamageTakenTime = Time.time;
    }

    public void UpdateHealthAndShields(EWeaponOwner owner)
    {


        // Scaling happens only when both of these singletons exist; otherwise the maxima stay as
        // they are and only the refill below runs. healthMax and shieldsMax are changed in place,
        // so a second call scales already-scaled values again.
        if (PlayerInventoryRoom.instance && PhotonGameManager.instance) {
            int powerGAP = 1;
            // Enemy-owned forms scale by the level's power; all others scale by the player's
            // power, capped at the level maximum.
            if (owner == EWeaponOwner.enemy && GameRoomManager.instance && GameRoomManager.instance.levelGenerator) {
                    if (PlayerInventoryRoom.instance && GameRoomManager.instance.levelGenerator.useLevelPower){
                    // With useLevelPower the level power is used directly. It is multiplied by the
                    // rounded gap scale when the player is more than powerLevelMaxGap below
                    // levelPowerMax. Example without that multiplier: levelPower 3 and a health
                    // factor of 0.5 turn healthMax 100 into 100 + 100 * 2 * 0.5 = 200.
                    usedPowerLevel = GameRoomManager.instance.levelGenerator.levelPower;

                        if (PlayerInventoryRoom.instance.powerLevel+PhotonGameManager.instance.parameters.powerLevelMaxGap < GameRoomManager.instance.levelGenerator.levelPowerMax)
                        {
                            usedPowerLevel *= Mathf.RoundToInt(PhotonGameManager.instance.parameters.powerLevelMaxGapScale);
                        }
                         healthMax += healthMax * (usedPowerLevel - 1) * PhotonGameManager.instance.parameters.powerLevelDemodificatorForHealth;
                            shieldsMax += shieldsMax *  (usedPowerLevel - 1) * PhotonGameManager.instance.parameters.powerLevelDemodificatorForHealth;
                }
                else {
                            // Otherwise the larger of the level power and the player power is
                            // used.
                            if (GameRoomManager.instance.levelGenerator.levelPower > PlayerInventoryRoom.instance.powerLevel) {
                                powerGAP = GameRoomManager.instance.levelGenerator.levelPower;
                    }
                    else {
                                    powerGAP = PlayerInventoryRoom.instance.powerLevel;

                    }
                    usedPowerLevel = powerGAP;
                            healthMax += healthMax * (powerGAP - 1) * PhotonGameManager.instance.parameters.powerLevelDemodificatorForHealth;
                            shieldsMax += shieldsMax * (powerGAP - 1) * PhotonGameManager.instance.parameters.powerLevelDemodificatorForHealth;

                            // A player below the level minimum adds a further bonus, proportional
                            // to how far their power is below levelPower.
                            if (PlayerInventoryRoom.instance.powerLevel < GameRoomManager.instance.levelGenerator.levelPowerMin) {
                                healthMax += healthMax * PhotonGameManager.instance.parameters.powerLevelDemodificatorForEnemies * (GameRoomManager.instance.levelGenerator.levelPower - PlayerInventoryRoom.instance.powerLevel);
                                shieldsMax += healthMax * PhotonGameManager.instance.parameters.powerLevelDemodificatorForEnemies * (GameRoomManager.instance.levelGenerator.levelPower - PlayerInventoryRoom.instance.powerLevel);

                        }
                    }
            }
            else
                {
                        // On the non-enemy path, the smaller of the player power and levelPowerMax
                        // is taken. Example: player 10, levelPowerMax 20, gap 5, gap scale 2;
                        // since 10 + 5 < 20, the value becomes round(10 / 2) = 5. It is never
                        // allowed below 1.
                        if (GameRoomManager.instance && PlayerInventoryRoom.instance && GameRoomManager.instance.levelGenerator) {
                            if (GameRoomManager.instance.levelGenerator.levelPowerMax < PlayerInventoryRoom.instance.powerLevel){
                                powerGAP = GameRoomManager.instance.levelGenerator.levelPowerMax; 
                    }
                    else {
                                    powerGAP = PlayerInventoryRoom.instance.powerLevel;

                    }
                            if (PlayerInventoryRoom.instance.powerLevel + PhotonGameManager.instance.parameters.powerLevelMaxGap < GameRoomManager.instance.levelGenerator.levelPowerMax)
                            {
                                powerGAP = Mathf.RoundToInt(powerGAP / PhotonGameManager.instance.parameters.powerLevelMaxGapScale);
                            }
                            if (powerGAP < 1) {
                        powerGAP = 1;
                    }
                    usedPowerLevel = powerGAP;
                    healthMax += healthMax * (powerGAP - 1) * PhotonGameManager.instance.parameters.powerLevelDemodificatorForHealth;
                    shieldsMax += shieldsMax * (powerGAP - 1) * PhotonGameManager.instance.parameters.powerLevelDemodificatorForHealth;

                }
            }
        }
        
        // Both values are refilled to the new maxima on every call, whichever branch ran.
        health = healthMax;
        shields = shieldsMax;

        if (uiStats)
        {
            uiStats.healthShieldsBar.SetHealth(healthMax, healthMax);
            uiStats.healthShieldsBar.SetShields(shieldsMax, shieldsMax);
        }

        if (statusEffectsManager)
            statusEffectsManager.usedPowerLevel = usedPowerLevel;

    }

    public void DamageTaken(float damageAverage, LivingForm from)
    {
        // Toggling the object off and on restarts its effect on each hit while shields are up.
        if (shields > 0 && shieldDamageEffectObject)
        {
            shieldDamageEffectObject.SetActive(false);
            shieldDamageEffectObject.SetActive(true);

            // Faces the attacker only within 15 units, using this effect's own height so the turn
            // stays horizontal.
            if (from && Vector3.Distance(from.transform.position, transform.position) < 15)
            {
                Vector3 newFromPosition = from.transform.position;
                newFromPosition.y = shieldDamageEffectObject.transform.position.y;

                shieldDamageEffectObject.transform.LookAt(newFromPosition);
            }
        }

        lastDamageTakenTime = Time.time;
        takeDamage_Event.Invoke(damageAverage, from);

        if (health <= 0f)
        {
            healthIsZero.Invoke();
        }
    }

    public void TakeDamage(float damageAverage, LivingForm from, float shieldsMultipler = 0, float healthMultipler = 0)
    {
        // There are three cases: shields cover the hit, shields are empty, or shields absorb part
        // of it. Each multiplier adds a share of the damage to the layer it hits. Example: shields
        // 30, damage 50, healthMultipler 0.5; the remaining 20 reaches health as 20 + 10 = 30.
        if (shields >= damageAverage)
        {
            // The check uses the raw damage but the subtraction includes the multiplier, hence the
            // clamp to zero.
            shields -= damageAverage + damageAverage * shieldsMultipler;
            if (shields < 0)
            {
                shields = 0;
            }
        }
        else if (shields == 0)
        {
            health -= damageAverage + damageAverage * healthMultipler;
            if (health < 0)
            {
                health = 0;
            }
        }
        else if (shields < damageAverage)
        {
            damageAverage -= shields;
            shields = 0;
            health -= damageAverage + damageAverage * healthMultipler;
            if (health < 0)
            {
                health = 0;
            }
        }

        if (lockOn1hp && health <= 0f)
        {
            health = 1;
        }

        // DamageTaken receives the raw amount without multipliers, reduced by the absorbed shields
        // in the split case.
        DamageTaken(damageAverage, from);
    }

    /// <summary>
    /// Health is clamped to healthMax, and the damage event with 0 and a null source lets listeners
    /// refresh without a hit.
    /// </summary>
    public void AddHealth (float in_health)
    {
        health += in_health;
        if (health > healthMax)
        {
            health = healthMax;
        }

        takeDamage_Event.Invoke(0, null);
    }

    /// <summary>
    /// in_percent is a fraction, so 0.25 on a healthMax of 200 adds 50.
    /// </summary>
    public void AddHealthPercentFloat(float in_percent)
    {
        health += healthMax * in_percent;
        if (health > healthMax)
        {
            health = healthMax;
        }

        takeDamage_Event.Invoke(0, null);
    }

    private IEnumerator ShieldRecovery()
    {
        while (true)
        {
            yield return waitShield;

            // Dead forms never regrow shields, and the delay is measured from the last DamageTaken
            // call.
            if (health > 0 && shields < shieldsMax && Time.time - lastDamageTakenTime > shieldRecoveryDamageDelay)
            {
                shields += shieldRecoveryRate * shieldsMax;
                if (shields > shieldsMax)
                {
                    shields = shieldsMax;
                }

                shieldsValueChanged.Invoke(shields, shieldsMax);

                if (uiStats)
                {
                    uiStats.healthShieldsBar.SetShields(shields, shieldsMax);
                }
            }
        }
    }

    /// <summary>
    /// For code that changes shields or shieldsMax directly: clamps the value and pushes it to
    /// listeners and the bar.
    /// </summary>
    public void ShieldsGotUpdate()
    {
        if (shields > shieldsMax)
            shields = shieldsMax;

        shieldsValueChanged.Invoke(shields, shieldsMax);

        if (uiStats)
        {
            uiStats.healthShieldsBar.SetShields(shields, shieldsMax);
        }
    }

    // Applying statuse effect
    public void TakeEffect(LivingFormStatusEffect in_Effect)
    {
        TakeEffect(in_Effect.statusEffect, in_Effect.currentEffectTime, in_Effect.currentEffectDamagePerTick, in_Effect.currentEffectTickTime);
    }

    public void TakeEffect(ELivingFormStatus in_effect, float in_time, float in_damagePerTick, float in_TickTime)
    {
        // Both countdowns start full, so the first tick of damage lands after one tick interval.
        LivingFormStatusEffect newEffect = new LivingFormStatusEffect
        {
            statusEffect = in_effect,
            currentEffectTime = in_time,
            currentEffectTimeLeft = in_time,
            currentEffectDamagePerTick = in_damagePerTick,
            currentEffectTickTime = in_TickTime,
            currentEffectTickTimeLeft = in_TickTime
        };

        // Only the first matching type is used. Each call adds its own instance, so several
        // effects of one kind can run at once, and an unlisted kind is dropped.
        foreach (LivingFormStatusEffectType effectType in effectTypes)
        {
            if (effectType.statusEffect == newEffect.statusEffect)
            {
                statusEffects.Add(newEffect);
                StartCoroutine(EffectEnumerator(newEffect, effectType.statusEffectImageObject));
                break;
            }
        }
    }

    // Check if this living form is under this status effect
    public bool IsUnderEffect(ELivingFormStatus in_effect)
    {
        foreach (LivingFormStatusEffect se in statusEffects)
        {
            if (se.statusEffect == in_effect)
            {
                return true;
            }
        }

        return false;
    }

    // Apply polayer status effects
    private IEnumerator EffectEnumerator(LivingFormStatusEffect in_Effect, Image in_EffectImage)
    {
        // Time advances by fixedDeltaTime once per WaitForFixedUpdate, so the duration follows
        // physics steps.
        if (in_EffectImage)
        {
            in_EffectImage.transform.gameObject.SetActive(true);
        }

        statusEffectsUpdate.Invoke();
        

        while (in_Effect.currentEffectTimeLeft > 0)
        {
            // Instances of one kind share an icon. When one instance ends it hides the icon, and
            // any instance still running turns it back on here.
            if (in_EffectImage && !in_EffectImage.transform.gameObject.activeInHierarchy)
                in_EffectImage.transform.gameObject.SetActive(true);

            in_Effect.currentEffectTimeLeft -= Time.fixedDeltaTime;

            // A tick time of zero or less makes the effect last its full duration without dealing
            // damage.
            if (in_Effect.currentEffectTickTime > 0)
            {
                in_Effect.currentEffectTickTimeLeft -= Time.fixedDeltaTime;
                
                if (in_Effect.currentEffectTickTimeLeft <= 0)
                {
                    in_Effect.currentEffectTickTimeLeft = in_Effect.currentEffectTickTime;

                    // Ticks scale with power level: 5 per tick at usedPowerLevel 3 with a weapons
                    // factor of 0.5 deals 5 + 5 * 2 * 0.5 = 10. Tick damage ignores shields and
                    // does not go through DamageTaken, so it neither resets the regeneration delay
                    // nor fires healthIsZero.
                    float damage = in_Effect.currentEffectDamagePerTick + in_Effect.currentEffectDamagePerTick * (usedPowerLevel - 1) * PhotonGameManager.instance.parameters.powerLevelDemodificatorForWeapons;
                    health -= damage;
                    if (lockOn1hp && health <= 0f)
                    {
                        health = 1;
                    }

                    takeDamage_Event.Invoke(damage, null);
                }
            }

            yield return new WaitForFixedUpdate();
        }

        statusEffects.Remove(in_Effect);
        statusEffectsUpdate.Invoke();

        if (in_EffectImage)
        {
            in_EffectImage.transform.gameObject.SetActive(false);
        }
    }


    public void StartStatusEffect(StatusEffectStats in_stats, LivingForm in_LivingForm)
	{
		// On a player, only the owning client applies the effect, and it raises the event only
		// when the manager reports that the effect started. Other clients' copies do nothing.
		// Non-players apply the effect without raising the event.
		if (isPlayer && m_PhotonView.isMine)
        {
            if (statusEffectsManager && statusEffectsManager.StartEffect(in_stats, in_LivingForm))
            {
                updateStatusEffect_Event.Invoke(in_stats, in_LivingForm);
            }
            
        }
        else if (!isPlayer && statusEffectsManager)
        {
            statusEffectsManager.StartEffect(in_stats, in_LivingForm);
        }
    }

    public void AIAttackerAdd(AI_StateController controller)
    {
        // Full lists and controllers already present are both ignored, so each attacker appears at
        // most once.
        if (this.underAttackBy.Count >= maxUnderAttackCount)
            return;

        bool contain = false;
        foreach (var AIController in underAttackBy)
        {
            if (AIController == controller)
            {
                contain = true;
                break;
            }
        }

        if (!contain)
        {
            this.underAttackBy.Add(controller);
        }
    }

    public void AIAttackerRemove (AI_StateController controller)
    {
        // Removes the first matching entry; a controller that is not in the list changes nothing.
        this.underAttackBy.Remove(controller);
    }

    public bool AIAttackerCheck (AI_StateController controller)
    {
        foreach (var AIController in underAttackBy)
        {
            if (AIController == controller)
            {
                return true;
            }
        }

        return false;
    }

    public int AIAttackerCount ()
    {
        return underAttackBy.Count;
    }
}
}
