/*
 * Sends the agent toward its cover target. It first removes the controller from the chase target's
 * attacker list. On the Photon client that owns the spawner, it faces the target and sets a new
 * NavMesh destination at cover-run speed. Other clients disable the agent and move directly toward
 * navigationTarget.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "PluggableAI/Actions/Move to Cover")]
public class AI_Action_MoveToCover : AI_Action
{
    public override void Act(AI_StateController controller)
    {
        RunToCover(controller);
    }

    private void RunToCover(AI_StateController controller)
    {
        controller.navMeshAgent.stoppingDistance = controller.enemyStats.naStoppingDistanceAtCover;
        controller.AnimatorMove();
        controller.navMeshAgent.stoppingDistance = controller.enemyStats.naStoppingDistanceAtCover;
        if (!controller.coverTarget)
            return;

        // Unregisters this controller from the target through AIAttackerRemove before it heads to
        // cover.
        if (controller.chaseTargetLivingForm)
        {
            controller.chaseTargetLivingForm.AIAttackerRemove(controller);
        }

        if (controller.m_AI_Spawner.m_PhotonView.isMine)
        {
            if (!controller.navMeshAgent.isOnNavMesh)
                return;

            if (controller.chaseTargetLivingForm)
            {
                controller.transform.LookAt(controller.chaseTarget.position);

                // Angular speed 0 keeps the agent from turning away from the facing that LookAt
                // just set.
                controller.navMeshAgent.angularSpeed = 0;
            }
            else
            {
                controller.navMeshAgent.angularSpeed = controller.enemyStats.rotationSpeed;
            }
            // Reissues the destination only when the agent is stopped, its path is incomplete or
            // it has arrived. This keeps a running path from being recomputed every tick.
            // movePoint records the cover position.
            if (controller.navMeshAgent.isStopped || controller.navMeshAgent.path.status != UnityEngine.AI.NavMeshPathStatus.PathComplete || controller.navMeshAgent.remainingDistance <= controller.navMeshAgent.stoppingDistance)
            {
                controller.navMeshAgent.speed = controller.enemyStats.runCoverSpeed * controller.speedMultiplier;
                controller.navMeshAgent.SetDestination(controller.coverTarget.transform.position);
                controller.navMeshAgent.isStopped = false;
                controller.movePoint = controller.coverTarget.transform.position;
            }

        }
        else
        {

            // Non-owning clients don't path on their own: the agent is switched off and the object
            // is moved toward navigationTarget.
            controller.navMeshAgent.enabled = false;
            controller.StartMovingTowardsDestination(controller.navigationTarget);
        }
    }
}
