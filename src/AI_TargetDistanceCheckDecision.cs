/*
 * Compares the distance to the chase target, or to the nearest living player, against distance.
 * With checkNear it returns true when something is closer than distance; without it, it returns
 * true when the chase target is farther away. Without a chase target it always returns false.
 */
using System.Collections.Generic;
using UnityEngine;
using dalvinia;

[CreateAssetMenuAttribute(menuName = "PluggableAI/Desitions/Target Distance Check")]
public class AI_TargetDistanceCheckDecision : AI_Decision
{
    public bool checkNear;
    public bool checkAllPlayers;
    public float distance;

    float distance2;

    public override bool Decide(AI_StateController controller)
    {
        return Look(controller);
    }

    public bool Look(AI_StateController controller)
    {
        if (controller.chaseTarget)
        {
            if (checkNear)
            {
                // When checkAllPlayers is off and the chase target is near enough, the player scan
                // is skipped. Otherwise the scan below still runs.
                if (!checkAllPlayers && Vector3.Distance(controller.chaseTarget.transform.position, controller.transform.position) < distance)
                {
                    return true;
                }

                List<GameObject> players = controller.GetPlayers();

                float distance1 = Vector3.Distance(controller.chaseTarget.transform.position, controller.transform.position);
                GameObject closestPlayer = null;
                foreach (var item in players)
                {
                    if (!item) continue;
                    distance2 = Vector3.Distance(item.transform.position, controller.transform.position);
                    // The bar starts at the chase target's distance, so a player counts only if
                    // nearer than the target; the target itself is counted with no health check.
                    if (distance2 < distance1)
                    {
                        CharacterStats targetStats = item.GetComponent<CharacterStats>();
                        if (targetStats && targetStats.livingForm.health > 0f)
                        {
                            distance1 = distance2;
                        }
                    }
                }

                if (distance1 < distance)
                {
                    return true;
                }
            }
            else if (!checkNear && Vector3.Distance(controller.chaseTarget.transform.position, controller.transform.position) > distance)
            {
                return true;
            }
        }
        return false;
    }

}
