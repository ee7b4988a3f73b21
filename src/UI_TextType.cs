/*
 * Types textToType into a UI Text one character every delay seconds, starting on each enable when
 * onStart is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_TextType : MonoBehaviour
{
	public string textToType;
	public Text textField;
	public bool onStart = true;
	public float delay = 0.05f;
	WaitForSeconds wait;

	void Start()
	{
		
	}

	void OnEnable()
	{
		if (!textField)
		{
			textField = GetComponent<Text>();
		}
		
		// Rebuilt on each enable so a changed delay takes effect; the same instance is reused for
		// every character.
		wait = new WaitForSeconds(delay);
		
		if (onStart) Play();
	}

	public void Play()
	{
		StartCoroutine(TextType());
	}

	private IEnumerator TextType()
	{
		textField.text = string.Empty;
		
		for (int i = 0; i < textToType.Length; i++)
		{
			textField.text += textToType[i];

			yield return wait;
		}
	}
}
