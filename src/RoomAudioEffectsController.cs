/*
 * Keeps a single static instance and turns fight start and end calls into the
 * fightMusicStartedEvent and fightMusicEndedEvent UnityEvents.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;
using UnityEngine.Events;

public class RoomAudioEffectsController : MonoBehaviour
{
    public static RoomAudioEffectsController instance;

    public UnityEvent fightMusicStartedEvent;
    public UnityEvent fightMusicEndedEvent;

    public bool startedFromFight = false;

    public void Awake()
    {
        if (instance)
        {
            // Only this component is destroyed, not its GameObject.
            Destroy(this);
        }
        else
        {
            instance = this;
        }
    }

    private void OnEnable()
    {
        // With startedFromFight set, every enable raises the fight-started event at once.
        if (startedFromFight)
        {
            FightStarted();
        }
    }

    //вызов функции от боя
    public void FightStarted()
    {
        fightMusicStartedEvent.Invoke();
    }

    //вызов функции от боя
    public void FightEnded()
    {
        fightMusicEndedEvent.Invoke();
    }
}
