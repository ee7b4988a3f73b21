/*
 * Toggles a set of objects every time seconds while enabled. Because activated starts false, the
 * first tick hides them and the next shows them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HideShowObjectCycle : MonoBehaviour
{
	public GameObject[] objects;
	public float time;
	bool activated;

	private void OnValidate()
	{
		if(time <= 0)
		{
			time = 1.0f;
		}
	}
	private void OnEnable()
	{
		if(time <= 0)
		{
			time = 1.0f;
		}
		// The wait is built once per enable, so a changed time takes effect only after the
		// component is re-enabled.
		waiter = new WaitForSeconds(time);
		StartCoroutine(Process());
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}
	
	WaitForSeconds waiter;
	
	IEnumerator Process()
	{
		while(true)
		{
			yield return waiter;
			foreach (GameObject ob in objects)
			{
				if(ob)
				{
					ob.SetActive(activated);
				}
			}
			// activated survives a disable, so the cycle resumes from the phase where it stopped.
			activated = !activated;
		}
	}
}
