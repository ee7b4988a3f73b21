using UnityEngine;

public class LevelDoor : MonoBehaviour
{
	public Transform closedState;
	public Transform openedState;

	/// <summary>
	/// Start is called on the frame when a script is enabled just before
	/// any of the Update methods is called the first time.
	/// </summary>
	void Start()
	{
		// Doors start open. DoorClose must be called to block the way.
		DoorOpen();
	}

	/// <summary>
	/// Only one of the two state objects is active at a time.
	/// </summary>
	public void DoorClose()
	{
		closedState.gameObject.SetActive(true);
		openedState.gameObject.SetActive(false);
	}

	public void DoorOpen()
	{
		closedState.gameObject.SetActive(false);
		openedState.gameObject.SetActive(true);
	}
}
