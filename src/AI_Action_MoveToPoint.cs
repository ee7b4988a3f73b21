/*
 * Moves the agent to controller.movePoint after giving up any cover. On the owning Photon client,
 * a destination at cover-run speed is set only when the agent is stopped, has an incomplete path
 * or has arrived. Other clients disable the agent and follow navigationTarget.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "PluggableAI/Actions/Move to Point")]
public class AI_Action_MoveToPoint : AI_Action
{
    public override void Act(AI_StateController controller)
    {
        RunToPoint(controller);
    }

    private void RunToPoint(AI_StateController controller)
    {
        controller.AnimatorMove();
        // Clears both links, so the cover's capturedBy no longer refers to this controller and the
        // controller holds no cover.
        if (controller.coverTarget)
        {
            controller.coverTarget.capturedBy = null;
            controller.coverTarget = null;
        }
        controller.navMeshAgent.stoppingDistance = controller.enemyStats.naStoppingDistance;
        if (controller.chaseTargetLivingForm)
        {
            controller.transform.LookAt(controller.chaseTarget.position);

            // While LookAt faces the chase target each tick, a fixed low angular speed of 50 is
            // used in place of the stat value.
            controller.navMeshAgent.angularSpeed = 50;
        }
        else
        {
            controller.navMeshAgent.angularSpeed = controller.enemyStats.rotationSpeed;
        }
        if (controller.m_AI_Spawner.m_PhotonView.isMine)
        {
            if (!controller.navMeshAgent.isOnNavMesh)
                return;

            // Resetting the destination only in these cases avoids re-pathing every tick while the
            // agent is already moving.
            if (controller.navMeshAgent.isStopped || controller.navMeshAgent.path.status != UnityEngine.AI.NavMeshPathStatus.PathComplete || controller.navMeshAgent.remainingDistance <= controller.navMeshAgent.stoppingDistance)
            {
                controller.navMeshAgent.speed = controller.enemyStats.runCoverSpeed * controller.speedMultiplier;
                controller.navMeshAgent.SetDestination(controller.movePoint);
                if (controller.chaseTarget)
                    controller.transform.LookAt(controller.chaseTarget.position);
                controller.navMeshAgent.isStopped = false;
            }

            
        }
        else
        {
            controller.navMeshAgent.enabled = false;
            controller.StartMovingTowardsDestination(controller.navigationTarget);
            // Faces the synced navigation target, since the agent's own rotation is off on this
            // client.
            controller.transform.LookAt(controller.navigationTarget);
        }
    }
}
