/*
 * Room rule that moves through configured phases as waves end. InitRules starts a coroutine that
 * waits for level tiles and then one more second. It then applies phase 0 and starts the fight on
 * the first spawner. InitStart subscribes to the wave-ended and defence-point events. Each ended
 * wave counts toward the current phase's wavesCount, and when that count is met the next phase's
 * object states and animation triggers are applied. The room completes at the first ended wave
 * after the last phase is done. It never fails.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// RoomRulesPhasesTask
/// Task which advances through phases as waves end
/// </summary>

namespace dalvinia
{
    public class RoomRulesPhasesTask : RoomRules
    {
        public RoomRulesPhasesTaskPhase[] phases;
        /// <summary>
        /// Index into phases. It can reach phases.Length, which marks every phase as done.
        /// </summary>
        private int phaseCurrent;

        private int wavesDone;
        bool phasesDone;

        public LevelTile levelPrefabForNaming;

        public override void InitRules()
        {
            // This is the only place the setup coroutine starts. RoomRules.Start does not call
            // InitRules.
            StartCoroutine(WaitToInitRules());
        }

        private IEnumerator WaitToInitRules()
        {
            while (!levelGenerator || levelGenerator.levelTiles == null || levelGenerator.levelTiles.Length == 0)
            {
                yield return new WaitForSeconds(1f);
            }
            if (levelGenerator && levelGenerator.levelTiles != null && levelGenerator.levelTiles.Length > 0)
            {
                // Waits one more second after tiles appear, before phase 0 is applied and the
                // fight starts.
                yield return new WaitForSeconds(1f);
                ActivateObjectsForPhase(0);
                if(GameRoomManager.instance && GameRoomManager.instance.levelGenerator && GameRoomManager.instance.levelGenerator.spawners.Count>0)
                {
                    GameRoomManager.instance.levelGenerator.spawners[0].FightStarted(true);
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
                GameRoomManager.instance.delegateWaveEnded += WaveEnded;

                GameRoomManager.instance.delegateDefencePointDead += ObjectiveIsDead;
            }
            else
            {
                Debug.LogError("There is no game room manager for rules to work with");
            }
        }

        public void ActivateObjectsForPhase(int phaseId)
        {
            if (phases.Length <= phaseId)
            {
                return;
            }
            // Deactivation runs first and activation second, as in the data-steal task, so the
            // listed activations are applied last.
            if (phases[phaseId].deactivateEverythingNotActivated)
            {
                levelGenerator.SetStateForEverything(0,false);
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

        /// <summary>
        /// Each listed object gets its trigger set and is switched on, and all changes are synced
        /// once at the end. IDs past the end of the phase array are ignored.
        /// </summary>
        public void ChangeAnimationsForPhase(int phaseId)
        {
            if (phases.Length <= phaseId)
            {
                return;
            }
            foreach(var ct in phases[phaseId].objectsToChangeAnimation)
            {
                levelGenerator.SetAnimationEventAndState((short)ct.objectId, 0, ct.triggerName, true);
            }
            levelGenerator.SyncAllAnimationEvents();
        }

        public void ObjectiveIsDead()
        {
        }

        public override void UpdateRules()
        {
        }

        public void WaveEnded()
        {
            wavesDone++;
            // Trace with wavesCount [1,2]. Wave 1 meets phase 0 and applies phase 1. Wave 2 does
            // nothing. Wave 3 moves to index 2, whose apply calls return at once. Wave 4 takes the
            // else branch and sets the room as done.
            if (phases.Length > phaseCurrent && wavesDone >= phases[phaseCurrent].wavesCount)
            {
                wavesDone = 0;
                phaseCurrent++;
                ActivateObjectsForPhase(phaseCurrent);
                ChangeAnimationsForPhase(phaseCurrent);
                
            }
            else if (phases.Length < phaseCurrent + 1)
            {
                phasesDone = true;
            }
        }

        public override bool CheckForLevelCompletion()
        {
            return phasesDone;
        }
        public override bool CheckForLevelFail()
        {
            return false;
        }

        public override void UpdateTaskStates()
        {
        }
    }

    [System.Serializable]
    public class RoomRulesPhasesTaskPhase
    {
        /// <summary>
        /// The number of ended waves needed to leave this phase. The counter resets to zero on each
        /// phase change.
        /// </summary>
        public int wavesCount = 1;
        /// <summary>
        /// Each objectId is cast to short when passed to the generator.
        /// </summary>
        public RoomRulesPhasesTaskPhaseObjects[] objectsToActivateCPY;
        public RoomRulesPhasesTaskPhaseObjects[] objectsToDeActivateCPY;
        /// <summary>
        /// When set, every object is switched off first and objectsToDeActivateCPY is not used.
        /// </summary>
        public bool deactivateEverythingNotActivated;

        public RoomRulesPhasesTaskAnimationChanger[] objectsToChangeAnimation;
    }

    [System.Serializable]
    public class RoomRulesPhasesTaskAnimationChanger
    {
        public int objectId;
        /// <summary>
        /// Passed to the generator as the animation event for the object.
        /// </summary>
        public string triggerName=string.Empty;
    }

    [System.Serializable]
    public class RoomRulesPhasesTaskPhaseObjects
    {
        /// <summary>
        /// Not read by the rules shown here. Only objectId is used.
        /// </summary>
        public string objectName;
        public int objectId;
    }
}
