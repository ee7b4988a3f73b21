/*
 * Room rule won by killing level objects picked by ID. InitStart starts a coroutine that waits
 * until the level generator has tiles. The coroutine may then regenerate spawners, locks the first
 * spawner, applies phase 0, looks up each target's LivingForm and moves the player onto a tile.
 * Each completion check counts the targets still alive, points the exit map marker at the first
 * one and stores the count for the progress report. The room fails when the local player's health
 * reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// RoomRulesKillTargetsTask
/// Just need to kill targets
/// </summary>

namespace dalvinia
{
    public class RoomRulesKillTargetsTask : RoomRules
    {
        [Header("[RoomRulesDataStealTask properties]")]
        public int dataPointsNeeded = 1;
        private bool completed;
        public RoomRulesPhasesTaskPhase[] phases;
        private int dataPointsDone;

        public LevelTile levelPrefabForNaming;

        public int manualSpawnerSelection = -1;

        /// <summary>
        /// Filled only by LocateTargetObjects. IDs with no level object or no LivingForm are
        /// skipped, so the list can be shorter than targetsIDs.
        /// </summary>
        private List<LivingForm> targetsLivingForms = new List<LivingForm>();

        public int[] targetsIDs;
        /// <summary>
        /// Written by CheckForLevelCompletion and read by UpdateTaskStates. The polling loop runs
        /// the completion check before UpdateTaskStates, so the report uses the latest count.
        /// </summary>
        private int killsLeft;

        public void ActivateObjectsForPhase(int phaseId)
        {
            // IDs past the end of the phase array are ignored. Deactivation runs before
            // activation, so objects in the activation list end up on.
            if (phases.Length <= phaseId)
            {
                return;
            }
            if (phases[phaseId].deactivateEverythingNotActivated)
            {
                levelGenerator.SetStateForEverything(0, false);
            }
            else
            {
                foreach(var td in phases[phaseId].objectsToDeActivateCPY)
                {
                    levelGenerator.SetAnimationEventAndState(((short)td.objectId), 0, string.Empty, false);
                }
            }
            
            foreach (var ta in phases[phaseId].objectsToActivateCPY)
            {
                levelGenerator.SetAnimationEventAndState(((short)ta.objectId), 0, string.Empty, true);
            }

            levelGenerator.SyncAllAnimationEvents();
        }

        private IEnumerator WaitToInitRules()
        {
            // Checks once a second until a generator is assigned and has at least one tile.
            while (!levelGenerator || levelGenerator.levelTiles == null || levelGenerator.levelTiles.Length == 0)
            {
                yield return new WaitForSeconds(1f);
            }
            if (levelGenerator && levelGenerator.levelTiles != null && levelGenerator.levelTiles.Length > 0)
            {
                if (manualSpawnerSelection > -1)
                {
                    levelGenerator.GenerateSpawners(true, manualSpawnerSelection);
                }
                if (levelGenerator.spawners.Count > 0)
                {
                    levelGenerator.spawners[0].LockSpawn();

                    ActivateObjectsForPhase(0);

                    // Targets are looked up only when at least one spawner exists. With none, the
                    // list stays empty and the room cannot complete.
                    LocateTargetObjects();

                    if (PhotonGameManager.instance && PhotonGameManager.instance.playerInstance)
                    {
                        PhotonGameManager.instance.playerInstance.transform.position = GameRoomManager.instance.levelGenerator.FindSpotWithAnyTile() + Vector3.up * 1;
                    }
                }

            }
            else
            {
                Debug.LogError("There is no levelGenerator to work with");
            }
            yield break;
        }

        public void LocateTargetObjects()
        {
            for (int i = 0; i < targetsIDs.Length; i++)
            {
                GameObject obj = levelGenerator.GetLevelObjectById(targetsIDs[i], 0);
                if (obj)
                {
                    LivingForm f = obj.GetComponent<LivingForm>();
                    if (f)
                    {
                        targetsLivingForms.Add(f);
                    }
                }
            }
        }

        public override void InitStart()
        {
            if (GameRoomManager.instance)
            {
                StartCoroutine(WaitToInitRules());
            }
            else
            {
                Debug.LogError("There is no game room manager for rules to work with");
            }
        }

        public void SpawnerStarted()
        {
        }

        public IEnumerator DelayedWin(float timer)
        {
            yield return new WaitForSeconds(timer);
            completed = true;
        }

        public override bool CheckForLevelFail()
        {
            if (GameRoomManager.instance.localPlayerLivingForm && GameRoomManager.instance.localPlayerLivingForm.health <= 0)
            {
                return true;
            }
            return false;
        }

        public override bool CheckForLevelCompletion()
        {
            // This starts as true only when targets were found, so an empty list never counts as a
            // win.
            bool allKilled = targetsLivingForms.Count > 0;
            killsLeft = 0;
            bool markerSet = false;
            foreach (var f in targetsLivingForms)
            {
                // Destroyed forms count as dead, the same as forms with health at zero or below.
                if (f && f.health > 0)
                {
                    // The marker goes to the first live target in list order. If A is dead and B
                    // and C are alive, the marker points at B and killsLeft is 2.
                    if (!markerSet)
                    {
                        GameRoomManager.instance.gameRoomControlsManager.exitMapMarker.gameObject.SetActive(true);
                        GameRoomManager.instance.gameRoomControlsManager.exitMapMarker.mapMarkerObject = f.gameObject;
                        markerSet = true;
                    }
                    allKilled = false;
                    killsLeft++;
                }
            }
            return allKilled;
        }

        public override void UpdateTaskStates()
        {
            if (!partyManager)
            {
                Debug.Log("No party manager");
                return;
            }
            partyManager.currentTaskState.taskType = PartyTaskType.killtargets;
            // Example: with 3 targets and killsLeft at 2, the report shows 1 done out of 3.
            partyManager.currentTaskState.creaturesToKillDone = targetsLivingForms.Count - killsLeft;
            partyManager.currentTaskState.creaturesToKillNeed = targetsLivingForms.Count;
            partyManager.TaskStatsUpdate();
        }
    }
}
