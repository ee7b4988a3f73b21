using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class OnAwakePhysicsSettings : Photon.MonoBehaviour
{
    public OnAwakePhysicsSettings()
    {
    }

    public void Awake()
    {
        // obj on other must be kinematic to avoid local forces, which get corrected over the network
        if (!photonView.isMine)
        {
            Rigidbody rb = GetComponent<Rigidbody>();

            if (rb != null)
            {
                // A 3D Rigidbody takes precedence. The 2D body is checked only when there is none.
                rb.isKinematic = true;
            }
            else
            {
                Rigidbody2D rb2d = GetComponent<Rigidbody2D>();

                if (rb2d != null)
                {
                    rb2d.isKinematic = true;
                }
            }
        }
    }
}
