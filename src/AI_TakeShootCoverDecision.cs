/*
 * Looks for any free navigation point in the controller's cover list once bravery has dropped to
 * two thirds of the character's base bravery or lower, and hands the nearest usable point to the
 * controller. Points must be active, free or held by this character, within distanceToSeeCovers,
 * protecting from players, different from the current cover, and with no player in a 5 degree cone
 * from the character towards them. Unlike the reload-based cover decisions, it checks no point
 * type, reload, chance roll or cooldown, and records no take time.
 */
using System.Collections.Generic;
using UnityEngine;
using dalvinia;

[CreateAssetMenuAttribute(menuName = "PluggableAI/Desitions/TakeShootingCover")]
public class AI_TakeShootCoverDecision : AI_Decision
{
    public float distanceToSeeCovers = 30f;
    /// <summary>
    /// Defaults to false here, so characters holding melee weapons also search.
    /// </summary>
    public bool noCoverWithMeleeWeapons = false;

    public override bool Decide(AI_StateController controller)
    {
        bool hasTake = TakeShootCoverDecision(controller);
        return hasTake;
    }

    public bool TakeShootCoverDecision(AI_StateController controller)
    {
        if (noCoverWithMeleeWeapons && controller.GetCurrentWeaponType() == EBaseWeaponStatsWeaponType.melee)
        {
            return false;
        }

        // With enemyStats.bravery at 30, the search starts once bravery is 20 or less.
        if (controller.bravery <= controller.enemyStats.bravery / 3f * 2f)
        {
            // A current cover that still protects ends the decision without a search.
            if (controller.coverTarget && controller.coverTarget.CheckProtectionFromPlayers()) return false;

            float distance1 = 0f;
            AI_NavigationPoint closestCover = null;
            List<AI_NavigationPoint> coverPoints = controller.coverPointList;
            List<GameObject> players = controller.GetPlayers();

            if (coverPoints == null || coverPoints.Count == 0)
            {
                if (controller.bravery < 20f) controller.bravery = 20f;

                return false;
            }

            AI_NavigationPoint currentPrefCover = null;
            float currentBestResult = 10000f;

            foreach (var cover in coverPoints)
            {
                if (!cover || !cover.gameObject.activeInHierarchy) continue;
                if (cover.capturedBy && cover.capturedBy != controller.gameObject) continue;
                distance1 = Vector3.Distance(controller.transform.position, cover.transform.position);
                if (distance1 < distanceToSeeCovers
                    && cover.CheckProtectionFromPlayers()
                    && cover != controller.coverTarget
                    && distance1 < currentBestResult)
                {
                    Vector3 direction = cover.transform.position - controller.transform.position;
                    Vector3 origin = controller.transform.position;
                    Ray ray = new Ray(origin, direction);

                    bool hasPlayerOnTheWay = false;
                    foreach (var player in players)
                    {
                        if (!player) continue;
                        float angle = Vector3.Angle(ray.direction, player.transform.position - ray.origin);
                        if (angle < 5f)
                        {
                            hasPlayerOnTheWay = true;
                        }
                        
                    }

                    if (!hasPlayerOnTheWay)
                    {
                        currentBestResult = distance1;
                        currentPrefCover = cover;
                    }
                }
            }

            if (currentPrefCover != null && controller.chaseTarget)
            {
                if (controller.coverTarget)
                {
                    controller.coverTarget.capturedBy = null;
                }
                currentPrefCover.capturedBy = controller.gameObject;
                controller.coverTarget = currentPrefCover;
                controller.DebugText("found cover");
                controller.navMeshAgent.isStopped = true;
                controller.SyncStoppedAgent(true);
                controller.SyncCoverTarget();
                return true;
            }
            else
            {
                // When no point qualifies or there is no chase target, bravery is lifted to at
                // least 20, as in the empty-list case. With a base bravery of 30 that sits exactly
                // on the trigger level.
                if (controller.bravery < 20f) controller.bravery = 20f;

                return false;
            }
        }

        return false;
    }
}
