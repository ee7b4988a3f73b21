/*
 * Decides whether the character should move to a new spot, writing it into controller.movePoint
 * and applying a redislocate lock when it returns true. Three independent triggers are tried in
 * order, each gated by its own one-in-N roll: a random move, a move while under attack, and a move
 * to the nearest player in GameRoomManager's list. A spot is accepted only when a chase target
 * exists and nothing on the Navigation layer blocks the line between 2 units above the spot and 2
 * units above the target. A rejected trigger falls through to the next one.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "PluggableAI/Desitions/Redislocate")]
public class AI_RedislocateDecision : AI_Decision
{
    public bool redislocateOn_Random = false;
    public bool randomRedislocatesOnlyOnReload = false;
    public bool keepRangeToTarget = false;
    public bool redislocateOn_UnderAttack = false;
    public bool redislocateToClosestPlayer = false;

    /// <summary>
    /// Rewritten before each use, so it carries nothing between calls.
    /// </summary>
    private float redislocateRange = 0f;
    public float redislocateRangeMin = 10f;
    public float redislocateRangeMax = 15f;

    /// <summary>
    /// Each trigger fires with a chance of 1 in its range. Random.Range with int bounds excludes
    /// the maximum, so 10 gives 0..9 and a 1 in 10 chance, while a value of 1 fires on every call.
    /// </summary>
    public int randomRange_Random = 10;
    public int randomRange_UnderAttack = 10;
    public int randomRange_ToClosestPlayer = 10;

    public bool allowRedislocateMultiple = true;

    public override bool Decide(AI_StateController controller)
    {
        return RedislocateDecision(controller);
    }

    /// <summary>
    /// True when nothing on the Navigation layer lies between the two points, each raised 2 units.
    /// This matches the range attack check.
    /// </summary>
    public bool CanViewTargetAtPoint(Vector3 targetPosition, Vector3 viewerPosition)
    {
        LayerMask layerMask = LayerMask.GetMask("Navigation");
        return !Physics.Linecast(targetPosition + Vector3.up * 2f, viewerPosition + Vector3.up * 2f, layerMask);
    }

    public bool RedislocateDecision(AI_StateController controller)
    {
        // When allowRedislocateMultiple is false, the controller's redislocateDone flag blocks
        // every further move.
        if (allowRedislocateMultiple || !controller.redislocateDone)
        {
            if (redislocateOn_Random && Random.Range(0, randomRange_Random) == 0)
            {
                // With randomRedislocatesOnlyOnReload set, a random move waits until the current
                // weapon has started reloading.
                if (!randomRedislocatesOnlyOnReload || controller.weapons.GetCurrentWeapon().reloadStarted)
                {
                    redislocateRange = Random.Range(redislocateRangeMin, redislocateRangeMax);
                    // Offsets are drawn per axis, so with a range of 10 the spot lies in a 20 by
                    // 20 square around the character, at the same height.
                    controller.movePoint = controller.transform.position + new Vector3(Random.Range(-redislocateRange, redislocateRange), 0f, Random.Range(-redislocateRange, redislocateRange));
                    if (keepRangeToTarget && controller.chaseTarget)
                    {
                        // Projects the spot onto the circle around the target whose radius is the
                        // character's current distance. A target 8 units away stays 8 units away,
                        // and only the bearing changes.
                        controller.movePoint = controller.chaseTarget.position + (controller.movePoint - controller.chaseTarget.position).normalized * Vector3.Distance(controller.chaseTarget.position, controller.transform.position);
                    }
                    // The new spot counts only if the chase target is visible from it; with no
                    // chase target it does not count.
                    if (controller.chaseTarget && CanViewTargetAtPoint(controller.movePoint, controller.chaseTarget.transform.position))
                    {
                        // Random moves take the normal lock; moves made under attack take the long
                        // lock.
                        controller.RedislocateLock(controller.redislocateNormalLock);
                        return true;
                    }
                }
            }
            // Counts as under attack only while isUnderAttack is above zero.
            if (redislocateOn_UnderAttack && controller.isUnderAttack > 0f && Random.Range(0, randomRange_UnderAttack) == 0)
            {
                redislocateRange = Random.Range(redislocateRangeMin, redislocateRangeMax);
                controller.movePoint = controller.transform.position + new Vector3(Random.Range(-redislocateRange, redislocateRange), 0f, Random.Range(-redislocateRange, redislocateRange));
                if (keepRangeToTarget && controller.chaseTarget)
                {
                    controller.movePoint = controller.chaseTarget.position + (controller.movePoint - controller.chaseTarget.position).normalized * Vector3.Distance(controller.chaseTarget.position, controller.transform.position);
                }
                if (controller.chaseTarget && CanViewTargetAtPoint(controller.movePoint, controller.chaseTarget.transform.position))
                {
                    controller.RedislocateLock(controller.redislocateLongLock);
                    return true;
                }
            }
            //разместиться рядом с ближайшим игроком
            if (redislocateToClosestPlayer && Random.Range(0, randomRange_ToClosestPlayer) == 0)
            {
                GameObject closestPlayerG = null;
                // Players 9999 units away or farther are never chosen.
                float closestDistance = 9999f;
                float distance = 0f;
                if (GameRoomManager.instance)
                {
                    foreach (var playerG in GameRoomManager.instance.playersList)
                    {
                        distance = Vector3.Distance(playerG.transform.position, controller.transform.position);
                        if (distance < closestDistance)
                        {
                            closestDistance = distance;
                            closestPlayerG = playerG;
                        }
                    }
                }

                if (closestPlayerG)
                {
                    // Moves straight onto the nearest player's position; the spot still needs a
                    // visible chase target to be accepted.
                    controller.movePoint = closestPlayerG.transform.position;
                    if (keepRangeToTarget && controller.chaseTarget)
                    {
                        controller.movePoint = closestPlayerG.transform.position + (controller.movePoint - closestPlayerG.transform.position).normalized * Vector3.Distance(closestPlayerG.transform.position, controller.transform.position);
                    }
                    if (controller.chaseTarget && CanViewTargetAtPoint(controller.movePoint, controller.chaseTarget.transform.position))
                    {
                        controller.RedislocateLock(controller.redislocateNormalLock);
                        return true;
                    }
                }
            }


        }
        return false;
    }
}
