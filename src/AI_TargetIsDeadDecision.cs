/*
 * A pluggable AI decision that returns true once the controller's chase target is gone or has no
 * health left. When that happens it clears the chase target, releases any cover the AI holds, and
 * syncs the change. Health is read from the target's CharacterStats, or from its
 * AI_StateController if it has no CharacterStats, so both kinds of target are covered.
 */
using UnityEngine;
using dalvinia;

[CreateAssetMenu(menuName = "PluggableAI/Desitions/Target Is Dead")]
public class AI_TargetIsDeadDecision : AI_Decision
{
	public override bool Decide(AI_StateController controller)
	{
		bool targetIsDead = TargetIsDeadDecision(controller);
		return targetIsDead;
	}

	public bool TargetIsDeadDecision(AI_StateController controller)
    {
		// A null target covers one that was destroyed or never set; this branch syncs both before
		// and after clearing.
		if(controller.chaseTarget == null)
        {
			controller.DebugText("TARGET NEUTRALIZED");
			controller.SyncChaseTarget();
			controller.chaseTarget = null;
			// Clears the cover object's capturedBy before dropping the reference, so the cover
			// does not stay marked as held by this AI.
			if (controller.coverTarget)
				controller.coverTarget.capturedBy = null;
			controller.coverTarget = null;
			controller.SyncChaseTarget();
			return true;
		}
		else
        {
			CharacterStats cs = controller.chaseTarget.GetComponent<CharacterStats>();
			if(cs)
			{
				if (cs.livingForm.health <= 0)
				{
					controller.DebugText("TARGET NEUTRALIZED");
					controller.chaseTarget = null;
					if (controller.coverTarget)
						controller.coverTarget.capturedBy = null;
					controller.coverTarget = null;
					controller.SyncChaseTarget();
					return true;
				}
			}
			else
            {
				// Used only when the target has no CharacterStats.
				AI_StateController osc = controller.chaseTarget.GetComponent<AI_StateController>();
				if(osc)
                {
					if(osc.livingForm.health <= 0)
                    {
						controller.DebugText("TARGET NEUTRALIZED");
						controller.chaseTarget = null;
						if (controller.coverTarget)
							controller.coverTarget.capturedBy = null;
						controller.coverTarget = null;
						controller.SyncChaseTarget();
						return true;
					}
				}
			}
        }
		// A living target, or one with neither component, gives false.
		return false;
	}
}
