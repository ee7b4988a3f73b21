/*
 * Runs a timed skill that slides an effect object in a straight line from startPosition to
 * endPosition. UseEffect starts the sequence: a short wait, a "TouchDown" animator trigger, then a
 * sweep stepped once per physics update. After that come a hold, a cooldown, and a reset of the
 * base class's skillStarted, skillCompleted and skillOnCooldown flags. OnDisable restores those
 * flags and hides the effect, because deactivating the object stops the coroutine partway through.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dalvinia;

public class BladeDirectionalAreaSkill : SpecialSkill
{
    public float damage;
    public int pulses = 1;
    public float effectTimeInitial = 0.1f;
    public float effectTimeAfterAnimation = 0.1f;
    public float effectTime = 1f;
    public float effectTimeAfter = 1f;
    public float effectCooldown = 3f;
    public float affectRange = 5f;
    public EEffectAffectGroup affectGroup;
    public GameObject effectObject;
    public GameObject warningObject;
    public LayerMask affectMask;
    public Transform startPosition;
    public Transform endPosition;

    private int pulsesDone = 0;
    public EffectDamageCollider damageCollider;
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
    }

    public IEnumerator EffectSequesnce()
    {
        skillStarted = true;
        skillCompleted = false;
        // The damage collider is given this skill's livingForm before the effect object is shown.
        damageCollider.livingForm = this.livingForm;
        yield return new WaitForSeconds(effectTimeInitial);
        if (animator)
        {
            animator.SetTrigger("TouchDown");
        }
        yield return new WaitForSeconds(effectTimeAfterAnimation);
        
        effectObject.transform.position = startPosition.position;
        effectObject.SetActive(true);
        float _move = 0f;
        // Progress is added before each wait, so the last step can push _move / effectTime past 1.
        // Vector3.Lerp clamps t, so the object still stops exactly at endPosition. For example,
        // with effectTime 1 and fixedDeltaTime 0.02, the sweep takes 50 steps.
        while (_move < effectTime)
        {
            _move += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();

            // The endpoints are read again on every step, so moving startPosition or endPosition
            // during the sweep bends the path.
            effectObject.transform.position = Vector3.Lerp(startPosition.position, endPosition.position, _move / effectTime);
        }

        yield return new WaitForSeconds(effectTimeAfter);
        skillCompleted = true;
        skillOnCooldown = true;
        yield return new WaitForSeconds(effectCooldown);
        skillOnCooldown = false;
        skillStarted = false;
    }
}
