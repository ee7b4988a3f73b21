/*
 * Deactivates the listed objects when a collider tagged Player enters this trigger and reactivates
 * them when one leaves.
 */
using UnityEngine;

public class TriggerObjectHider : MonoBehaviour
{
	public GameObject[] objectsToHide;
	public bool hideOnTrigger = true;

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			foreach (GameObject o in objectsToHide)
			{
				o.SetActive(false);
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			foreach (GameObject o in objectsToHide)
			{
				o.SetActive(true);
			}
		}
	}
}
