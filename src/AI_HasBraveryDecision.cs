/*
 * Decision that succeeds when bravery is above braveryNeeded, so the default of 50 fails at
 * exactly 50. With clearTargets set it also drops the chase target and frees the cover target. In
 * that mode, a cover target whose object is inactive in the hierarchy makes it succeed at once,
 * with nothing cleared.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Desitions/Has Bravery")]
public class AI_HasBraveryDecision : AI_Decision
{
    public bool clearTargets;
    public float braveryNeeded = 50;

    public override bool Decide(AI_StateController controller)
    {
        return HasBravery(controller);
    }

    public bool HasBravery(AI_StateController controller)
    {
        if (clearTargets && controller.coverTarget && !controller.coverTarget.gameObject.activeInHierarchy)
            return true;

        if(controller.bravery > braveryNeeded)
        {
            if (clearTargets)
            {
                controller.chaseTarget = null;
                if (controller.coverTarget)
                {
                    controller.coverTarget.capturedBy = null;
                    controller.coverTarget = null;
                }
            }

            return true;
        }
        
        return false;
    }
}
