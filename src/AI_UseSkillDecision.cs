/*
 * Decision that says whether the AI should use its special skill now; when it says yes, it also
 * picks a random movePoint near the AI. Only the owner of the spawner's PhotonView decides. The
 * main path needs a chase target, an allowed weapon, a distance inside the skill's range, a ready
 * skill, and the optional not-targeted and not-alone conditions; on success it also releases
 * cover. If the main path fails, a fallback fires the skill at exactly 1 health when the skill
 * allows that.
 */
using UnityEngine;
using dalvinia;

[CreateAssetMenu(menuName = "PluggableAI/Desitions/Use Skill")]
public class AI_UseSkillDecision : AI_Decision
{
	public bool needToBeNotTargeted;
	public bool needToBeNotAlone;
	/// <summary>
	/// Scratch value, overwritten each time a movePoint is chosen; it is private, so the inspector
	/// never sets it.
	/// </summary>
	private float redislocateRange;
	public float aloneDistance = 5;
	public bool needToTryOnLowHP = true;
	public override bool Decide(AI_StateController controller)
	{
		return UseSkill(controller);
	}

	public bool UseSkill(AI_StateController controller)
	{
		if (controller.specialSkill != null)
        {
            // Non-owners always get false, so only one client drives skill use.
            if (controller.m_AI_Spawner.m_PhotonView.isMine)
            {
				// For a skill that can't be used while reloading, a reloading weapon ends the
				// decision with false, which also skips the low-health fallback.
				if(!controller.specialSkill.canUseWhileReloading)
                    if (controller.IsCurrentWeaponReloading())
                        return false;

                if (controller.chaseTarget)
                {
                    // Melee weapons block the main path unless the skill sets isSwordAllowed.
                    if (controller.GetCurrentWeaponType() != EBaseWeaponStatsWeaponType.melee || controller.specialSkill.isSwordAllowed)
                    {
                        float distanceToChaseTarget = Vector3.Distance(controller.transform.position, controller.chaseTarget.position);
                        // Both bounds are exclusive; with distanceMin 2 and distanceMax 8, a
                        // target at 5 passes and one at exactly 8 fails.
                        if (distanceToChaseTarget < controller.specialSkill.distanceMax && distanceToChaseTarget > controller.specialSkill.distanceMin)
                        {
                            // The skill must be off cooldown, not started, and marked completed.
                            if (!controller.specialSkill.skillOnCooldown && !controller.specialSkill.skillStarted && controller.specialSkill.skillCompleted)
                            {
                                // When needToBeNotTargeted is set, the AI must not be under
                                // selection; when it is clear, this check always passes.
                                if (!needToBeNotTargeted || !controller.isUnderSelection)
                                {
                                    // In the same way, needToBeNotAlone requires another AI within
                                    // aloneDistance.
                                    if (!needToBeNotAlone || controller.IsThereAnyOtherAIAround(aloneDistance, true))
                                    {
                                        // movePoint is random within a square of half-size
                                        // redislocateRange on X and Z around the AI, with Y
                                        // unchanged; a range of 3 gives offsets between -3 and 3.
                                        redislocateRange = Random.Range(controller.specialSkill.redislocateRangeMin, controller.specialSkill.redislocateRangeMax);
                                        controller.movePoint = controller.transform.position + new Vector3(Random.Range(-redislocateRange, redislocateRange), 0, Random.Range(-redislocateRange, redislocateRange));
                                        if (controller.coverTarget)
                                        {
                                            controller.coverTarget.capturedBy = null;
                                            controller.coverTarget = null;
                                        }
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }

                // Reached whenever a main-path check failed; this path ignores target, distance
                // and cooldown.
                if (needToTryOnLowHP)
                {
                    // Health must equal exactly 1, not merely be low.
                    if (controller.specialSkill.useOn1hp && controller.livingForm.health == 1)
                    {
                        if (!controller.specialSkill.skillStarted && controller.specialSkill.skillCompleted)
                        {
                            // The agent is stopped only if it is on a NavMesh; unlike the main
                            // path, cover is kept here.
                            if (controller.navMeshAgent.isOnNavMesh)
                            {
                                controller.navMeshAgent.isStopped = true;
                            }
                            redislocateRange = Random.Range(controller.specialSkill.redislocateRangeMin, controller.specialSkill.redislocateRangeMax);
                            controller.movePoint = controller.transform.position + new Vector3(Random.Range(-redislocateRange, redislocateRange), 0, Random.Range(-redislocateRange, redislocateRange));
                            return true;
                        }
                    }
                }

            }
        }

		return false;
	}
}
