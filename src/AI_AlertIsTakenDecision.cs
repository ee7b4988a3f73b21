/*
 * Decision that succeeds when the agent has no chase target or stands closer than 2 units to it: a
 * target 1.5 units away passes, one 3 units away fails.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Desitions/Alert Is Taken")]
public class AI_AlertIsTakenDecision : AI_Decision
{
    public override bool Decide(AI_StateController controller)
    {
        bool alertIsTaken = AlertIsTaken(controller);
        return alertIsTaken;
    }

    public bool AlertIsTaken(AI_StateController controller)
    {
        if (!controller.chaseTarget)
            return true;
        else if (Vector3.Distance(controller.chaseTarget.position, controller.transform.position) < 2f)
            return true;

        return false;
    }
}
