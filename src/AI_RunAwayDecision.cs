/*
 * Returns true when a character that can be scared has health below minimalHealth or bravery below
 * minimalBravery. In that case it releases and clears any cover point, syncs the cleared cover and
 * shows a SCARED debug label.
 */
using UnityEngine;
using dalvinia;

[CreateAssetMenuAttribute(menuName = "PluggableAI/Desitions/Run Away")]
public class AI_RunAwayDecision : AI_Decision
{
    public float minimalHealth = 15f;
    public float minimalBravery = 27f;

    public override bool Decide(AI_StateController controller)
    {
        return ShouldRunAway(controller);
    }

    public bool ShouldRunAway(AI_StateController controller)
    {
        if (!controller.couldBeScared)
        {
            return false;
        }

        if (controller.livingForm.health < minimalHealth || controller.bravery < minimalBravery)
        {
            if (controller.coverTarget) controller.coverTarget.capturedBy = null;
            controller.coverTarget = null;
            controller.SyncCoverTarget();
            controller.DebugText("SCARED");
            return true;
        }

        return false;
    }
}
