/*
 * Performs a close-range smash. After an indicator and the TouchDown animation trigger, the
 * character faces its target. If the target is still within 3 units after
 * effectTimeAfterAnimation, the effect plays at the target and a status effect and a push are
 * applied. The attack wave object stays shown from the animation until the cooldown ends.
 */
using System.Collections;
using System.Collections.Generic;
using dalvinia;
using UnityEngine;

public class SmashHitDirectionalSkill : SpecialSkill
{
    // the time to wait till the attack effect appers.
    public float effectTimeInitial = 0.1f;

    public bool autoDestroy;

    public EEffectAffectGroup affectGroup;
    public LayerMask affectMask;

    // affect range.
    public float affectRange = 5;

    public GameObject indicatorObject;

    public GameObject effectObject;
    public LivingFormStatusEffect statusEffect;
    public float forceSize = 1f;


    // additional timer to wait before stopping attack
    public float effectTimeAfterAnimation = 0.1f;

    // additional timer to wait before stopping attack
    public float effectTimePost = 1;

    // the cooldown after use
    public float effectCooldown = 3;
    public GameObject attackWave;


    private void OnDrawGizmosSelected()
    {
    }

    // overriden virtual function from parent script, SpecialSkill.
    public override void UseEffect()
    {
        StartCoroutine(EffectSequesnce());
    }

    private void OnDisable()
    {
        skillCompleted = true;
        skillOnCooldown = false;
        skillStarted = false;
        if (effectObject)
        {
            effectObject.SetActive(false);
        }

        if (indicatorObject)
        {
            indicatorObject.SetActive(false);
        }
    }

    public IEnumerator EffectSequesnce()
    {
        skillStarted = true;
        skillCompleted = false;

        if (indicatorObject)
        {
            indicatorObject.SetActive(true);
        }

        yield return new WaitForSeconds(effectTimeInitial);

        if (animator)
        {
            animator.SetTrigger("TouchDown");
        }

        if (attackWave)
        {
            attackWave.SetActive(true);
        }

        livingForm.transform.LookAt(tagetTransform.position);

        yield return new WaitForSeconds(effectTimeAfterAnimation);

        // The distance is measured after the wait, so a target that moved 3 or more units away in
        // that time avoids the hit.
        if (Vector3.Distance(tagetTransform.position, transform.position) < 3)
        {
            if (effectObject)
            {
                effectObject.transform.position = tagetTransform.position;
                effectObject.SetActive(true);
            }

            LivingForm lf = tagetTransform.gameObject.GetComponent<LivingForm>();
            dalvinia.CharacterController cc = tagetTransform.gameObject.GetComponent<dalvinia.CharacterController>();
            // The target itself must carry both a LivingForm and a CharacterController. The push
            // points from this skill to the target with length forceSize, and 1 is passed as its
            // second argument.
            if (lf && cc)
            {
                lf.TakeEffect(statusEffect);
                if (cc)
                {
                    cc.PushEffect((tagetTransform.position - transform.position).normalized * forceSize, 1);
                }
            }
        }
        
        if (indicatorObject)
        {
            indicatorObject.SetActive(false);
        }

        yield return new WaitForSeconds(effectTimePost);

        // skillCompleted turns true before the cooldown wait, while skillStarted stays true until
        // the wait ends.
        skillCompleted = true;
        skillOnCooldown = true;
        yield return new WaitForSeconds(effectCooldown);
        if (attackWave)
        {
            attackWave.SetActive(false);
        }
        skillOnCooldown = false;
        skillStarted = false;
    }
}
