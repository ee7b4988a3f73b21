/*
 * Deals circular area damage to players in one or more timed pulses. OnEnable scales damage from
 * damageBase by the level's power and resets the skill flags. UseEffect starts EffectSequesnce,
 * which shows a warning, then for each pulse sets the animator, plays sparks, shows the effect
 * object, and calls SpreadDamage. After the pulses it runs the cooldown. SpreadDamage hits
 * colliders tagged Player, drains shields before health, shows floating damage numbers, and
 * reports each hit through DamageTaken.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dalvinia;

public class CircleDamageAreaSkill : SpecialSkill
{
    public float damageBase;
    [HideInInspector]
    public float damage;
    public int pulses = 1;
    public float effectTimeInitial = 0.1f;
    public float effectTimePulse = 1f;
    public float effectCooldown = 3f;
    public float effectTimeAfterAnimation = 1f;
    public float effectTimeAfterParticles = 1f;
    public float effectTimeAfterPulseActivation = 1f;
    public float affectRange = 5f;
    public EEffectAffectGroup affectGroup;
    public GameObject effectObject;
    public GameObject warningObject;
    public LayerMask affectMask;
    public ParticleSystem sparksParticles;

    private int pulsesDone = 0;
    public override void UseEffect()
    {
        StartCoroutine(EffectSequesnce());
    }

    private void OnEnable()
    {
        if (GameRoomManager.instance.levelGenerator)
        {
            // Each level of power above 1 adds damageBase times the demodificator. For example,
            // damageBase 10, levelPower 3 and a factor of 0.5 give 10 + 10 * 2 * 0.5 = 20. At
            // levelPower 1 the damage equals damageBase.
            damage = damageBase + damageBase * (GameRoomManager.instance.levelGenerator.levelPower - 1) * PhotonGameManager.instance.parameters.powerLevelDemodificatorForWeapons;
        }
        else
        {
            damage = damageBase;
        }
        skillStarted = false;
        skillCompleted = true;
        skillOnCooldown = false;
        sparksParticles.Stop();
    }

    private void OnDisable()
    {
        warningObject.SetActive(false);
        effectObject.SetActive(false);
        sparksParticles.Stop();
    }

    public IEnumerator EffectSequesnce()
    {
        skillStarted = true;
        skillCompleted = false;
        warningObject.SetActive(true);
        yield return new WaitForSeconds(effectTimeInitial);
        warningObject.SetActive(false);
        // With pulses set to 0 no damage is dealt, but the skill still completes and goes on
        // cooldown.
        for (int i = 0; i < pulses; i++)
        {
            if (animator)
            {
                animator.SetBool("UseSkill", true);
            }
            yield return new WaitForSeconds(effectTimeAfterAnimation);
            sparksParticles.Play();
            yield return new WaitForSeconds(effectTimeAfterParticles);
            // Nothing in the loop hides the effect object again, so it stays active after the
            // first pulse until OnDisable runs.
            effectObject.SetActive(true);
            yield return new WaitForSeconds(effectTimeAfterPulseActivation);
            SpreadDamage();
            if (animator)
            {
                animator.SetBool("UseSkill", false);
            }
            yield return new WaitForSeconds(effectTimePulse);
        }
        // Clears UseSkill again after the loop, which also covers the case where the loop never
        // ran.
        if (animator)
        {
            animator.SetBool("UseSkill", false);
        }
        skillCompleted = true;
        skillOnCooldown = true;
        yield return new WaitForSeconds(effectCooldown);
        skillOnCooldown = false;
        skillStarted = false;
    }

    public void SpreadDamage()
    {
        // Zero-length sweep collects colliders overlapping the sphere, filtered by affectMask.
        RaycastHit[] hits = Physics.SphereCastAll(this.transform.position, affectRange, Vector3.up, 0f, affectMask);
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider.gameObject.CompareTag("Player"))
            {
                // Only the player and all groups hurt players; other groups make this skill harmless
                // to them.
                if (affectGroup == EEffectAffectGroup.player || affectGroup == EEffectAffectGroup.all)
                {
                    LivingForm form = hit.collider.GetComponent<LivingForm>();
                    if (form)
                    {
                        // Shields absorb the whole hit, and any excess is discarded rather than
                        // carried into health. For example, shields 5 and damage 8 leave shields
                        // at 0 and health unchanged.
                        if (form.shields > 0f)
                        {
                            form.shields -= this.damage;
                            if (form.shields < 0)
                            {
                                form.shields = 0f;
                            }
                        }
                        else if (form.health > 0f)
                        {
                            form.health -= this.damage;
                            if (form.health < 0)
                            {
                                form.health = 0f;
                            }
                        }
                        // The text is shown only for hits of at least 1, rounded to a whole number
                        // by "F0". The tag test repeats the outer one and is always true here.
                        if (damage >= 1f && hit.collider.gameObject.CompareTag("Player"))
                        {
                            FloatingTextController.CreateFloatingText(damage.ToString("F0"), hit.collider.gameObject.transform, new Vector3(Random.Range(-0.1f, 1f), Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f)), EDamageType.slash, false);
                        }

                        // This runs even when both shields and health were already 0.
                        form.DamageTaken(damage, this.livingForm);
                    }
                }
            }
        }
    }
}
