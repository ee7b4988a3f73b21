/*
 * Shows short popup texts over a UI canvas from a pool of FloatingText instances built by
 * Initialize, which has to run before any CreateFloatingText call. Each overload takes a pooled
 * instance, activates it, parents it to the canvas and places it at a screen position. That
 * position is either projected from a world Transform or given directly. Only the damage-type
 * overload prefers the room manager's player camera over Camera.main.
 */
using UnityEngine;
using TMPro;
using dalvinia;

public class FloatingTextController : MonoBehaviour
{
	const int highLimit = 20;
	static FloatingText popupText;
	static GameObject canvas;
	
	public static void Initialize(GameObject canv)
	{
		canvas = canv;
		// The prefab is loaded from Resources once and cached in the static field. Each Initialize
		// call still builds a new pool of 20 instances.
		if(!popupText){
			popupText = Resources.Load<FloatingText>("PopupTextParent");
		}
		
		floatingTexts = new FloatingText[highLimit];
		for(int i=0;i<highLimit;++i){
			floatingTexts[i] = Instantiate(popupText);
		}
	}
	
	/// <summary>
	/// Returns the first inactive instance. When all 20 are active, the last one is reused and its
	/// text is overwritten.
	/// </summary>
	static FloatingText GetFreenPopupText(){
		for(int i=0;i<highLimit;++i){
			if(!floatingTexts[i].gameObject.activeSelf){
				return floatingTexts[i];
			}
		}
		return floatingTexts[highLimit-1];
	}
	
	public static void CreateFloatingText(string text, Transform location, Vector3 shift, dalvinia.EDamageType dtype, bool critHappened = false)
	{
		FloatingText instance = GetFreenPopupText();
		instance.gameObject.SetActive(true);
		// The Vector3 from WorldToScreenPoint becomes a Vector2, which drops the depth value.
		Vector2 screenPosition = Camera.main.WorldToScreenPoint(location.position+shift);
		
		if(GameRoomManager.instance && GameRoomManager.instance.playerCamera)
		{
			screenPosition = GameRoomManager.instance.playerCamera.WorldToScreenPoint(location.position+shift);  
		}
		
		// Parenting without keeping the world position puts the instance under the canvas before
		// its screen position is applied.
		instance.transform.SetParent(canvas.transform, false);
		instance.transform.position = screenPosition;
		instance.SetText(text, dtype, critHappened);
	}
	
	public static void CreateFloatingText(string text, Transform location, Vector3 shift, Color col)
	{
		FloatingText instance = GetFreenPopupText();
		instance.gameObject.SetActive(true);
		Vector2 screenPosition = Camera.main.WorldToScreenPoint(location.position+shift);

		instance.transform.SetParent(canvas.transform, false);
		instance.transform.position = screenPosition;
		instance.SetText(text, col);
	}
	
	public static void CreateFloatingText(string text, Transform location, Color col)
	{
		FloatingText instance = GetFreenPopupText();
		instance.gameObject.SetActive(true);
		Vector2 screenPosition = Camera.main.WorldToScreenPoint(location.position);

		instance.transform.SetParent(canvas.transform, false);
		instance.transform.position = screenPosition;
		instance.SetText(text, col);
	}
	
	public static void CreateFloatingText(string text, Transform location)
	{
		CreateFloatingText(text, location, Color.white);
	}
	
	/// <summary>
	/// Here location is already a screen position, so no camera projection happens.
	/// </summary>
	public static void CreateFloatingText(string text, Vector2 location)
	{
		FloatingText instance = GetFreenPopupText();
		instance.gameObject.SetActive(true);
		Vector2 screenPosition = location;

		instance.transform.SetParent(canvas.transform, false);
		instance.transform.position = screenPosition;
		instance.SetText(text);
	}
	
	public static void CreateFloatingText(string text, Vector2 location, Color col)
	{
		FloatingText instance = GetFreenPopupText();
		instance.gameObject.SetActive(true);
		Vector2 screenPosition = location;

		instance.transform.SetParent(canvas.transform, false);
		instance.transform.position = screenPosition;
		instance.SetText(text, col);
	}
	
	static FloatingText[] floatingTexts;
}
