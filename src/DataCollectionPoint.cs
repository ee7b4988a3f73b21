/*
 * Runs a capture point that players stand in to collect data. A player entering the trigger is
 * listed and, if alive, swaps the idle visuals for the active ones, reports progress to a party
 * manager and starts the DataCollection coroutine. That coroutine removes one unit of dataNeeded
 * every dataCollectionTimer seconds while some listed player is alive, and pushes progress after
 * each tick. Leaving the trigger removes the player; once no living listed player remains, the
 * coroutine and the looping sound stop, but the remaining dataNeeded is kept. Reaching zero
 * reports the collection, activates the activateAfter objects and deactivates this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class DataCollectionPoint : MonoBehaviour
{
    /// <summary>
    /// Seconds between ticks, and each tick removes exactly one unit, so with dataNeeded 10 and a
    /// timer of 1 a full capture takes about 10 seconds of uninterrupted presence.
    /// </summary>
    public float dataCollectionTimer = 1f;
    public float dataNeeded = 10f;
    /// <summary>
    /// Holds the inspector value of dataNeeded, copied in Awake, and serves as the denominator for
    /// every progress percentage.
    /// </summary>
    private float dataNeededInitial = 10f;
    public LevelTile levelTile;
    public bool destroyOnCollected = true;
    private int playersAtPoint;
    /// <summary>
    /// Handle of the running DataCollection coroutine; null means nothing is collecting, which
    /// OnTriggerEnter checks before starting one.
    /// </summary>
    private Coroutine dataCollecting;

    [EventRef]
    public string capturingStarted_ref;
    FMOD.Studio.EventInstance capturingStarted_event;
    /// <summary>
    /// Makes the capture-start sound play at most once per component lifetime, and only from the
    /// spawner branch of OnTriggerEnter.
    /// </summary>
    bool firstTimeCapture = true;

    [EventRef]
    public string capturingProcess_ref;
    FMOD.Studio.EventInstance capturingProcess_event;

    public GameObject objectWhileStealing;
    public GameObject objectWhileNotStealing;
    public GameObject[] activateAfter;

    /// <summary>
    /// Players currently inside the trigger, added on entry and removed on exit; both the exit
    /// handler and each coroutine tick scan it for health.
    /// </summary>
    public List<dalvinia.LivingForm> playersOnPoint;

    /// <summary>
    /// Candidate positions; OnEnable moves the point onto the first one that exists and is active
    /// in the hierarchy, and stays put if none is.
    /// </summary>
    public List<GameObject> pointsToMove;

    private void Awake()
    {
        // Captured before any collection so that later progress is measured against the full
        // starting amount.
        dataNeededInitial = dataNeeded;
        // An FMOD instance is created only for a non-empty reference; otherwise its handle stays
        // invalid, and the isValid checks elsewhere skip it.
        if (capturingStarted_ref.Length > 0)
            capturingStarted_event = FMODUnity.RuntimeManager.CreateInstance(capturingStarted_ref);
        if (capturingProcess_ref.Length > 0)
            capturingProcess_event = FMODUnity.RuntimeManager.CreateInstance(capturingProcess_ref);
    }

    private void OnEnable()
    {
        foreach (var item in pointsToMove)
        {
            if (item && item.activeInHierarchy)
            {
                transform.position = item.transform.position;
                break;
            }
        }


    }

    private void OnDisable()
    {
        // Disabling the object, including the SetActive(false) at the end of a capture, also halts
        // the running coroutine, so the looping sound is faded out here.
        if (capturingProcess_event.isValid())
            capturingProcess_event.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    private void OnDestroy()
    {
        if (capturingProcess_event.isValid())
            capturingProcess_event.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        // Both instances are released after the stop, so FMOD can free them once the fade has
        // finished.
        capturingStarted_event.release();
        capturingProcess_event.release();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // With a level generator that has spawners, entry also unlocks the first spawner
            // toward the entering player and marks the fight as started. The else branch does the
            // same bookkeeping without the spawner and fight calls and without the start sound.
            if (GameRoomManager.instance.levelGenerator && GameRoomManager.instance.levelGenerator.spawners.Count > 0)
            {
                GameRoomManager.instance.levelGenerator.spawners[0].UnlockSpawn(false, true, other.transform);
                GameRoomManager.instance.levelGenerator.spawners[0].isFightStarted = true;
                GameRoomManager.instance.FightStarted();
                dalvinia.LivingForm lv = other.GetComponent<dalvinia.LivingForm>();
                if (lv)
                {
                    playersOnPoint.Add(lv);
                }

                // A dead player is still listed but neither switches the visuals nor starts
                // collection.
                if (lv.health > 0)
                {
                    objectWhileNotStealing.SetActive(false);
                    objectWhileStealing.SetActive(true);


                    if (dalvinia.PhotonGameManager.instance && dalvinia.PhotonGameManager.instance.partyManager)
                    {
                        // Progress is the collected share as a percentage: with dataNeededInitial
                        // 10 and 7 units left, 100 - (100/10)*7 = 30. The Photon party manager
                        // takes precedence over the GameRoomManager one.
                        dalvinia.PhotonGameManager.instance.partyManager.currentTaskState.progress = 100f - (100f / dataNeededInitial) * dataNeeded;
                    }
                    else if (GameRoomManager.instance && GameRoomManager.instance.partyManager)
                    {
                        GameRoomManager.instance.partyManager.currentTaskState.progress = (100f - (100f / dataNeededInitial) * dataNeeded);
                    }



                    // Counts only living entrants; OnTriggerExit stops collection by the listed
                    // players' health, not by this count.
                    playersAtPoint++;
                    // Only one coroutine runs at a time; later entrants join the one already
                    // running.
                    if (dataCollecting == null)
                        dataCollecting = StartCoroutine(DataCollection());

                    if (firstTimeCapture)
                    {
                        firstTimeCapture = false;
                        capturingStarted_event.start();
                    }

                }
            }
            else
            {
                dalvinia.LivingForm lv = other.GetComponent<dalvinia.LivingForm>();
                if (lv)
                {
                    playersOnPoint.Add(lv);
                }

                if (lv.health > 0)
                {
                    objectWhileNotStealing.SetActive(false);
                    objectWhileStealing.SetActive(true);

                    if (dalvinia.PhotonGameManager.instance && dalvinia.PhotonGameManager.instance.partyManager)
                    {
                        dalvinia.PhotonGameManager.instance.partyManager.currentTaskState.progress = 100f - (100f / dataNeededInitial) * dataNeeded;
                    }
                    else if (GameRoomManager.instance && GameRoomManager.instance.partyManager)
                    {
                        GameRoomManager.instance.partyManager.currentTaskState.progress = (100f - (100f / dataNeededInitial) * dataNeeded);
                    }


                    playersAtPoint++;
                    if (dataCollecting == null)
                        dataCollecting = StartCoroutine(DataCollection());

                    if (firstTimeCapture)
                    {
                        // Only clears the flag, so the start sound never plays from this branch.
                        firstTimeCapture = false;
                    }

                }

            }


        }
    }


    public void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            playersAtPoint--;
            dalvinia.LivingForm lv = other.GetComponent<dalvinia.LivingForm>();
            if (lv)
            {
                playersOnPoint.Remove(lv);
            }
            // Collection stops only when no living listed player remains, and progress made so far
            // is kept in dataNeeded.
            if (!AnyLivingPlayerOnPoint())
            {
                playersAtPoint = 0;
                // Clearing the handle lets the next living entrant start a fresh coroutine, which
                // continues from the reduced dataNeeded.
                if (dataCollecting != null)
                {

                    StopCoroutine(dataCollecting);
                    if (capturingProcess_event.isValid())
                        capturingProcess_event.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                    dataCollecting = null;
                }
                objectWhileNotStealing.SetActive(true);
                objectWhileStealing.SetActive(false);
            }

        }
    }

    private bool AnyLivingPlayerOnPoint()
    {
        foreach (dalvinia.LivingForm item in playersOnPoint)
        {
            if (item && item.health > 0)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Each tick first waits, then requires at least one living listed player; if none is alive the
    /// loop ends without completing, and dataCollecting is cleared here.
    /// </summary>
    IEnumerator DataCollection()
    {
        bool interrupted = false;
        // If dataNeeded is already zero or less, the loop is skipped, interrupted stays false and
        // the point completes at once.
        if (capturingProcess_event.isValid())
            capturingProcess_event.start();
        while (dataNeeded > 0)
        {
            // The health check comes after the wait, so a tick counts only if a living player is
            // present when the interval ends.
            yield return new WaitForSeconds(dataCollectionTimer);
            interrupted = true;
            foreach (dalvinia.LivingForm item in playersOnPoint)
            {
                if (item && item.health > 0)
                {
                    interrupted = false;
                    break;
                }
            }
            if (interrupted)
            {
                if (capturingProcess_event.isValid())
                    capturingProcess_event.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                dataCollecting = null;
                break;
            }
            dataNeeded--;
            // Unlike OnTriggerEnter, the Photon branch here also requires a level generator with
            // spawners. Without them, progress goes to the GameRoomManager party manager even when
            // a Photon one exists.
            if ((dalvinia.PhotonGameManager.instance && dalvinia.PhotonGameManager.instance.partyManager) && GameRoomManager.instance.levelGenerator && GameRoomManager.instance.levelGenerator.spawners.Count > 0)
            {
                dalvinia.PhotonGameManager.instance.partyManager.currentTaskState.progress = 100f - (100f / dataNeededInitial) * dataNeeded;
                dalvinia.PhotonGameManager.instance.partyManager.TaskStatsUpdate();
            }
            else if (GameRoomManager.instance && GameRoomManager.instance.partyManager)
            {
                GameRoomManager.instance.partyManager.currentTaskState.progress = (100f - (100f / dataNeededInitial) * dataNeeded);
                GameRoomManager.instance.partyManager.TaskStatsUpdate();
            }

        }
        // interrupted is true only after the break above, so this block runs only once the counter
        // has reached zero.
        if (!interrupted)
        {
            if (GameRoomManager.instance.levelGenerator && GameRoomManager.instance.levelGenerator.spawners.Count > 0)
            {
                GameRoomManager.instance.PointDataCollected();
            }
            foreach (var item in activateAfter)
            {
                if (item)
                {
                    item.SetActive(true);
                }
            }
            if (GameRoomManager.instance.levelGenerator && GameRoomManager.instance.levelGenerator.spawners.Count > 0)
            {
                GameRoomManager.instance.levelGenerator.SyncAllAnimationEvents();
            }
            // Deactivating ends this coroutine and triggers OnDisable, which fades out the process
            // sound.
            this.gameObject.SetActive(false);
        }
    }

}
