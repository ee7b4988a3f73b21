/*
 * In each late frame, this places the object at the player's position plus offsetFromPlayer and
 * turns it to the camera's yaw only. Either step is skipped when its transform is unset.
 */
using UnityEngine;

public class z_CustomListnerSimple : MonoBehaviour
{
    public Transform playerTransform;
    public Transform cameraTransform;
    public Vector3 offsetFromPlayer = new Vector3(0, 2f, 0);
	
	void LateUpdate ()
    {
        if (playerTransform != null)
        {
            transform.position = playerTransform.position + offsetFromPlayer;
        }

        if (cameraTransform !=null)
        {
            transform.eulerAngles = new Vector3(0, cameraTransform.eulerAngles.y, 0);
        }
    }
}
