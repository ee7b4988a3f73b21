/*
 * Patrol step for a state controller. It first releases any held cover point and removes the
 * controller from its chase target's attackers, then walks the controller around its waypoint
 * list. On a client that does not own the spawner's view, the nav agent is turned off and the
 * controller just moves toward its synced navigation target at run speed. On the owner, it steers
 * the agent to the current waypoint, advances the index on arrival and syncs the move point.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu (menuName = "PluggableAI/Actions/Patrol")]
public class AI_Action_Patrol : AI_Action
{
    public override void Act(AI_StateController controller)
    {
        Patrol(controller);
    }

    private void Patrol(AI_StateController controller)
    {
        // Releases the cover point by clearing its capturedBy before dropping the controller's
        // reference.
        if(controller.coverTarget)
        {
            controller.coverTarget.capturedBy = null;
            controller.coverTarget = null;
        }

            controller.AnimatorMove();
        controller.navMeshAgent.angularSpeed     = controller.enemyStats.rotationSpeed;
        controller.navMeshAgent.stoppingDistance = controller.enemyStats.naStoppingDistance;

        // patrol means we have lost the chase target so - stop chasing
        if(controller.chaseTargetLivingForm)
        {
            controller.chaseTargetLivingForm.AIAttackerRemove(controller);
        }
        // Non-owners don't pathfind; they follow navigationTarget with the agent disabled and
        // return early.
        if (controller.m_AI_Spawner.m_PhotonView.isMine == false)
        {
            controller.navMeshAgent.speed = controller.enemyStats.runSpeed
                * controller.speedMultiplier;
            controller.navMeshAgent.enabled = false;
            controller.StartMovingTowardsDestination(controller.navigationTarget);
            return;
        }

        // SetDestination and remainingDistance need the agent on a NavMesh, so an off-mesh agent
        // does nothing this tick.
        if(!controller.navMeshAgent.isOnNavMesh)
        {

            return;
        }
        // Skips when the index is out of range or the waypoint entry is null or destroyed.
        if (controller.wayPointList.Count > controller.nextWayPoint
        && controller.wayPointList.Count > controller.nextWayPoint
            && controller.wayPointList[controller.nextWayPoint])
        {
            controller.movePoint = controller.wayPointList[controller.nextWayPoint].transform.position;
            controller.navMeshAgent.SetDestination(controller.wayPointList[controller.nextWayPoint].transform.position);
            controller.navMeshAgent.isStopped = false;
            controller.navMeshAgent.speed = controller.enemyStats.runSpeed
                * controller.speedMultiplier;
            controller.DebugText(controller.wayPointList[controller.nextWayPoint].name);
            
            // Advances only once the path is computed and the agent is within stoppingDistance,
            // since a pending path can report a stale remainingDistance.
            if (controller.navMeshAgent.remainingDistance <= controller.navMeshAgent.stoppingDistance
                && !controller.navMeshAgent.pathPending)
            {
                // Wraps around: with 4 waypoints, index 3 goes to 0, so the route loops.
                controller.nextWayPoint = (controller.nextWayPoint + 1) % controller.wayPointList.Count;
                controller.SyncMovePoint();
            }
        }

    }

}
