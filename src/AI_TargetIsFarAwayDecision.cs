/*
 * Decision that returns true only when a chase target exists and is farther than distance from the
 * controller. For example, with distance 1, a target 1.5 units away gives true, and with no target
 * the result is false.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Desitions/TargetIsFarAway")]
public class AI_TargetIsFarAwayDecision : AI_Decision
{
	public float distance = 1;

    public override bool Decide(AI_StateController controller)
	{
		bool targetIsFarAway = TargetIsFarAway(controller);
		return targetIsFarAway;
	}

	public bool TargetIsFarAway(AI_StateController controller)
    {
		if (controller.chaseTarget != null)
        {
			// The comparison is strict, so a target exactly at distance gives false.
			if(Vector3.Distance(controller.chaseTarget.position, controller.transform.position) > distance )
            {
				return true;
            }
        }
		return false;
	}
}
