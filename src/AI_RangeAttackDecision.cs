/*
 * Decides whether the character should stop and fire a ranged attack: first at its current chase
 * target, and otherwise at the first listed player that qualifies. A target qualifies when it is
 * closer than the weapon attack range divided by rangeDelimeter, has health above zero, and
 * nothing on the Navigation layer blocks a line between points 2 units above both positions. On
 * success the character halts its nav agent (unless runWhileShoot is set), syncs the stopped
 * state, clears attackState when an attack is ready and drops stealth. A character that can be
 * scared and has no bravery left never attacks here.
 */
using System.Collections.Generic;
using UnityEngine;
using dalvinia;

[CreateAssetMenuAttribute(menuName = "PluggableAI/Desitions/Range Attack")]
public class AI_RangeAttackDecision : AI_Decision
{
    public float minimalHealth = 10f;
    /// <summary>
    /// Divides the weapon attack range, so a range of 20 and a value of 4 means targets must be
    /// nearer than 5 units.
    /// </summary>
    [Range(1f, 4f)]
    public float rangeDelimeter = 1f;

    public override bool Decide(AI_StateController controller)
    {
        return RangeAttackDecision(controller);
    }

    public bool RangeAttackDecision(AI_StateController controller)
    {
        // Runs on every call, before any check and whether or not an attack follows.
        controller.AnimatorMove();

        if (controller.bravery > 0f || !controller.couldBeScared)
        {
            LayerMask layerMask = LayerMask.GetMask("Navigation");

            if (controller.chaseTarget && !Physics.Linecast(controller.chaseTarget.transform.position + Vector3.up * 2f, controller.transform.position + Vector3.up * 2f, layerMask) &&  Vector3.Distance(controller.chaseTarget.transform.position, controller.transform.position) < (controller.GetCurrentWeaponAttackRange() / rangeDelimeter))
            {
                CharacterStats targetStats = controller.chaseTarget.GetComponent<CharacterStats>();
                if (targetStats && targetStats.livingForm.health > 0f)
                {
                    if (controller.navMeshAgent.isOnNavMesh && !controller.runWhileShoot) controller.navMeshAgent.isStopped = true;
                    controller.SyncStoppedAgent(true);
                    if (controller.attackReady) controller.attackState = EAI_AttackState.none;
                    if (controller.stealthIsActive) controller.Stealth(false);
                    // Only the existing chase target gets this call, with half the current range
                    // (10 for a range of 20) and 3 seconds; players picked from the list below do
                    // not.
                    controller.ExtendWeaponRangeForSomeTime(controller.GetCurrentWeaponAttackRange()/2f, 3f);
                    return true;
                }
            }

            List<GameObject> players = controller.GetPlayers();
            foreach (var item in players)
            {
                if (!item) continue;

                if (Vector3.Distance(item.transform.position, controller.transform.position) < (controller.GetCurrentWeaponAttackRange() / rangeDelimeter) && !Physics.Linecast(item.transform.position + Vector3.up * 2f, controller.transform.position + Vector3.up * 2f, layerMask))
                {
                    CharacterStats targetStats = item.GetComponent<CharacterStats>();
                    if (targetStats && targetStats.livingForm.health > 0f)
                    {
                        // Non-player targets are skipped only when ignoreNonPlayerTargets is set.
                        if (!controller.ignoreNonPlayerTargets || !targetStats.itIsNotRealPlayer)
                        {
                            // SyncChaseTarget is called only when the target actually changes.
                            if (controller.chaseTarget != item.transform)
                            {
                                controller.chaseTarget = item.transform;
                                controller.SyncChaseTarget();
                            }
                            if (controller.navMeshAgent.isOnNavMesh && !controller.runWhileShoot) controller.navMeshAgent.isStopped = true;
                            controller.SyncStoppedAgent(true);
                            if (controller.attackReady) controller.attackState = EAI_AttackState.none;
                            if (controller.stealthIsActive) controller.Stealth(false);
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }
}
