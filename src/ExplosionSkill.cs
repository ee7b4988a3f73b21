/*
 * Makes a character blow itself up. After a warning and an animation, it plays FMOD sounds, shakes
 * the camera and damages every LivingForm within affectRange, then drives its own LivingForm to
 * zero. Damage is rescaled from the level generator's power each time the component is enabled.
 * The two FMOD event instances are created once in Start and reused for every run, with their 3D
 * position refreshed from this object before each start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using dalvinia;
using FMOD;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class ExplosionSkill : SpecialSkill
{
    // the time to wait till the attack effect
    public float effectTimeInitial = 0.1f;

    // the time to wait till the attack effect
    public float effectTimeInitialAfterAnimation = 0.1f;

    // additional timer to wait before stopping attack
    public float effectTimeAfterEffect = 1;

    // the cooldown after use
    public float effectCooldown = 3;

    public float damageBase;
    [HideInInspector] public float damage;

    public EEffectAffectGroup affectGroup;
    public GameObject effectObject;
    public GameObject warningObject;
    public LayerMask affectMask;

    // affect range.
    public float affectRange = 5f;

    [EventRef]
    public string FMODEvent_TriggerSound;

    private EventInstance eventInstance_TriggerSound;

    [EventRef]
    public string FMODEvent_ExplosionSound;

    private EventInstance eventInstance_ExplosionSound;

    public ShakeTransformEventData cameraShakeProfile;

    private void Start()
    {
        eventInstance_TriggerSound = RuntimeManager.CreateInstance(FMODEvent_TriggerSound);
        eventInstance_ExplosionSound = RuntimeManager.CreateInstance(FMODEvent_ExplosionSound);
    }

    public void DamageTaken(float dmg, LivingForm lf)
    {
    }

    public override void UseEffect()
    {
        StartCoroutine(EffectSequesnce());
    }

    /// <summary>
    /// Damage grows linearly with level power: damage = base + base × (levelPower − 1) × modifier.
    /// For example, base 10, power 3 and modifier 0.5 give 10 + 10 × 2 × 0.5 = 20, while power 1
    /// leaves the base value unchanged.
    /// </summary>
    private void OnEnable()
    {
        skillStarted = false;
        skillCompleted = true;
        skillOnCooldown = false;

        if (GameRoomManager.instance.levelGenerator)
        {
            damage = damageBase +
                     damageBase * (GameRoomManager.instance.levelGenerator.levelPower - 1) *
                     PhotonGameManager.instance.parameters.powerLevelDemodificatorForWeapons;
        }
        else
        {
            damage = damageBase;
        }
    }

    private void OnDisable()
    {
        warningObject.SetActive(false);
        effectObject.SetActive(false);
        if (animator)
        {
            animator.SetBool("UseSkill", false);
        }
    }

    public IEnumerator EffectSequesnce()
    {
        skillStarted = true;
        skillCompleted = false;
        warningObject.SetActive(true);
        yield return new WaitForSeconds(effectTimeInitial);
        if (animator)
        {
            animator.SetBool("UseSkill", true);
        }

        eventInstance_TriggerSound.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject));
        eventInstance_TriggerSound.start();

        yield return new WaitForSeconds(effectTimeInitialAfterAnimation);
        warningObject.SetActive(false);
        effectObject.SetActive(true);

        if (GameRoomManager.instance && cameraShakeProfile && GameRoomManager.instance.cameraShake)
        {
            GameRoomManager.instance.cameraShake.AddShakeEvent(cameraShakeProfile, transform);
        }

        eventInstance_ExplosionSound.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject));
        // The trigger sound fades out as the explosion sound starts, so the two overlap only
        // briefly.
        eventInstance_TriggerSound.stop(STOP_MODE.ALLOWFADEOUT);
        eventInstance_ExplosionSound.start();

        SpreadDamage();
        yield return new WaitForSeconds(effectTimeAfterEffect);
        // After the effect time, the owner's shields and health are emptied and it is reported as
        // taking 999 damage from itself.
        livingForm.shields = 0;
        livingForm.health = 0;
        livingForm.DamageTaken(999, livingForm);

        skillCompleted = true;
        skillOnCooldown = true;
        yield return new WaitForSeconds(effectCooldown);
        skillOnCooldown = false;
    }

    public void SpreadDamage()
    {
        // With zero cast distance, this gathers colliders overlapping a sphere of affectRange
        // around this position, filtered by affectMask. affectGroup is not consulted, and the loop
        // below skips the owner's own LivingForm.
        RaycastHit[] hitObjects = Physics.SphereCastAll(transform.position, affectRange, Vector3.up, 0f, affectMask);

        foreach (var HitObj in hitObjects)
        {
            LivingForm lf = HitObj.collider.GetComponent<LivingForm>();
            if (lf && livingForm != lf)
            {
                // Shields absorb first and the remainder reaches health. With damage 30 and
                // shields 10, hpDamage is 20, shields fall to 0 and health loses 20. With shields
                // 50, shields drop to 20 and health is untouched because hpDamage is negative.
                float hpDamage = damage;
                if (lf.shields > 0)
                {
                    hpDamage -= lf.shields;

                    lf.shields -= damage;

                    if (lf.shields < 0)
                        lf.shields = 0;
                }

                if (hpDamage > 0 && lf.health > 0 && lf.shields == 0)
                {
                    lf.health -= hpDamage;
                    if (lf.health < 0)
                        lf.health = 0;
                }

                // Numbers are shown only for Player-tagged targets with damage of at least 1, and
                // they show the full damage, not the part that reached health.
                if (damage >= 1 && HitObj.collider.gameObject.CompareTag("Player"))
                {
                    FloatingTextController.CreateFloatingText(damage.ToString("F0"), HitObj.collider.gameObject.transform,
                        new Vector3(UnityEngine.Random.Range(-0.1f, 1f),
                            UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f)), EDamageType.slash);
                }


                // DamageTaken receives the full damage after this method has already changed
                // shields and health.
                lf.DamageTaken(damage, livingForm);
            }
        }
    }
}
