/*
 * Measures each listed player's distance from the character against the current chase target's
 * distance and moves the chase target to any nearer living player. The character is also moved
 * from the old target's attacker list to the new one's. Nothing happens without a chase target.
 */
using System.Collections.Generic;
using UnityEngine;
using dalvinia;

/// <summary>
/// Retargets to nearer living players; returns true when the target changed.
/// </summary>
[CreateAssetMenuAttribute(menuName = "PluggableAI/Desitions/SwitchTarget")]
public class AI_SwitchTargetDecision : AI_Decision
{
    /// <summary>
    /// Scratch distance, overwritten before each read.
    /// </summary>
    float distance2;

    public override bool Decide(AI_StateController controller)
    {
        return Look(controller);
    }

    public bool Look(AI_StateController controller)
    {
        bool switched = false;

        if (controller.chaseTarget)
        {

            List<GameObject> players = controller.GetPlayers();

            // Each accepted player lowers this bar, so the loop ends on the nearest qualifying
            // player, although earlier accepted players are each assigned in turn.
            float distance1 = Vector3.Distance(controller.chaseTarget.transform.position, controller.transform.position);
            GameObject closestPlayer = null;
            foreach (var item in players)
            {
                if (!item) continue;
                distance2 = Vector3.Distance(item.transform.position, controller.transform.position);
                if (distance2 < distance1)
                {
                    CharacterStats targetStats = item.GetComponent<CharacterStats>();
                    if (targetStats && targetStats.livingForm.health > 0f)
                    {
                        // A non-player target must be less than half as far away: with the current
                        // target at 10, one at 6 is rejected and one at 4 is accepted.
                        if (!targetStats.itIsNotRealPlayer || distance2 * 2f < distance1)
                        {
                            if (!controller.ignoreNonPlayerTargets || !targetStats.itIsNotRealPlayer)
                            {
                                distance1 = distance2;
                                closestPlayer = item;

                                controller.chaseTarget = closestPlayer.transform;
                                // Unregisters the character from the old target's living form
                                // before it registers with the new one.
                                if (controller.chaseTargetLivingForm) controller.chaseTargetLivingForm.AIAttackerRemove(controller);
                                controller.chaseTargetLivingForm = targetStats.livingForm;
                                if (controller.chaseTargetLivingForm) controller.chaseTargetLivingForm.AIAttackerAdd(controller);
                                switched = true;
                            }
                        }
                    }
                }
            }


        }
        return switched;
    }

}
