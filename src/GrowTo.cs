/*
 * Scales the object from initialScale to targetScale over growTime seconds each time it is
 * enabled. It steps once per fixed update and can add a small random rotation at each step.
 */
using System;
using System.Collections;
using UnityEngine;

public class GrowTo : MonoBehaviour
{
	public float growTime;
	public Vector3 initialScale;
	public Vector3 targetScale;
	float _growTimer;
	
	Vector3 scaleLocal;
	public bool rndRotation;
	public void OnEnable()
	{
		transform.localScale = initialScale;
		StartCoroutine(Grow());
	}
	
	IEnumerator Grow()
	{
		_growTimer = growTime;

		while(_growTimer > 0)
		{
			// t = timer/growTime runs from 1 down toward 0, so the Lerp from target to initial
			// moves the scale toward targetScale. A growTime of 0 skips the loop.
			transform.localScale = Vector3.Lerp(targetScale,initialScale,_growTimer/growTime);
			if(rndRotation)
			{
				transform.Rotate(new Vector3(UnityEngine.Random.Range(-4.0f,10.0f),UnityEngine.Random.Range(-4.0f,4.0f),UnityEngine.Random.Range(-4.0f,4.0f)));
			}
			_growTimer -= Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}
	}
}
