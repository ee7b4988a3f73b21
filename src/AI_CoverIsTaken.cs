/*
 * Decision that succeeds when the agent has a cover target and is stopped or within its stopping
 * distance of it, and, with checkForReload set, is not reloading. On success it either turns the
 * agent to the cover's rotation or, with clearCoverOnTaken, frees and forgets the cover. In both
 * cases it resets attackState to none.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Desitions/Cover Is Taken")]
public class AI_CoverIsTaken : AI_Decision
{
    public bool checkForReload;
    public bool clearCoverOnTaken;

    public override bool Decide(AI_StateController controller)
    {
        bool coverIsTaken = CoverIsTaken(controller);
        return coverIsTaken;
    }

    public bool CoverIsTaken(AI_StateController controller)
    {
        if (controller.coverTarget)
            if (controller.navMeshAgent.isStopped || Vector3.Distance(controller.coverTarget.transform.position, controller.transform.position) <= controller.navMeshAgent.stoppingDistance)
            {
                // With checkForReload set, an agent already at cover keeps returning false until
                // its reload ends.
                if (!checkForReload || !controller.IsCurrentWeaponReloading())
                {
                    if (controller.coverTarget)
                    {
                        if (!clearCoverOnTaken)
                        {
                            controller.transform.rotation = controller.coverTarget.transform.rotation;
                        }
                        else
                        {
                            controller.coverTarget.capturedBy = null;
                            controller.coverTarget = null;
                        }
                    }

                    controller.attackState = EAI_AttackState.none;
                    return true;
                }
            }

        return false;
    }
}
