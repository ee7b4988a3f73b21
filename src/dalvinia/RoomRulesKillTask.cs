/*
 * Room rule won when the number of reported kills reaches a target. InitStart subscribes to the
 * room manager's kill event. UpdateRules runs once: on manual placement it may append a tile and
 * then finishes generation, and in any case it replaces killsNeeded with the number of enemies the
 * generator expects. Progress is reported as kills done against kills needed.
 */
using UnityEngine;

/// <summary>
/// Just need to kill enemies
/// </summary>

namespace dalvinia
{
    public class RoomRulesKillTask : RoomRules
    {
        /// <summary>
        /// The inspector value applies only until UpdateRules replaces it with the generator's
        /// count.
        /// </summary>
        public int killsNeeded=2;
        private int killsDone;
        public PartyTaskType taskType;
        public int additionalTileId;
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
                    if (additionalTileId > -1)
                    {
                        levelGenerator.AddThisTileToTheEnd(additionalTileId);
                    }
                    levelGenerator.AfterGeneration();
                }
                killsNeeded = levelGenerator.GetCountOfEnemiesGonnaBeSpawned();
                roomRulesUpdated = true;
            }
        }

        public void SomeoneKilled()
        {
            killsDone++;
        }

        public override bool CheckForLevelCompletion()
        {
            // Extra kills still count as complete. If killsNeeded is 0, the room completes at its
            // first check.
            if (killsDone >= killsNeeded)
            {
                return true;
            }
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
            partyManager.currentTaskState.creaturesToKillDone = killsDone;
            partyManager.currentTaskState.creaturesToKillNeed = killsNeeded;
            partyManager.TaskStatsUpdate();
        }
    }
}
