/*
 * Returns true when a keepDistance character's chase target is nearer than
 * minimalDistanceToRunBack. It then sets movePoint straight away from the target and releases any
 * cover.
 */
using UnityEngine;
using dalvinia;

[CreateAssetMenuAttribute(menuName = "PluggableAI/Desitions/Run Back To Distance")]
public class AI_RunBackToDistanceDecision : AI_Decision
{
    /// <summary>
    /// At the default of 0 no distance falls below it, so the decision only fires once this is
    /// raised.
    /// </summary>
    public float minimalDistanceToRunBack = 0f;


    public override bool Decide(AI_StateController controller)
    {
        return RunBackToDistance(controller);
    }

    public bool RunBackToDistance(AI_StateController controller)
    {
        

        if (controller.chaseTarget && controller.keepDistance && Vector3.Distance(controller.chaseTarget.position, controller.transform.position) < minimalDistanceToRunBack)
        {
            // Steps enemyStats.attackDistanceMin away from the target: with the target to the east
            // and a minimum of 5, the point lies 5 units west.
            controller.movePoint = controller.transform.position + (controller.transform.position - controller.chaseTarget.position).normalized * controller.enemyStats.attackDistanceMin;
            if (controller.coverTarget)
            {
                controller.coverTarget.capturedBy = null;
                controller.coverTarget = null;
            }

            return true;
        }

        return false;
    }
}
