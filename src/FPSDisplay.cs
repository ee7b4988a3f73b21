/*
 * Caps the frame rate and draws a yellow label near the top-right corner showing a smoothed frame
 * time, its frames per second and the screen width.
 */
using UnityEngine;

/// <summary>
/// Attach to empty game object in the scene.
/// </summary>
public class FPSDisplay : MonoBehaviour
{
	float deltaTime = 0.0f;

    void Awake()
    {
        Application.targetFrameRate = 30;
        // vSync is turned off because a target frame rate has no effect while vSync is on.
        QualitySettings.vSyncCount = 0;
    }
	void Update()
	{
		// Moves the average 10% toward each new frame time. For example, 0.020 s followed by a
		// 0.040 s frame gives 0.022 s.
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
	}
	
	void OnGUI()
	{
		int w = Screen.width, h = Screen.height;
		
        GUIStyle style = new GUIStyle();

		Rect rect = new Rect(Screen.width-200, -2, 150, 20);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = h * 2 / 100;
		style.normal.textColor = Color.yellow;
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		
		string text = string.Format("{0:0.0} ms ({1:0.} fps) {2}", msec, fps, Screen.width);
		
		GUI.color = Color.white;
		GUI.Label(rect, text, style);
	}
}
