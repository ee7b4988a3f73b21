/*
 * Returns true when the character has no cover, or when its cover no longer protects it from
 * players; in that case it releases the cover point and syncs the change. Protection is rechecked
 * only once minTimeFromLastTake seconds have passed.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Desitions/Lost Cover Decision")]
public class AI_LostCoverDecision : AI_Decision
{
    public float minTimeFromLastTake = 1f;

    public override bool Decide(AI_StateController controller)
    {
        return LostCoverDecision(controller);
    }


    public bool LostCoverDecision(AI_StateController controller)
    {
        if (controller.coverTarget)
        {
            // With the default of 1 second, a cover taken at 10.0 is first rechecked after 11.0.
            // Each passing check restarts the wait from the current time.
            if (Time.timeSinceLevelLoad - controller.lastCoverTakeTime > minTimeFromLastTake)
            {
                if (!controller.coverTarget.CheckProtectionFromPlayers())
                {
                    controller.coverTarget.capturedBy = null;
                    controller.coverTarget = null;
                    controller.SyncCoverTarget();
                    return true;
                }
                else controller.lastCoverTakeTime = Time.timeSinceLevelLoad;
            }
            return false;
        }

        controller.SyncCoverTarget();
        return true;
    }
}
