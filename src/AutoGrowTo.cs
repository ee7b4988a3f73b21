/*
 * On each enable, this resets the uniform scale to the value read in Awake, waits timerStart
 * seconds, then grows the scale over scaleTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoGrowTo : MonoBehaviour
{
    public float timerStart;
    public float scaleTo = 1.5f;
    public float scaleTime = 1f;
    private float initialScale, scale;
    public Transform transformToScale;

    void Awake()
    {
        if (!transformToScale)
            transformToScale = transform;
        // Read before the first OnEnable, which sets the scale from it.
        initialScale = transformToScale.localScale.x;
    }

    void OnEnable()
    {
        transformToScale.localScale =new Vector3(initialScale, initialScale, initialScale);
        StartCoroutine(ScaleGrower());
    }

	IEnumerator ScaleGrower()
	{
		float _timer = scaleTime;

		yield return new WaitForSeconds(timerStart);

		while(_timer > 0)
		{
			// t runs from 1 down to 0, so the scale rises from initialScale toward initialScale +
			// scaleTo; with 1 and the default 1.5 it heads for 2.5.
			scale = Mathf.Lerp(scaleTo + initialScale, initialScale, _timer / scaleTime);
            transformToScale.localScale = new Vector3(scale, scale, scale);
            _timer -= Time.deltaTime;
			yield return null;
		}


	}
}
