/*
 * Flee step. When the owner's agent stands still, it rebuilds bravery, optionally regenerates
 * health, and picks a point 20 units directly away from the nearest player. Non-owning clients
 * disable the agent and follow the synced navigation target at run-away speed instead. A new
 * destination is shared through SyncMovePoint.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu (menuName = "PluggableAI/Actions/Run Away")]
public class AI_Action_RunAway : AI_Action
{
	/// <summary>
	/// Toggles the per-tick health regeneration while stationary; regenerateHealthMax is the cap.
	/// </summary>
	public bool regenerateHealth = true;
	public float regenerateHealthMax = 100;

    public override void Act(AI_StateController controller)
    {
        RunAway(controller);
    }

    private void RunAway(AI_StateController controller)
    {
		controller.AnimatorMove();

		controller.navMeshAgent.angularSpeed     = controller.enemyStats.rotationSpeed;
        controller.navMeshAgent.stoppingDistance = controller.enemyStats.naStoppingDistance;

        if (controller.m_AI_Spawner.m_PhotonView.isMine == false)
        {
            controller.navMeshAgent.speed = controller.enemyStats.runAwaySpeed * controller.speedMultiplier;
            controller.navMeshAgent.enabled = false;
			controller.StartMovingTowardsDestination(controller.navigationTarget);
            return;
        }

        if (!controller.navMeshAgent.isOnNavMesh) 
		{
            return;
        }

        // A new flee point is chosen only when the agent is stopped or nearly motionless (speed
        // under 0.01), so a running agent keeps its current path.
        if (controller.navMeshAgent.isStopped || controller.navMeshAgent.velocity.magnitude < 0.01f)
        {
			if(controller.navMeshAgent.velocity.magnitude < 0.01f)
			{
				// try to gather courage before choosing new RunAway target point
				controller.bravery++;
				// Adds 5 per tick, capped at regenerateHealthMax, e.g. 97 becomes 100, not 102.
				if(regenerateHealth)
				{
					controller.livingForm.health += 5;
					if(controller.livingForm.health > regenerateHealthMax)
					{
						controller.livingForm.health = regenerateHealthMax;
					}
				}
				// Bravery climbs by one per still tick but never exceeds the value in enemyStats.
				if(controller.bravery > controller.enemyStats.bravery)
				{
					controller.bravery = controller.enemyStats.bravery;
				}
			}
            float	currDistance;
            // Starting at 10000 means players farther than that are ignored; with no live players
            // the target stays null and nothing changes.
            float	distance = 10000;
            Transform target = null;
            List<GameObject> victims = controller.GetPlayers();
            foreach (GameObject candidate in victims) {
                if (!candidate)
                    continue;
                currDistance = Vector3.Distance(controller.transform.position, candidate.transform.position);
                if (currDistance < distance) {
                    target = candidate.transform;
                    distance = currDistance;
                }
            }
            if (target) {
                // Example: self at (0,0,0) and the nearest player at (3,0,4) give the unit
                // direction (-0.6,0,-0.8), which is scaled by 20 to a destination of (-12,0,-16).
                Vector3 dirToPlayer = controller.transform.position - target.position;
                dirToPlayer.Normalize();
                dirToPlayer *= 20.0f;

                controller.navMeshAgent.speed = controller.enemyStats.runAwaySpeed * controller.speedMultiplier;
                if (controller.navMeshAgent.isOnNavMesh)
                {
                    controller.navMeshAgent.SetDestination(controller.transform.position + dirToPlayer);
                }
                if (controller.navMeshAgent.isOnNavMesh)
                {
                    controller.navMeshAgent.isStopped = false;
                }
                controller.SyncMovePoint();
            }
        }
    }
}
