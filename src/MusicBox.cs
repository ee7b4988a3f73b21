/*
 * Holds a list of FMOD events and steps through them on each PlayNext call, keeping the animator
 * running while a track past the first plays and freezing it when the cycle wraps back to the
 * first.
 */
using UnityEngine;
using FMOD.Studio;

[System.Serializable]
public class MusicBoxSound
{
    [FMODUnity.EventRef]
    public string soundSrc;
    [HideInInspector]
    public EventInstance soundEvent;
}

public class MusicBox : MonoBehaviour
{
    public Animator animator;
    public MusicBoxSound[] musicBoxSounds;
    public bool playOnStart;
    public float musicSpeed = 1;

    EventInstance currentSoundEvent;
    int index;

    
    void Start()
    {
        foreach(MusicBoxSound src in musicBoxSounds)
        {
            // Entries with an empty path get no instance, so the later isValid checks skip
            // starting them.
            if(src.soundSrc.Length > 0)
                src.soundEvent = FMODUnity.RuntimeManager.CreateInstance(src.soundSrc);
        }
        animator.speed = 0;
        currentSoundEvent = musicBoxSounds[index].soundEvent;
        if (playOnStart && currentSoundEvent.isValid())
            currentSoundEvent.start();   
    }

    public void PlayNext()
    {
        animator.speed = 1;
        currentSoundEvent.stop(STOP_MODE.ALLOWFADEOUT);
        index++;
        // With three sounds, index runs 1, 2, then wraps to 0, which also stops the animator.
        if (index >= musicBoxSounds.Length)
        {
            index = 0;
            animator.speed = 0;
        }
        currentSoundEvent = musicBoxSounds[index].soundEvent;
        if (currentSoundEvent.isValid())
        {
            currentSoundEvent.start();
            currentSoundEvent.setParameterValue("Alive", musicSpeed);
        }
    }
    private void OnDisable()
    {
        currentSoundEvent.stop(STOP_MODE.ALLOWFADEOUT);
    }
}
