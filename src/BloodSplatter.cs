/*
 * Blood blob that falls with particles visible. When it hits an object on layer 10, it shows its
 * splatter quad at the first contact, hides the particles and freezes in place. OnEnable unfreezes
 * it and hides the quad again, so the object can be reused.
 */
using UnityEngine;

public class BloodSplatter : MonoBehaviour
{
    public GameObject splatterQuadObject;
    public GameObject bloodParticlesObject;
    public ParticleSystem bloodParticleSystem;
    public LayerMask layerMask;

    private Rigidbody rig;

    private void Awake()
    {
        // Needs a Rigidbody on the same object, because OnEnable and the collision handler both
        // use rig.
        rig = GetComponent<Rigidbody>();
    }

    private void OnEnable()
    {
        rig.constraints = RigidbodyConstraints.None;

        splatterQuadObject.SetActive(false);
        bloodParticlesObject.SetActive(true);
    }

    public void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == 10)
        {
            splatterQuadObject.SetActive(true);
            splatterQuadObject.transform.position = collision.contacts[0].point;
            splatterQuadObject.transform.LookAt(collision.contacts[0].point);

            bloodParticlesObject.SetActive(false);
            rig.constraints = RigidbodyConstraints.FreezeAll;
        }
    }
}
