/*
 * Base class for a room's progress rules. Awake caches the poll delay and calls InitAwake. Start
 * may begin the completion loop and then calls InitStart. The loop calls UpdateTaskStates once per
 * completionCheckDelay until the completion check or the fail check returns true. Online, it then
 * reports the result to the party manager; offline, it invokes the win or loss event. Subclasses
 * override the virtual hooks. With the defaults, a room completes at its first check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Progress rules in room
/// </summary>

namespace dalvinia
{
    public class RoomRules : MonoBehaviour
    {
        public bool waitForCompletionFromStart;
        public PartyManager partyManager;

        private WaitForSeconds waitFor;
        public float completionCheckDelay = 5f;

        public LevelGenerator levelGenerator;

        [Space(10)]
        [Header("[Offline stuff]")]
        public bool isOffline;
        public UnityEvent whatToDoONOfflineCompletionWin;
        public UnityEvent whatToDoONOfflineCompletionLoss;


        private void Awake()
        {
            // The wait object is built once, so changing completionCheckDelay after Awake does not
            // change the polling interval.
            waitFor = new WaitForSeconds(completionCheckDelay);
            InitAwake();
        }

        private void Start()
        {
            if (waitForCompletionFromStart)
            {
                // StartCoroutine runs the loop up to its first yield right away. The first
                // completion and fail checks therefore happen before InitStart, and before any
                // event subscriptions that a subclass makes there.
                StartWaitingForCompletion();
            }

            InitStart();
        }

        public virtual void InitAwake()
        {

        }

        public virtual void InitStart()
        {

        }


        public virtual void InitRules()
        {

        }

        public virtual void UpdateRules()
        {

        }

        public void StartWaitingForCompletion()
        {
            StartCoroutine(WaitingForCompletion());
        }

        IEnumerator WaitingForCompletion()
        {
            // The loop ends when either check is true. With the base overrides, completion is true
            // at once and the body never runs.
            while (!CheckForLevelCompletion() && !CheckForLevelFail())
            {
                UpdateTaskStates();
                yield return waitFor;
            }
            if (!isOffline)
            {
                // Fail is checked again after the loop. If completion and fail are both true, the
                // room is treated as failed.
                if (!CheckForLevelFail())
                {
                    Debug.Log("CONGRATULATIONS LEVEL IS COMPLETE NOW");
                    if (partyManager)
                    {
                        // Gets false on the win path and true on the fail path.
                        partyManager.RoomComplete(false);
                    }
                    else
                    {
                        Debug.LogError("No party manager to report room completion");
                    }

                }
                else
                {
                    Debug.Log("CONGRATULATIONS U FAILED");
                    if (partyManager)
                    {
                        partyManager.RoomComplete(true);
                    }
                    else
                    {
                        Debug.LogError("No party manager to report room completion");
                    }
                }
            }
            else
            {
                if (!CheckForLevelFail())
                {
                    whatToDoONOfflineCompletionWin.Invoke();
                }
                else
                {
                    whatToDoONOfflineCompletionLoss.Invoke();
                }
            }
            yield break;
        }

        public virtual void UpdateTaskStates()
        {

        }

        public virtual bool CheckForLevelCompletion()
        {
            // The default of true means a room with the plain base rules completes on its first
            // check.
            return true;
        }
        public virtual bool CheckForLevelFail()
        {
            return false;
        }
    }
}
