/*
 * Turns the object in each late frame to face the same way as the main camera, which is found once
 * in Start, keeping the camera's up direction.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
	private Camera m_Camera;
	
	// Use this for initialization
	void Start () {
		m_Camera = Camera.main;
	}

	void LateUpdate () {
		LookAtCamera();
	}

	public void LookAtCamera()
	{
		if (m_Camera)
		{
			transform.LookAt(transform.position + m_Camera.transform.rotation * Vector3.forward,
				m_Camera.transform.rotation * Vector3.up);
		}
	}
}
