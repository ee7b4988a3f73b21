/*
 * Spins the object about its local Z axis at speedRotate degrees per second.
 */
using UnityEngine;

public class RotatorItem : MonoBehaviour
{
    public float speedRotate = 10;

    private void Update()
    {
        this.transform.Rotate(Vector3.forward * speedRotate * Time.deltaTime);
    }

}
