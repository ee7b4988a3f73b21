/*
 * Cycles a renderer's emission color while fight music plays and restores a default color when it
 * ends. On enable it subscribes to the room audio controller's start and end events. StartBlink
 * picks an interval and starts a self-restarting coroutine that applies the next color in order,
 * or a random one. StopBlink stops the coroutines and resets the color; with startFromStart set,
 * blinking begins on enable without waiting for the event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Blinker : MonoBehaviour
{
    [ColorUsageAttribute(true, true)] public Color[] colors;
    [ColorUsageAttribute(true, true)] public Color defaultColor;
    public bool randomBlinks;
    public float timer = 1f;
    public float timerRandom = 1f;
    private Renderer rend;
    /// <summary>
    /// Created in each StartBlink with a delay between timer and timer plus timerRandom, then
    /// reused for every blink in that run.
    /// </summary>
    WaitForSeconds waiter;
    int blinkCounter = 0;
    bool fight = false;
    public bool startFromStart;

    private void OnEnable()
    {
        if(RoomAudioEffectsController.instance)
        {
            RoomAudioEffectsController.instance.fightMusicStartedEvent.AddListener(StartBlink);
            RoomAudioEffectsController.instance.fightMusicEndedEvent.AddListener(StopBlink);
        }
        if (startFromStart)
            StartBlink();
    }

    private void OnDestroy()
    {
        if (RoomAudioEffectsController.instance)
        {
            RoomAudioEffectsController.instance.fightMusicStartedEvent.RemoveListener(StartBlink);
            RoomAudioEffectsController.instance.fightMusicEndedEvent.RemoveListener(StopBlink);
        }
        fight = false;
    }
    public void StopBlink()
    {
        // Makes repeated stops harmless and avoids using rend before StartBlink has cached it.
        if (!fight)
            return;
        fight = false;
        StopAllCoroutines();
        rend.material.SetColor("_EmissionColor", defaultColor);
    }

    public void StartBlink()
    {
        // With startFromStart set, this guard does not block a call made while already blinking.
        if (fight && !startFromStart)
            return;
        fight = true;
        rend = GetComponent<Renderer>();
        waiter = new WaitForSeconds(timer + Random.Range(0, timerRandom));
        StartCoroutine(Blink());
    }
    IEnumerator Blink()
    {
        if (randomBlinks) 
        rend.material.SetColor("_EmissionColor", colors[Random.Range(0, colors.Length)]);
        else
        {
            // Steps through colors in order and wraps; with 3 colors the indexes run 0, 1, 2, 0.
            rend.material.SetColor("_EmissionColor", colors[blinkCounter]);
            blinkCounter++;
            if (blinkCounter >= colors.Length)
                blinkCounter = 0;
        } 
        yield return waiter;
        // Each blink starts a new coroutine, and StopAllCoroutines in StopBlink ends the chain.
        StartCoroutine(Blink());
    }

}
