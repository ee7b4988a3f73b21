/*
 * Fades a Light between two colors and switches its intensity when the room audio controller
 * signals that fight music starts or ends. Start subscribes both handlers and OnDestroy removes
 * them. The fight flag keeps repeated signals of the same kind from restarting a fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightFightColorSwitcher : MonoBehaviour {
	public Color defaultColor;
	public Color fightColor;
	public float defaultIntensity;
	public float fightIntensity;
	/// <summary>
	/// Despite the name this is the fade duration in seconds, so 4 means a four-second fade. Zero
	/// or less skips the loop and leaves the color unchanged.
	/// </summary>
	public float colorChangeSpeed = 4;
	private Light lightSource;
	private bool fight = false;
	// Use this for initialization
	void Start () {
		lightSource = gameObject.GetComponent<Light> ();
		if (RoomAudioEffectsController.instance) {
			RoomAudioEffectsController.instance.fightMusicStartedEvent.AddListener (StartBlink);
			RoomAudioEffectsController.instance.fightMusicEndedEvent.AddListener (StopBlink);
		}
	}
	void OnDestroy()
	{
		if (RoomAudioEffectsController.instance) {
			RoomAudioEffectsController.instance.fightMusicStartedEvent.RemoveListener (StartBlink);
			RoomAudioEffectsController.instance.fightMusicEndedEvent.RemoveListener (StopBlink);
		}
		fight = false;
	}
	public void StopBlink () {
		if (fight == false)
			return;
		fight = false;
		StartCoroutine (ColorChanger (defaultColor, fightColor));
		// Only the color fades; the intensity jumps to its new value at once.
		lightSource.intensity = defaultIntensity;
	}
	public void StartBlink () {
		if (fight == true)
			return;
		fight = true;
		StartCoroutine (ColorChanger (fightColor, defaultColor));
		lightSource.intensity = fightIntensity;
	}
	public IEnumerator ColorChanger (Color aCol, Color bCol)
	{
		float ElapsedTime = 0.0f;
		float TotalTime = colorChangeSpeed;
		while (ElapsedTime < TotalTime)
		{
			ElapsedTime += Time.deltaTime;                       
			lightSource.color = Color.Lerp (bCol, aCol, (ElapsedTime / TotalTime));
			yield return null;
		}
	}
}
