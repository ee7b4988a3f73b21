/*
 * Decision that retargets the AI onto an explosive barrel near its current chase target. It runs
 * when a target exists, the weapon is not reloading, and more than minTimeFromLastDecisionTimer_1
 * seconds have passed since lastDecisionTimer_1. It sphere-casts upward from the target for
 * Barrel-tagged DestructableObjects marked isExplosion. The first match becomes the chase target,
 * and attacker registration moves to its LivingForm. If nothing qualifies, a barrel that is still
 * the target is dropped.
 */
using UnityEngine;
using dalvinia;

[CreateAssetMenu(menuName = "PluggableAI/Desitions/Attack Destructable Object Near Target")]
public class AI_TryToAttackDestructable : AI_Decision
{
	/// <summary>
	/// Fixed hit buffer shared by every controller using this asset; hits beyond 20 are not
	/// reported.
	/// </summary>
	private RaycastHit[] hits = new RaycastHit[20];


	public LayerMask destructablesMask;

	public float minTimeFromLastDecisionTimer_1 = 1;
	public override bool Decide(AI_StateController controller)
	{
		bool attackTarget = AttackDestructableDesition(controller);
		return attackTarget;
	}

	public bool AttackDestructableDesition(AI_StateController controller)
	{
		if (controller.chaseTarget && !controller.IsCurrentWeaponReloading() && Time.timeSinceLevelLoad - controller.lastDecisionTimer_1 > minTimeFromLastDecisionTimer_1)
		{
			// Casts a sphere of radius 2 upward for 1 unit, starting at the target's position,
			// against destructablesMask only.
			int count = Physics.SphereCastNonAlloc(new Ray(controller.chaseTarget.transform.position, Vector3.up), 2, hits, 1, destructablesMask);
			if (count > 0)
			{
				for (int i = 0; i < count; i++)
				{
					var hit = hits[i];
					if (hit.collider != null)
                    {
						if (hit.collider.CompareTag("Barrel"))
						{
							DestructableObject dObj = hit.collider.GetComponent<DestructableObject>();
							if (dObj)
							{
								if (dObj.isExplosion)
								{
									controller.chaseTarget = hit.collider.transform;
									if (controller.chaseTargetLivingForm)
										controller.chaseTargetLivingForm.AIAttackerRemove(controller);
									controller.chaseTargetLivingForm = hit.collider.GetComponent<LivingForm>();
									if (controller.chaseTargetLivingForm)
										controller.chaseTargetLivingForm.AIAttackerAdd(controller);
									return true;
								}
							}
						}
					}
					
				}
			}
		}
		// Reached when no barrel qualified on this call; only chaseTarget is cleared, and
		// chaseTargetLivingForm is left as it is.
		if (controller.chaseTarget && controller.chaseTarget.CompareTag("Barrel"))
		{
			controller.chaseTarget = null;
		}
		return false;
	}
}
