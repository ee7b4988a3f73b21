/*
 * Decision that succeeds when the agent's NavMeshAgent is stopped or is within its stopping
 * distance of the end of its current path. On success it faces any chase target and resets
 * attackState to none. An agent off the navmesh never counts as arrived.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Desitions/Arrived on Point")]
public class AI_ArrivedOnPoint : AI_Decision
{
    public bool justUpdatePointToNew;

    public override bool Decide(AI_StateController controller)
    {
        bool arrivedOnPoint = ArrivedOnPoint(controller);
        return arrivedOnPoint;
    }

    public bool ArrivedOnPoint(AI_StateController controller)
    {
        if (!controller.navMeshAgent.isOnNavMesh)
            return false;
        if (controller.navMeshAgent.isStopped || Vector3.Distance(controller.navMeshAgent.pathEndPosition, controller.transform.position) <= controller.navMeshAgent.stoppingDistance)
        {
            if (controller.chaseTarget)
                controller.transform.LookAt(controller.chaseTarget.position);
            controller.attackState = EAI_AttackState.none;
            controller.DebugText("Point Is Taken");
            return true;
        }

        return false;
    }
}
