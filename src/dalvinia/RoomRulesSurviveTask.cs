/*
 * Room rule in which the level is won once the survive timer has run out and the kill counter has
 * dropped to zero or below. The level is lost if the timer runs out while kills remain. InitStart
 * records the kill target and starts a coroutine that waits for level tiles and the player. The
 * coroutine then subscribes to kill events, optionally regenerates spawners, applies phase
 * objects, and places the player. FixedUpdate runs the timer, and UpdateTaskStates reports
 * progress to the party manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace dalvinia
{
    public class RoomRulesSurviveTask : RoomRules
    {
        public int killCounter = 0;
        public float surviveTimer = 0f;
        public PartyTaskType taskType;
        public int manualSpawnerSelection = -1;
        public RoomRulesPhasesTaskPhase phaseProperties;
        /// <summary>
        /// Snapshot of the starting kill target, taken in InitStart before any kills decrement
        /// killCounter.
        /// </summary>
        private int killsNeeded = 0;

        private bool massDeathCalled;

        public LevelTile levelPrefabForNaming;
        public override void InitStart()
        {
            killsNeeded = killCounter;

            if (GameRoomManager.instance)
            {
                StartCoroutine(WaitToInitRules());
            }
            else
            {
                Debug.LogError("There is no game room manager for rules to work with");
            }
        }

        IEnumerator WaitToInitRules()
        {
            // Polls once per second until tiles exist and the player has spawned.
            while (levelGenerator == null || levelGenerator.levelTiles == null || levelGenerator.levelTiles.Length == 0 || PhotonGameManager.instance.playerInstance == null)
            {
                yield return new WaitForSeconds(1f);
            }

            if (GameRoomManager.instance)
            {
                // The subscription happens only after the wait, so kills during the wait do not
                // lower the counter.
                GameRoomManager.instance.delegateSomeoneIsKilled += SomeoneKilled;
            }

            if (levelGenerator && levelGenerator.levelTiles != null && levelGenerator.levelTiles.Length > 0)
            {
                if (manualSpawnerSelection > -1)
                {
                    levelGenerator.GenerateSpawners(true, manualSpawnerSelection);
                }

                // The player is moved only when spawners exist, placed one unit above a tile spot.
                if (levelGenerator.spawners.Count > 0)
                {
                    ActivateObjectsForPhase();
                    PhotonGameManager.instance.playerInstance.transform.position = GameRoomManager.instance.levelGenerator.FindSpotWithAnyTile() + Vector3.up * 1f;
                }
            }
            else
            {
                Debug.LogError("There is no levelGenerator to work with");
            }

        }

        public void ActivateObjectsForPhase()
        {
            // Either every object is turned off, or only the listed ones are. The listed
            // activations are then applied.
            if (phaseProperties.deactivateEverythingNotActivated)
            {
                levelGenerator.SetStateForEverything(0, false);
            }
            else
            {
                foreach (RoomRulesPhasesTaskPhaseObjects phaseDecriptor in phaseProperties.objectsToDeActivateCPY)
                {
                    levelGenerator.SetAnimationEventAndState((short)phaseDecriptor.objectId, 0, string.Empty, false);
                }
            }

            foreach (RoomRulesPhasesTaskPhaseObjects phaseDecriptor in phaseProperties.objectsToActivateCPY)
            {
                levelGenerator.SetAnimationEventAndState((short)phaseDecriptor.objectId, 0, string.Empty, true);
            }
            // Runs once after all the state changes above.
            levelGenerator.SyncAllAnimationEvents();
        }

        public void SomeoneKilled()
        {
            // The counter can go below zero. Completion treats any value of zero or less as done.
            killCounter--;
        }
        public void FixedUpdate()
        {
            // Counts down in physics steps and holds at 0.
            if (surviveTimer > 0)
                surviveTimer -= Time.fixedDeltaTime;
            else
                surviveTimer = 0;
        }
        public override bool CheckForLevelCompletion()
        {
            // Both completion and failure need the timer at 0. The sign of killCounter then
            // decides which one applies, so they never hold together.
            if (surviveTimer <= 0 && killCounter <= 0)
            {
                // MassDeath is called once, and only when there is exactly one spawner. The method
                // returns true either way.
                if (!massDeathCalled && GameRoomManager.instance && GameRoomManager.instance.levelGenerator)
                    if (GameRoomManager.instance.levelGenerator.spawners.Count == 1)
                    {
                        GameRoomManager.instance.levelGenerator.spawners[0].MassDeath();
                        massDeathCalled = true;
                    }
                return true;
            }
            return false;
        }
        public override bool CheckForLevelFail()
        {
            if (surviveTimer <= 0 && killCounter > 0)
                return true;
            return false;
        }
        public override void UpdateTaskStates()
        {
            if (!partyManager)
            {
                Debug.Log("No party manager");
                return;
            }
            partyManager.currentTaskState.taskType = taskType;
            partyManager.currentTaskState.secondsToComplete = surviveTimer;
            // For example, a target of 10 with killCounter at 3 reports 7 done. A negative counter
            // reports more done than needed.
            partyManager.currentTaskState.creaturesToKillDone = killsNeeded - killCounter;
            partyManager.currentTaskState.creaturesToKillNeed = killsNeeded;
            partyManager.TaskStatsUpdate();
        }
    }
}
