/*
 * Room rule in which each collected data point advances the room to a new phase. InitStart
 * subscribes to the room manager's data-collected event and starts a coroutine that waits until
 * the level generator has tiles. The coroutine may then regenerate spawners, locks the first
 * spawner, applies phase 0 and moves the player onto a tile. Each collection ends the current
 * fight, starts the single spawner's next wave and applies the phase whose index equals the number
 * of points collected. When no points are left, the spawner's creatures are killed and the win is
 * flagged four seconds later. The room fails when the local player's health reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// RoomRulesDataStealTask
/// Complicated task which need kills and data steal
/// </summary>

namespace dalvinia
{
    public class RoomRulesDataStealTask : RoomRules
    {
        [Header("[RoomRulesDataStealTask properties]")]
        public int dataPointsNeeded=1;
        private bool completed;
        public RoomRulesPhasesTaskPhase[] phases;
        private int dataPointsDone;

        public LevelTile levelPrefabForNaming;

        /// <summary>
        /// At -1 the generator's spawners are kept. At 0 or more, spawners are generated again with
        /// this value.
        /// </summary>
        public int manualSpawnerSelection = -1;
        public void ActivateObjectsForPhase(int phaseId)
        {
            // Indices past the end of the phase array are ignored. With 2 phases, phaseId 2
            // changes no objects.
            if (phases.Length <= phaseId)
            {
                return;
            }
            // When this flag is set, every object is switched off and the deactivation list is not
            // used. Activation runs after either path, so objects in the activation list end up
            // on.
            if (phases[phaseId].deactivateEverythingNotActivated)
            {
                levelGenerator.SetStateForEverything(0, false);
            }
            else
            {
                foreach (var td in phases[phaseId].objectsToDeActivateCPY)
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

                    // Only the first spawner is used by this rule.
                    levelGenerator.spawners[0].LockSpawn();

                    ActivateObjectsForPhase(0);

                    if(PhotonGameManager.instance && PhotonGameManager.instance.playerInstance)
                    {
                        // Uses the room manager's generator rather than this component's field,
                        // and places the player one unit above the spot it finds.
                        PhotonGameManager.instance.playerInstance.transform.position = GameRoomManager.instance.levelGenerator.FindSpotWithAnyTile() + Vector3.up *1;
                    }
                }

            }
            else
            {
                Debug.LogError("There is no levelGenerator to work with");
            }
            yield break;
        }

        public override void InitStart()
        {
            if (GameRoomManager.instance)
            {
                // Both the subscription and the coroutine depend on the room manager. Without it,
                // only an error is logged.
                GameRoomManager.instance.delegatePointDataCollected += DataCollected;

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

        public void DataCollected()
        {
            // Both counters move together. With dataPointsNeeded at 2, the first call leaves 1
            // needed and 1 done, and phase 1 is applied.
            dataPointsNeeded--;
            dataPointsDone++;

            levelGenerator.spawners[0].LockSpawn();
            GameRoomManager.instance.FightEnded();
            // The fight flag is reset and the next wave is started only when exactly one spawner
            // exists. Otherwise an error is logged.
            if (GameRoomManager.instance && GameRoomManager.instance.levelGenerator  && GameRoomManager.instance.levelGenerator.spawners.Count == 1)
            {
                GameRoomManager.instance.levelGenerator.spawners[0].isFightStarted = false;
            }

            if (GameRoomManager.instance && GameRoomManager.instance.levelGenerator && GameRoomManager.instance.levelGenerator.spawners.Count == 1)
            {
                GameRoomManager.instance.levelGenerator.spawners[0].NextWave();
            }
            else
            {
                Debug.LogError("RoomRulesDataStealTask cannot get spawner to run next wave");
            }

            if (dataPointsNeeded <=0)
            {
                if (GameRoomManager.instance && GameRoomManager.instance.levelGenerator && GameRoomManager.instance.levelGenerator.spawners.Count == 1)
                {
                    GameRoomManager.instance.levelGenerator.spawners[0].MassDeath();
                }
                // Completion is set only after the 4-second wait, so the polling loop sees the win
                // at its first check after that.
                StartCoroutine(DelayedWin(4f));
            }
            // The count of collected points is used as the phase index, so the n-th collection
            // applies phase n.
            ActivateObjectsForPhase(dataPointsDone);
        }

        /// <summary>
        /// Reads the room manager's local player form on every poll. A missing form counts as not
        /// failed.
        /// </summary>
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
            return completed;
        }

        public override void UpdateTaskStates()
        {
            if (!partyManager)
            {
                Debug.Log("No party manager");
                return;
            }
            partyManager.currentTaskState.taskType = PartyTaskType.stealdata;
            // Shows the points still needed as the remaining waves.
            partyManager.currentTaskState.wavesLeft = dataPointsNeeded;
            partyManager.TaskStatsUpdate();
        }
    }
}
