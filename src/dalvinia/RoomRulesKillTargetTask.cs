/*
 * Room rule that needs special targets to die and, optionally, a count of other kills. UpdateRules
 * does its generation work once. On manual placement it may append a special tile, collect that
 * tile's target forms by ID and finish generation. It then places up to two named special
 * spawners. Each time it runs, it also resets killsNeeded: to zero when only targets count,
 * otherwise to the number of enemies the generator expects. Reported kills lower killsNeeded, and
 * the room completes when no targets are alive and no kills remain.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// RoomRulesKillTargetTask
/// Need to kill special targets and, optionally, all spawned enemies
/// </summary>

namespace dalvinia
{
    public class RoomRulesKillTargetTask : RoomRules
    {
        [Header("[RoomRulesDataStealTask properties]")]
        public int killsNeeded = 2;
        /// <summary>
        /// A snapshot of killsNeeded taken in UpdateRules and used as the total in the progress
        /// report.
        /// </summary>
        private int killsNeededSaved;
        public PartyTaskType taskType;

        public int additionalTileId;
        public LevelTile specialLevelTile;
        public int[] targetsIds;
        public List<LivingForm> formsToKIll = new List<LivingForm>();
        public bool killOnlySpecialTargets = true;

        public string spawnerName;
        public string spawnerName2;

        public bool roomRulesUpdated;

        public override void InitStart()
        {
            if (GameRoomManager.instance)
            {
                GameRoomManager.instance.delegateSomeoneIsKilled += SomeoneKilled;
            }
            else
            {
                Debug.LogError("There is no game room manager for rules to work with");
            }
        }

        public override void UpdateRules()
        {
            if (levelGenerator && !roomRulesUpdated)
            {
                if (!levelGenerator.readyForPlacement)
                {
                    Debug.LogError("but generator <b>was not ready</b> to place real prefabs!");
                }
                if (levelGenerator.manualPlacementForRealChunks)
                {
                    // Spawners are generated manually when either special spawner name is
                    // non-empty.
                    if (spawnerName.Length > 0 || spawnerName2.Length>0)
                    {
                        levelGenerator.generateSpawnersManually = true;
                    } 
                    // At -1 no tile is appended, and formsToKIll keeps whatever it already holds.
                    if (additionalTileId > -1)
                    {
                        // Forms are looked up by each ID in targetsIds. IDs without a living form
                        // on the tile are skipped.
                        specialLevelTile = levelGenerator.AddThisTileToTheEnd(additionalTileId);
                        if (specialLevelTile)
                        {
                            foreach(int tId in targetsIds)
                            {
                                LivingForm f=specialLevelTile.GetLivingFormOfLevelObject(tId);
                                if (f)
                                {
                                    formsToKIll.Add(f);
                                }
                            }
                        }
                        else
                        {
                            Debug.LogError("specialLevelTile is somehow null");
                        }
                    }
                    levelGenerator.AfterGeneration();
                }
                // The first special spawner gets no tile. The second is tied to the special tile. Both
                // stand on the special tile, or on the generator when no tile was added.
                Vector3 spawnerPosition = specialLevelTile ? specialLevelTile.gameObject.transform.position : levelGenerator.transform.position;
                if (spawnerName.Length > 0)
                {
                    levelGenerator.GenerateSpecialSpawner(spawnerName, spawnerPosition, null);
                }
                if (spawnerName2.Length > 0)
                {
                    levelGenerator.GenerateSpecialSpawner(spawnerName2, spawnerPosition, specialLevelTile);
                }
                // This stops repeated calls from appending tiles or spawners twice. The kill count
                // below is still recomputed on every call.
                roomRulesUpdated = true;
            }

            if (killOnlySpecialTargets)
            {
                killsNeeded = 0;
            }
            else
            {
                killsNeeded = levelGenerator.GetCountOfEnemiesGonnaBeSpawned();
            }
            killsNeededSaved = killsNeeded;
        }


        public int TargetsAlive()
        {
            int alive = 0;
            foreach (var f in formsToKIll)
            {
                if(f.health > 0)
                {
                    alive++;
                }
            }
            return alive;
        }

        public void SomeoneKilled()
        {
            // Every reported kill counts, including non-targets, unless only the special targets
            // are to be killed.
            if (!killOnlySpecialTargets)
            {
                killsNeeded--;
            }
        }

        public override bool CheckForLevelCompletion()
        {
            // Example: with 2 targets that are both dead and killsNeeded at 0, the first test
            // gives 0 ≤ 0 and the second gives 2 > 0, so the room completes. With no targets and
            // no kills needed, the second test fails, so the room never completes.
            if (TargetsAlive()+killsNeeded <=0 && formsToKIll.Count+ killsNeeded > 0)
            {
                return true;
            }
            return false;
        }

        public override void UpdateTaskStates()
        {
            if (levelGenerator && !killOnlySpecialTargets)
            {
                // When other kills count, each poll overwrites killsNeeded with the generator's
                // current count. Progress then follows that count rather than the value lowered in
                // SomeoneKilled.
                killsNeeded = levelGenerator.GetCountOfEnemiesGonnaBeSpawned();
            }
            
            if (!partyManager)
            {
                Debug.Log("No party manager");
                return;
            }
            partyManager.currentTaskState.taskType = taskType;
            // Example: with 2 targets, a saved count of 5, 1 target alive and killsNeeded at 3,
            // done is 2+5-(1+3)=3 out of a needed 7.
            partyManager.currentTaskState.creaturesToKillDone = formsToKIll.Count + killsNeededSaved - (TargetsAlive() + killsNeeded);
            partyManager.currentTaskState.creaturesToKillNeed = formsToKIll.Count + killsNeededSaved;
            partyManager.TaskStatsUpdate();
        }
    }
}
