/*
 * Keeps this object following the local player's transform at a fixed shift, and moves rainTarget
 * along with it unless a trigger tagged ObjectHider has frozen it at the last free position.
 */
using UnityEngine;

public class MovingRainEffect : MonoBehaviour
{
    public Transform target;
    public Transform rainTarget;
    public Vector3 shift;
    public float lerpSpeed = 0.5f;
    public bool lockPosition;
    private Vector3 savedPos;

    void Start()
    {
        // Subscribing here keeps target current when the local player changes, and if no player
        // exists yet, LateUpdate keeps polling for one instead.
        if(GameRoomManager.instance && GameRoomManager.instance.localPlayerTransform)
        {
            target = GameRoomManager.instance.localPlayerTransform;
            GameRoomManager.instance.delegateLocalPlayerChanged += PlayerChanged;
        }
    }

    void PlayerChanged()
    {
        target = GameRoomManager.instance.localPlayerTransform;
    }

    void LateUpdate()
    {
        if(target)
        {
            // lerpSpeed is a fixed fraction per frame, not scaled by time, so with 0.5 each frame
            // closes half the remaining gap.
            transform.position = Vector3.Lerp(transform.position, target.transform.position + shift, lerpSpeed);
            if (lockPosition)
            {
                rainTarget.position = savedPos;
            }
            else
            {
                rainTarget.position = transform.position;
                savedPos = transform.position;
            }
        }
        else if(GameRoomManager.instance && GameRoomManager.instance.localPlayerTransform)
        {
            target = GameRoomManager.instance.localPlayerTransform;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("ObjectHider"))
        {
            lockPosition = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("ObjectHider"))
        {
            lockPosition = false;
        }
    }
}
