/*
 * Chases controller.chaseTarget at run speed. When the target has a living form, the owning client
 * rotates the body itself and sets angularSpeed to 0 so the agent doesn't also turn. The
 * destination is refreshed only when the target has moved more than 2 units from it. It can aim 2
 * units behind the target. With stopAtMinDistance, the agent halts inside attackDistanceMin.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "PluggableAI/Actions/MoveToTarget")]
public class AI_Action_MoveToTarget : AI_Action
{
    /// <summary>
    /// When true, the agent stops once it is within enemyStats.attackDistanceMin of the target.
    /// </summary>
    public bool stopAtMinDistance = false;
    public bool dis = false;
    /// <summary>
    /// When true, the destination is 2 units behind the target, along the target's forward axis.
    /// </summary>
    public bool moveToTargetBack = false;

    public override void Act(AI_StateController controller)
    {
        MoveToTarget(controller);
    }

    private void MoveToTarget(AI_StateController controller)
    {
        controller.AnimatorMove();
        controller.navMeshAgent.angularSpeed = controller.enemyStats.rotationSpeed;
        controller.navMeshAgent.stoppingDistance = controller.enemyStats.naStoppingDistance;
        controller.navMeshAgent.speed = controller.enemyStats.runSpeed * controller.speedMultiplier;
        if (controller.chaseTargetLivingForm)
        {
            if (controller.m_AI_Spawner.m_PhotonView.isMine)
            {
                UnityEngine.AI.NavMeshHit hit;
                // Samples 1 unit along the current path across all areas (mask -1). False means
                // that stretch was clear, so the body turns toward that path point at 0.15 per
                // tick. True means the path ended or met something within it, so the body turns
                // straight at the target at 0.2 per tick.
                if (!controller.navMeshAgent.SamplePathPosition(-1, 1.0f, out hit))
                {
                    Debug.DrawLine(controller.transform.position, hit.position, Color.red);

                    Vector3 dir2 = hit.position;
                    // The y value is flattened so the rotation stays about the vertical axis only.
                    dir2.y = controller.transform.position.y;
                    Vector3 relativePos2 = (dir2 - controller.transform.position);
                    Quaternion rot2 = (Quaternion.LookRotation(relativePos2));
                    controller.transform.rotation = Quaternion.Lerp(controller.transform.rotation, (rot2), 0.15f);
                }
                else
                {
                    Vector3 dir = controller.chaseTarget.position;
                    dir.y = controller.transform.position.y;
                    Vector3 relativePos = (dir - controller.transform.position);
                    Quaternion rot = (Quaternion.LookRotation(relativePos));
                    controller.transform.rotation = Quaternion.Lerp(controller.transform.rotation, (rot), 0.2f);
                }

                // Keeps lookRotationObject aligned with the body rotation just set.
                controller.lookRotationObject.transform.rotation = controller.transform.rotation;

                controller.navMeshAgent.angularSpeed = 0;
            }
        }
        else
        {
            controller.navMeshAgent.angularSpeed = controller.enemyStats.rotationSpeed;
        }

        if (controller.chaseTarget)
        {
            if (!stopAtMinDistance || Vector3.Distance(controller.chaseTarget.transform.position, controller.transform.position) > controller.enemyStats.attackDistanceMin)
            {
                if (controller.m_AI_Spawner.m_PhotonView.isMine)
                {
                    if (controller.navMeshAgent.isOnNavMesh)
                        if (Vector3.Distance(controller.navMeshAgent.destination, controller.chaseTarget.transform.position) > 2f)
                        {
                            if (!moveToTargetBack)
                            {
                                controller.navMeshAgent.SetDestination(controller.chaseTarget.transform.position);
                            }
                            else
                            {
                                controller.navMeshAgent.SetDestination(controller.chaseTarget.transform.position - controller.chaseTarget.transform.forward * 2);
                            }
                        }
                }
                else
                {
                    controller.navMeshAgent.enabled = false;
                    controller.StartMovingTowardsDestination(controller.navigationTarget);
                }

                // movePoint follows the target so other actions, such as MoveToPoint, head for its
                // last known position.
                controller.movePoint = controller.chaseTarget.transform.position;
            }
            else
            {
                // Inside the minimum distance, the agent stops and returns before the resume step
                // below.
                if (controller.navMeshAgent.isOnNavMesh)
                    controller.navMeshAgent.isStopped = true;
                return;
            }
        }

        // Every other path resumes the agent, including when there is no chase target.
        if (controller.navMeshAgent.isOnNavMesh)
            controller.navMeshAgent.isStopped = false;
    }
}
