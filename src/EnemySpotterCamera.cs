/*
 * On Awake, registers its cameras, shake and texture grabber with GameRoomManager. Every 2 seconds
 * after that, it rebuilds the MultipleTargetCamera's target list: mainTarget comes first, then
 * each NPC-tagged collider on the AttackableNPC layer found by a sphere cast around it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemySpotterCamera : MonoBehaviour
{
    public Transform mainTarget;
    public MultipleTargetCamera mtargetcam;
    private LayerMask mask;
    public float radius = 5;
    public Camera mainCamera;
    public Camera mapNavigationCamera;
    public Camera mapEnemiesCamera;

    public ShakeTransform cameraShake;

    public SimpleTextureGrabber cameraTextureGrabber;

    /// <summary>
    /// Reusable hit buffer: at most 10 hits count per scan, and any beyond that are dropped.
    /// </summary>
    RaycastHit[] hits = new RaycastHit[10];

    private void Awake()
    {
        if (GameRoomManager.instance)
        {
            GameRoomManager.instance.cameraSpotter = this;
            GameRoomManager.instance.playerCamera = mainCamera;
            GameRoomManager.instance.playerMapCamera = mapNavigationCamera;
            GameRoomManager.instance.cameraShake = cameraShake;
            GameRoomManager.instance.cameraTextureGrabber = cameraTextureGrabber;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        mask = LayerMask.GetMask("AttackableNPC");

        StartCoroutine(EnemyDetector());
    }

    IEnumerator EnemyDetector()
    {
        // Waits 2 seconds, scans, then starts a fresh copy of this coroutine, so scanning repeats
        // while the behaviour runs.
        yield return new WaitForSeconds(2);
        if (mainTarget)
        {
            // Clearing first drops NPCs that have left the radius since the last scan.
            mtargetcam.targets.Clear();
            mtargetcam.targets.Add(mainTarget);
            // Sweeps a sphere of the given radius upward by the same distance. Only layers in the
            // mask are hit.
            int hitCount = Physics.SphereCastNonAlloc(mainTarget.position, radius, Vector3.up, hits, radius, mask);
            if (hitCount > 0)
            {
                for (int i = 0; i < hitCount; i++)
                {
                    RaycastHit hit = hits[i];
                    if (hit.collider != null)
                    {
                        if(hit.transform.CompareTag("NPC"))
                        mtargetcam.AddTarget(hit.transform);
                    }
                }
            }
        }
        StartCoroutine(EnemyDetector());
    }

}
