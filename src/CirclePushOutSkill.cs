/*
 * Knocks players outward from this object's position. UseEffect starts a sequence: an initial
 * wait, a "TouchDown" animator trigger, a second wait, then both effect objects are shown. One
 * sphere overlap test pushes every Player-tagged CharacterController in range, after which come a
 * post-effect wait and the cooldown. The effect group decides whether players are affected at all.
 * OnDisable resets the skill flags and hides both effect objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dalvinia;

public class CirclePushOutSkill : SpecialSkill
{
    public float affectRange = 5f;
    public float forceSize = 1f;
    public float effectTimeInitial = 0.1f;
    public float effectTimeAfterAnimation = 0.1f;
    public float effectTimePost = 1f;
    public EEffectAffectGroup affectGroup;
    public float effectCooldown = 3f;
    public LayerMask affectMask;

    public bool autoDestroy;

    public GameObject effectObject;
    public GameObject effectObject2;

    public Color debugColor;

    /// <summary>
    /// Draws the affect radius in the editor while the object is selected, so affectRange can be
    /// tuned visually.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = debugColor;
        Gizmos.DrawSphere(this.transform.position, affectRange);
    }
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
        if (effectObject2)
        {
            effectObject2.SetActive(false);
        }
    }


    public IEnumerator EffectSequesnce()
    {
        skillStarted = true;
        skillCompleted = false;
        yield return new WaitForSeconds(effectTimeInitial);
        if (animator)
        {
            animator.SetTrigger("TouchDown");
        }
        yield return new WaitForSeconds(effectTimeAfterAnimation);
        // Both effect objects are assumed to be assigned here, unlike in OnDisable, which checks
        // for them.
        effectObject.SetActive(true);
        effectObject2.SetActive(true);
        // Zero cast distance: only colliders overlapping the sphere at its start are hit, filtered by the mask.
        RaycastHit[] hits = Physics.SphereCastAll(transform.position, affectRange, Vector3.up, 0f, affectMask);
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider.gameObject.CompareTag("Player"))
            {
                if (affectGroup == EEffectAffectGroup.player || affectGroup == EEffectAffectGroup.all)
                {
                    dalvinia.CharacterController characterController = hit.collider.GetComponent<dalvinia.CharacterController>();
                    if (characterController)
                    {
                        // The push points from the skill's center to the player and has length
                        // forceSize. For example, a player offset by (3,0,4) is pushed along
                        // (0.6,0,0.8) * forceSize. A player exactly at the center gets a zero
                        // vector from normalized, so no push.
                        characterController.PushEffect((hit.collider.transform.position - transform.position).normalized * forceSize, 1f);
                    }
                }
            }
        }

        yield return new WaitForSeconds(effectTimePost);
        skillCompleted = true;
        skillOnCooldown = true;
        yield return new WaitForSeconds(effectCooldown);
        skillOnCooldown = false;
    }
}
