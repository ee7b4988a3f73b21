/*
 * Picks a hideout-type navigation point for a ranged character to retreat to while its weapon
 * reloads, and hands it to the controller. The search runs only after the minTimeFromLastTake
 * cooldown and a percent roll, and not while the current cover still protects from players.
 * Candidates must be active, free or held by this character, within distanceToSeeCovers, within
 * weapon range of the chase target, protecting from players and different from the current cover.
 * The nearest one with no player in a 5 degree cone towards it is captured, and when
 * noPlayerCloserToCover is set, no player may be nearer to it than the character. The old cover is
 * then released, the agent stopped and the take time stored.
 */
using System.Collections.Generic;
using UnityEngine;
using dalvinia;

[CreateAssetMenuAttribute(menuName = "PluggableAI/Desitions/TakeProtectiveCover")]
public class AI_TakeProtectiveCover : AI_Decision
{
    /// <summary>
    /// Effective chance for the current call, rebuilt from chanceSize on each call.
    /// </summary>
    float _chanceSize;

    public float distanceToSeeCovers = 30f;
    public bool onlyOnReloading = true;
    public bool noCoverWithMeleeWeapons = true;
    public bool noPlayerCloserToCover = true;
    public int chanceSize = 80;
    public float minTimeFromLastTake = 1f;

    public override bool Decide(AI_StateController controller)
    {
        bool hasTake = TakeProtectiveCoverDecision(controller);
        return hasTake;
    }

    public bool TakeProtectiveCoverDecision(AI_StateController controller)
    {
        if (noCoverWithMeleeWeapons && controller.GetCurrentWeaponType() == EBaseWeaponStatsWeaponType.melee)
        {
            return false;
        }

        _chanceSize = chanceSize;
        // Being under selection doubles the chance: the default of 80 becomes 160, which beats
        // every roll from 0 to 99.
        if (controller.isUnderSelection) _chanceSize *= 2f;
        if (controller.IsCurrentWeaponReloading() && Time.timeSinceLevelLoad - controller.lastCoverTakeTime > minTimeFromLastTake && Random.Range(0, 100) < _chanceSize)
        {
            if (controller.coverTarget && controller.coverTarget.CheckProtectionFromPlayers()) return false;

            float distance1 = 0f;
            AI_NavigationPoint closestCover = null;
            List<AI_NavigationPoint> hideOuts = controller.coverPointList;
            List<GameObject> players = controller.GetPlayers();

            if (hideOuts == null || hideOuts.Count == 0)
            {
                // Without any cover points, bravery is lifted to at least 20 and no hideout is
                // taken.
                if (controller.bravery < 20f) controller.bravery = 20f;

                return false;
            }

            AI_NavigationPoint currentPrefCover = null;
            // Any hideout nearer than this starting 10000 can win. Each accepted one lowers the
            // bar to its own distance, so the nearest unblocked hideout is kept.
            float currentBestResult = 10000f;

            foreach (var hideOut in hideOuts)
            {
                if (!hideOut || !hideOut.gameObject.activeInHierarchy) continue;
                if (hideOut.capturedBy && hideOut.capturedBy != controller.gameObject) continue;
                if (hideOut.pointType != ENavigationPointType.hideout) continue;
                distance1 = Vector3.Distance(controller.transform.position, hideOut.transform.position);
                if (distance1 < distanceToSeeCovers
                    && controller.chaseTarget
                    && Vector3.Distance(controller.chaseTarget.position, hideOut.transform.position) < controller.weapons.GetCurrentWeapon().attackRange
                    && hideOut.CheckProtectionFromPlayers()
                    && hideOut != controller.coverTarget
                    && distance1 < currentBestResult)
                {
                    // Points from the character to the cover, so players within 5 degrees of that
                    // line block the cover.
                    Vector3 direction = hideOut.transform.position - controller.transform.position;
                    Vector3 origin = controller.transform.position;
                    Ray ray = new Ray(origin, direction);

                    bool hasPlayerOnTheWay = false;
                    foreach (var player in players)
                    {
                        if (!player) continue;
                        // Vector3.Angle compares only directions, so a player beyond the hideout
                        // on the same line also blocks it.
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
                            // Example: at 12 units from a hideout, a player 11 units from it
                            // blocks that hideout.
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

            if (currentPrefCover != null && controller.chaseTarget)
            {
                if (controller.coverTarget)
                {
                    controller.coverTarget.capturedBy = null;
                }
                currentPrefCover.capturedBy = controller.gameObject;
                controller.coverTarget = currentPrefCover;
                controller.DebugText("found cover hideout");
                controller.navMeshAgent.isStopped = true;
                controller.SyncStoppedAgent(true);
                controller.SyncCoverTarget();
                controller.lastCoverTakeTime = Time.timeSinceLevelLoad;
                return true;
            }
        }

        return false;
    }
}
