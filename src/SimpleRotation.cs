/*
 * Spins an object at vector * speed degrees per second. The default mode uses local axes.
 * Independent mode uses world axes from a cached rotation. DisableRotationFor pauses the spin for
 * a given time.
 */
using System.Collections;
using UnityEngine;

public class SimpleRotation : MonoBehaviour
{
	public Vector3 vector;
	public float speed;
	public bool independent;
	private Quaternion indRotation;
	private Quaternion quat;
	public bool rotationEnabled = true;



	void Start()
	{
		if (independent)
		{
			indRotation = transform.rotation;
			quat = transform.rotation;
		}
	}

	void Update () {
		if (rotationEnabled)
		{
			if (!independent)
			{
				this.transform.Rotate(vector * Time.deltaTime * speed,
					Space.Self);
			}
			else
			{
				// The world rotation is rebuilt from the cached value every frame, so turning a
				// parent or changing the rotation elsewhere has no lasting effect.
				this.transform.rotation = quat;

				this.transform.Rotate(vector * Time.deltaTime * speed,
					Space.World);

				quat = this.transform.rotation;
			}
		}
	}


	public void DisableRotationFor(float seconds)
	{
		StartCoroutine(DisableRotationForCoroutine(seconds));
	}

	/// <summary>
	/// With overlapping calls, the first one to finish turns rotation back on early.
	/// </summary>
	IEnumerator DisableRotationForCoroutine(float seconds)
	{
		rotationEnabled = false;
		yield return new WaitForSeconds(seconds);
		rotationEnabled = true;
	}
}
