/*
 * Creates one FMOD event instance at Start and replays it each time StepSound is called, placing
 * it at this object's current position so the sound follows a moving enemy.
 */
using UnityEngine;

public class EnemyStepSound : MonoBehaviour
{
    [FMODUnity.EventRef]
	public string FMODEvent_StepSound;
	FMOD.Studio.EventInstance eventInstance_StepSound;

	// Use this for initialization
	void Start()
	{
		eventInstance_StepSound = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_StepSound);
	}

	public void StepSound()
	{
		eventInstance_StepSound.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(this.gameObject));
		eventInstance_StepSound.start();
	}
}
