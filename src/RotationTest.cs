using UnityEngine;

public class RotationTest : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // Turns 10 degrees per second about the local Y axis, whatever the frame rate.
        transform.rotation *= Quaternion.Euler(Vector3.up * 10f * Time.deltaTime);
    }
}
