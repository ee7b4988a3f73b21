/*
 * Drains shields from nearby players and gives them to its owner. EffectSequesnce shows a warning,
 * then for each pulse plays sparks, shows the effect and calls SpreadDamage, and finally holds a
 * cooldown. Damage is rescaled from level power each time the component is enabled. The inherited
 * state flags follow the same started, completed and cooldown order as the other skills.
 */
using System.Collections;
using System.Collections.Generic;
using dalvinia;
using UnityEngine;

public class VampireSkill : SpecialSkill
{
    // number of damage pulses the effect does.
    private int pulsesDone;

    public int pulses = 1;

    // the time to wait till the attack effect appers.
    public float effectTimeInitial = 0.1f;

    // duration of the effect
    public float effectTimePulse = 1f;

    // the cooldown after use
    public float effectCooldown = 3;

    public float damageBase;
    [HideInInspector] public float damage;

    public EEffectAffectGroup affectGroup;
    public GameObject effectObject;
    public GameObject warningObject;
    public ParticleSystem sparksParticles;
    public LayerMask affectMask;

    // affect range.
    public float affectRange = 5f;
    public float effectTimeAfterAnimation = 1;
    public float effectTimeAfterParticles = 1;
    public float effectTimeAfterPulseActivation = 1;


    // overriden virtual function from parent script, SpecialSkill.
    public override void UseEffect()
    {
        StartCoroutine(EffectSequesnce());
    }


    private void OnEnable()
    {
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

        if (animator)
        {
            animator.SetBool("UseSkill", true);
        }

        warningObject.SetActive(true);
        yield return new WaitForSeconds(effectTimeInitial);
        warningObject.SetActive(false);

        // Each pulse waits effectTimeAfterAnimation, effectTimeAfterParticles and
        // effectTimeAfterPulseActivation in turn, 3 seconds in total with the defaults, before
        // dealing damage. effectTimePulse is waited once, after all pulses.
        for (int i = 0; i < pulses; i++)
        {
            yield return new WaitForSeconds(effectTimeAfterAnimation);
            sparksParticles.Play();
            yield return new WaitForSeconds(effectTimeAfterParticles);
            effectObject.SetActive(true);
            yield return new WaitForSeconds(effectTimeAfterPulseActivation);
            SpreadDamage();
        }

        yield return new WaitForSeconds(effectTimePulse);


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
        // Sum of shield points actually removed from all hit players, used to recharge the owner.
        float AllDamage = 0;
        RaycastHit[] hitObjects = Physics.SphereCastAll(transform.position, affectRange, Vector3.up, 0f, affectMask);

        foreach (var HitObj in hitObjects)
        {
            // Only Player-tagged colliders are affected, and affectGroup is not checked.
            if (HitObj.collider.gameObject.CompareTag("Player"))
            {
                dalvinia.LivingForm receiverLF = HitObj.collider.GetComponent<dalvinia.LivingForm>();

                if (receiverLF)
                {
                    // Only shields are reduced here, never health. Each player adds the smaller of
                    // its shields and damage: with damage 20, players holding 50 and 5 shields add
                    // 20 and 5, so the owner gains 25 × 1.2 = 30.
                    if (receiverLF.shields > 0)
                    {
                        if (receiverLF.shields > damage)
                        {
                            AllDamage += damage;
                        }
                        else
                        {
                            AllDamage += receiverLF.shields;
                        }

                        receiverLF.shields -= damage;

                        if (receiverLF.shields < 0)
                            receiverLF.shields = 0;
                    }

                    if (damage >= 1 && HitObj.collider.gameObject.CompareTag("Player"))
                    {
                        FloatingTextController.CreateFloatingText(damage.ToString("F0"), HitObj.collider.gameObject.transform,
                            new Vector3(UnityEngine.Random.Range(-0.1f, 1f),
                                UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f)), EDamageType.slash);
                    }

                    // DamageTaken is called with the full damage even for a player that had no
                    // shields.
                    receiverLF.DamageTaken(damage, livingForm);
                }
            }
        }

        // The owner's shields grow by 120% of the drained amount. ShieldsGotUpdate is called even
        // when nothing was drained.
        livingForm.shields += AllDamage * 1.2f;
        livingForm.ShieldsGotUpdate();
    }
}
