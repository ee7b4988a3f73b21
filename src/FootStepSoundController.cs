/*
 * Plays one FMOD footstep event from this object's position, and both entry points share a
 * throttle so steps closer together than footStepMinDistance seconds play only once.
 */
using UnityEngine;
using UnityEngine.UI;

public class FootStepSoundController : MonoBehaviour
{
	[FMODUnity.EventRef]
	public string FMODEvent_FootStep;
	public FMOD.Studio.EventInstance eventInstanceFootStep;

    /// <summary>
    /// Time.time of the last step played; starting at 0 also mutes any step in the first
    /// footStepMinDistance seconds of play.
    /// </summary>
    private double footStepLast = 0f;
    public float footStepMinDistance = 0.1f;

	void Awake()
	{
		eventInstanceFootStep = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_FootStep);
	}

    public void FootStepSoundEvent(int theValue) {
        // With a minimum of 0.1 and the last step at 2.00, a call at 2.05 is skipped and a call at
        // 2.12 plays and becomes the new last step.
        if (Time.time - footStepLast < footStepMinDistance)
            return;
        footStepLast = Time.time;
        eventInstanceFootStep.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(this.gameObject));
		eventInstanceFootStep.start();
    }

	public void FootStep(int theValue)
	{
		if (Time.time - footStepLast < footStepMinDistance)
            return;
        footStepLast = Time.time;
        eventInstanceFootStep.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(this.gameObject));
		eventInstanceFootStep.start();
	}
}
