/*
 * Drives a timed ram attack for an AI character. UseEffect starts EffectSequesnce, which shows an
 * indicator and plays the ram animation. It then turns the controller toward a point ramRange
 * ahead, shows the effect, hides everything and holds a cooldown. While the sequence runs, the
 * navigation agent is switched off, but only where the spawner's PhotonView is owned locally.
 * OnDisable resets the inherited state flags and hides the visuals, so an interrupted run does not
 * leave the skill marked as running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DirectionalRamSkill : SpecialSkill
{
    public bool autoDestroy;

    public EEffectAffectGroup affectGroup;
    public LayerMask affectMask;

    public GameObject indicatorObject;

    public GameObject effectObject;
    public float ramRange = 15;
    public float ramSpeed = 15;
    public float forceSize = 1f;
    public float effectTimeInitial = 0.1f;

    // additional timer to wait before stopping attack
    public float effectTimeAfterAnimation = 0.1f;

    // additional timer to wait before stopping attack
    public float effectTimePost = 1;

    // the cooldown after use
    public float effectCooldown = 3;

    /// <summary>
    /// Target point of the ram, drawn by the selected-object gizmo. It is first set from the facing
    /// direction, then moved onto the position of any Navigation collider hit along the way.
    /// </summary>
    private Vector3 moveTo;

    /// <summary>
    /// Yellow while the ram is underway and red once the post-effect wait ends, so the gizmo shows
    /// which phase the last run reached.
    /// </summary>
    private Color debugDrawColor = Color.yellow;

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = debugDrawColor;
        Gizmos.DrawLine(transform.position + Vector3.up * 1, moveTo);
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

        if (animator)
        {
            animator.SetBool("RamSkill", false);
        }
    }

    public IEnumerator EffectSequesnce()
    {
        if (statesController.m_AI_Spawner.m_PhotonView.isMine)
        {
            statesController.navMeshAgent.enabled = false;
        }
        skillStarted = true;
        skillCompleted = false;
        if (indicatorObject)
        {
            indicatorObject.SetActive(true);
        }
        yield return new WaitForSeconds(effectTimeInitial);
        if (animator)
        {
            animator.SetBool("RamSkill", true);
        }
        // The direction is read from the controller's forward after the body turns toward the
        // target. moveTo lies ramRange units along that direction from this skill, for example 15
        // units ahead with the defaults.
        livingForm.transform.LookAt(tagetTransform.position);
        Vector3 direction = statesController.transform.forward;

        moveTo = transform.position + direction * ramRange;
        statesController.transform.LookAt(moveTo);
        yield return new WaitForSeconds(effectTimeAfterAnimation);
        if (effectObject)
        {
            effectObject.SetActive(true);
        }

        float time = effectTimeAfterAnimation;

        LayerMask lmask = LayerMask.GetMask("Navigation");

        RaycastHit hit;
        // Casts from one unit above the skill along the ram direction, against the Navigation
        // layer only. If something is hit within ramRange, moveTo snaps to that collider's
        // transform position.
        Physics.Raycast(new Ray(transform.position + Vector3.up * 1, direction), out hit, ramRange, lmask);
        debugDrawColor = Color.yellow;
        if (hit.collider != null)
        {
            moveTo = hit.collider.transform.position;
        }

        if (statesController.m_AI_Spawner.m_PhotonView.isMine)
        {
            statesController.navMeshAgent.enabled = true;
        }

        yield return new WaitForSeconds(effectTimePost);

        debugDrawColor = Color.red;
        if (effectObject)
        {
            effectObject.SetActive(false);
        }

        if (indicatorObject)
        {
            indicatorObject.SetActive(false);
        }

        if (animator)
        {
            animator.SetBool("RamSkill", false);
        }

        skillCompleted = true;
        skillOnCooldown = true;
        yield return new WaitForSeconds(effectCooldown);
        skillOnCooldown = false;
        skillStarted = false;
    }
}
