/*
 * Room rule in which the level is won when the count of finished waves reaches wavesNeeded, and
 * lost when the defence point dies. InitStart subscribes to wave-ended and defence-point-dead
 * events, then waits for level tiles to exist. It then starts the fight on the first spawner,
 * optionally regenerates spawners, and applies phase 0. Each ended wave raises the count, locks
 * the first spawner, and applies the phase whose index equals the new count. UpdateRules takes
 * wavesNeeded from the level generator, and UpdateTaskStates reports waves left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace dalvinia
{
    public class RoomRulesTaskSurviveWaves : RoomRules
    {
        public int wavesNeeded = 2;
        public PartyTaskType taskType;
        private int wavesDone = 0;
        public bool objectiveIsDead = false;
        public RoomRulesPhasesTaskPhase[] phases;
        public int manualSpawnerSelection = -1;
        public LevelTile levelPrefabForNaming;

        public override void InitStart()
        {
            if (GameRoomManager.instance)
            {
                // These subscriptions happen before the wait, so events that fire during it are
                // still counted.
                GameRoomManager.instance.delegateWaveEnded += WaveEnded;
                GameRoomManager.instance.delegateDefencePointDead += ObjectiveIsDead;
                StartCoroutine(WaitToInitRules());
            }
            else
            {
                Debug.LogError("There is no game room manager for rules to work with");
            }
        }

        IEnumerator WaitToInitRules()
        {
            while (levelGenerator == null || levelGenerator.levelTiles == null || levelGenerator.levelTiles.Length == 0)
            {
                yield return new WaitForSeconds(1f);
            }
            if (GameRoomManager.instance && GameRoomManager.instance.levelGenerator && GameRoomManager.instance.levelGenerator.spawners.Count > 0)
            { 
                // FightStarted runs on the spawner list as it is before any manual regeneration
                // below.
                GameRoomManager.instance.levelGenerator.spawners[0].FightStarted(true);
            }
            if (levelGenerator && levelGenerator.levelTiles != null && levelGenerator.levelTiles.Length > 0)
            {
                if (manualSpawnerSelection > -1)
                {
                    levelGenerator.GenerateSpawners(true, manualSpawnerSelection);
                }
                ActivateObjectsForPhase(0);
            }
            else
            {
                Debug.LogError("There is no levelGenerator to work with");
            }
        }

        public void ActivateObjectsForPhase(int phaseId)
        {
            // An index past the end is ignored. For example, with 3 phases, wave 3 ending changes
            // no objects.
            if (phases.Length <= phaseId || phases.Length == 0)
            {
                return;
            }
            if (phases[phaseId].deactivateEverythingNotActivated)
            {
                levelGenerator.SetStateForEverything(0, false);
            }
            else
            {
                foreach (RoomRulesPhasesTaskPhaseObjects phaseDecriptor in phases[phaseId].objectsToDeActivateCPY)
                {
                    levelGenerator.SetAnimationEventAndState((short)phaseDecriptor.objectId, 0, string.Empty, false);
                }
            }
            

             foreach (RoomRulesPhasesTaskPhaseObjects phaseDecriptor in phases[phaseId].objectsToActivateCPY)
             {
                levelGenerator.SetAnimationEventAndState((short)phaseDecriptor.objectId, 0, string.Empty, true);
             }
            levelGenerator.SyncAllAnimationEvents();
        }
        public void ObjectiveIsDead()
        {
            objectiveIsDead = true;
        }
        public override void UpdateRules()
        {
            if (levelGenerator)
            {
                // Overwrites the inspector value with the generator's wave count.
                wavesNeeded = levelGenerator.GetCountOfWaves();
            }
        }
        public void WaveEnded()
        {
            wavesDone++;
            // Spawning is locked before the next phase's objects are applied.
            levelGenerator.spawners[0].LockSpawn();
            ActivateObjectsForPhase(wavesDone);
        }
        public override bool CheckForLevelCompletion()
        {
            // Uses at least rather than exactly, so finishing more waves than needed still counts
            // as complete.
            if (wavesNeeded <= wavesDone)
                return true;
            return false;
        }
        public override bool CheckForLevelFail()
        {
            return objectiveIsDead;
        }
        public override void UpdateTaskStates()
        {
            if (!partyManager)
            {
                Debug.Log("No party manager");
                return;
            }
            partyManager.currentTaskState.taskType = taskType;
            // For example, 5 needed and 2 done reports 3 left. The value goes negative if more
            // waves end than are needed.
            partyManager.currentTaskState.wavesLeft = wavesNeeded - wavesDone;
            partyManager.TaskStatsUpdate();
        }
    }
}
