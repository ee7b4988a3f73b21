/*
 * Decision that succeeds when the controller's animationJumpInTimer holds -1 and resets it to 0,
 * so each -1 produces a single true result.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Desitions/JumpInAnimatedEndedDecision")]
public class AI_JumpInAnimatedEndedDecision : AI_Decision
{
    public override bool Decide(AI_StateController controller)
    {
        bool jumpInAnimatedEnded = JumpInAnimatedEndedDecision(controller);
        return jumpInAnimatedEnded;
    }

    public bool JumpInAnimatedEndedDecision(AI_StateController controller)
    {
        if (controller.animationJumpInTimer == -1f)
        {
            controller.animationJumpInTimer = 0;
            return true;
        }

        return false;
    }
}
