/*
 * Picks a cover-type navigation point for a ranged character while its weapon reloads and hands it
 * to the controller. A percent roll and a cooldown since the last take gate the search, which is
 * skipped while the current cover still protects. Candidates must be active, free or held by this
 * character, within distanceToSeeCovers, within weapon range of the chase target, protecting from
 * players, allowing an attack angle on them and different from the current cover. The nearest
 * candidate with no player in a 5 degree cone towards it wins, and when noPlayerCloserToCover is
 * set, no player may be nearer to it than the character. The winner is captured, the old cover
 * released, the agent stopped and the take time recorded.
 */
using System.Collections.Generic;
using UnityEngine;
using dalvinia;

[CreateAssetMenuAttribute(menuName = "PluggableAI/Desitions/TakeCoverTactic")]
public class AI_TakeCoverTacticDecision : AI_Decision
{
    public float distanceToSeeCovers = 30f;
    public bool onlyOnReloading = true;
    public bool noCoverWithMeleeWeapons = true;
    public bool noPlayerCloserToCover = true;
    /// <summary>
    /// Percent chance per call: Random.Range(0, 100) yields 0..99, so a value of 10 passes on 10 of
    /// the 100 results.
    /// </summary>
    public int chanceSize = 10;
    public float minTimeFromLastTake = 1f;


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
        if (controller.IsCurrentWeaponReloading() && Time.timeSinceLevelLoad - controller.lastCoverTakeTime > minTimeFromLastTake && Random.Range(0, 100) < chanceSize)
        {
            if (controller.coverTarget && controller.coverTarget.CheckProtectionFromPlayers()) return false;

            float distance1 = 0f;
            AI_NavigationPoint closestCover = null;
            List<AI_NavigationPoint> hideOuts = controller.coverPointList;
            List<GameObject> players = controller.GetPlayers();

            if (hideOuts == null || hideOuts.Count == 0)
            {
                // With no cover points at all, bravery is raised to at least 20.
                if (controller.bravery < 20f) controller.bravery = 20f;

                return false;
            }

            AI_NavigationPoint currentPrefCover = null;
            // Any cover nearer than this starting value can win; each accepted cover lowers the
            // bar to its own distance.
            float currentBestResult = 10000f;

            foreach (var hideOut in hideOuts)
            {
                if (!hideOut || !hideOut.gameObject.activeInHierarchy) continue;
                // A point already captured by this same character stays eligible.
                if (hideOut.capturedBy && hideOut.capturedBy != controller.gameObject) continue;
                if (hideOut.pointType != ENavigationPointType.cover) continue;
                distance1 = Vector3.Distance(controller.transform.position, hideOut.transform.position);
                if (distance1 < distanceToSeeCovers
                    && controller.chaseTarget
                    && Vector3.Distance(controller.chaseTarget.position, hideOut.transform.position) < controller.weapons.GetCurrentWeapon().attackRange
                    && hideOut.CheckProtectionFromPlayers()
                    && hideOut != controller.coverTarget
                    && hideOut.CheckAttackAngleOnPlayers()
                    && distance1 < currentBestResult)
                {
                    // Points from the character to the cover, so the 5 degree cone checks players
                    // on the way to the cover.
                    Vector3 direction = hideOut.transform.position - controller.transform.position;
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

                    if (noPlayerCloserToCover)
                    {
                        foreach (var player2 in players)
                        {
                            if (!player2) continue;
                            // With the character 12 units from a cover, any player within 12 units
                            // of that cover disqualifies it.
                            if (Vector3.Distance(player2.transform.position, hideOut.transform.position) < distance1)
                            {
                                hasPlayerOnTheWay = true;
                            }
                        }
                    }

                    if (!hasPlayerOnTheWay)
                    {
                        currentBestResult = distance1;
                        currentPrefCover = hideOut;
                    }
                }
            }

            // Every candidate already required a chase target, so this check only fails when
            // nothing was picked.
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
                // Restarts the cooldown measured from lastCoverTakeTime, which the lost cover
                // decision also reads.
                controller.lastCoverTakeTime = Time.timeSinceLevelLoad;
                return true;
            }
        }

        return false;
    }
}
