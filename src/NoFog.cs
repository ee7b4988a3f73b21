/*
 * Turns scene fog off only while this camera renders, then restores the fog setting captured at
 * Start.
 */
using UnityEngine;

public class NoFog : MonoBehaviour {

	private bool doWeHaveFogInScene;

	// Use this for initialization
	void Start () {
		doWeHaveFogInScene = RenderSettings.fog;
	}

	void OnPreRender() {
		RenderSettings.fog = false;
	}

	void OnPostRender() {
		RenderSettings.fog = doWeHaveFogInScene;
	}
}
