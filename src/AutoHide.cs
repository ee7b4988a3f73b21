/*
 * Disables its GameObject timer seconds after each enable, and the countdown starts again on every
 * enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoHide : MonoBehaviour
{
	public float timer;
	
	void OnEnable()
	{
		StartCoroutine(AutoHider());
	}

	IEnumerator AutoHider()
	{
		yield return new WaitForSeconds(timer);
		gameObject.SetActive(false);

	}
}
