/*
 * Alarm console that, once started, waits delay seconds and then flags every AI_StateController on
 * the AttackableNPC layer within range as alarmed, repeating until stopped. It registers itself
 * with the room's interactive objects manager, which syncs the alerted flag across the network. It
 * also toggles an optional indicator object to match the alert state.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class AI_AlertConsole : MonoBehaviour
{
    public bool isAlerted = false;
    public float range = 25;
    public float delay = 2;
    /// <summary>
    /// Built once in Awake from delay, so changing delay afterwards does not change the wait.
    /// </summary>
    WaitForSeconds delayWait;
    public Transform transformToShowInActiveState;

    private void Awake()
    {
        delayWait = new WaitForSeconds(delay);
        isAlerted = false;
        if (transformToShowInActiveState)
        {
            transformToShowInActiveState.gameObject.SetActive(false);
        }
    }

    private void Start()
    {
        if (GameRoomManager.instance && GameRoomManager.instance.interactiveObjectsManager)
        {
            GameRoomManager.instance.interactiveObjectsManager.AddAlert(this);
        }
    }

    public void AlertStart()
    {
        // Stopping first means repeated AlertStart calls leave only one scan loop running.
        StopAllCoroutines();
        StartCoroutine(AlertCoroutine());
        isAlerted = true;
        if (transformToShowInActiveState)
        {
            transformToShowInActiveState.gameObject.SetActive(true);
        }
    }

    public void AlertStop()
    {
        StopAllCoroutines();
        isAlerted = false;
        if (transformToShowInActiveState)
        {
            transformToShowInActiveState.gameObject.SetActive(false);
        }
    }

    public IEnumerator AlertCoroutine()
    {
        yield return delayWait;

        // The first scan happens only after one full delay, so an alert stopped within delay
        // seconds alarms nobody.
        LayerMask checkLayerMask = LayerMask.GetMask("AttackableNPC");
        Collider[] allOverlappingColliders = Physics.OverlapSphere(transform.position, range, checkLayerMask);
        foreach(Collider col in allOverlappingColliders)
        {
            AI_StateController controller = col.GetComponent<AI_StateController>();
            if(controller)
            {
                controller.alarmed = true;
            }
        }
        // Restarts itself to rescan every delay seconds; AlertStop ends the loop.
        StartCoroutine(AlertCoroutine());
    }
}
