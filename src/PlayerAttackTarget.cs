using UnityEngine;
using dalvinia;

/// <summary>
/// The local player's attack marker. SetTarget picks the selected enemy (null clears it) and
/// caches its LivingForm and AI_StateController; while a target is held the marker follows it and
/// measures its velocity, so GetPredictedPosition can lead the target by predictionTime seconds.
/// </summary>
public class PlayerAttackTarget : MonoBehaviour
{
    public Transform target;
    public GameObject targetGameObject;
    public LivingForm targetLivingForm;
    public AI_StateController aiStateController;
    public Transform playerTransform;

    public float predictionTime = 0.3f;

    private Vector3 lastTargetPosition;
    private Vector3 targetVelocity;

    public void SetTarget(GameObject in_target)
    {
        if (in_target && in_target == targetGameObject)
        {
            return;
        }

        targetVelocity = Vector3.zero;
        if (in_target)
        {
            targetGameObject = in_target;
            target = in_target.transform;
            targetLivingForm = in_target.GetComponent<LivingForm>();
            aiStateController = in_target.GetComponent<AI_StateController>();
            lastTargetPosition = target.position;
            transform.position = target.position;
        }
        else
        {
            targetGameObject = null;
            target = null;
            targetLivingForm = null;
            aiStateController = null;
        }
    }

    /// <summary>
    /// The target's position after predictionTime seconds at its current velocity; the marker's
    /// own position when there is no target.
    /// </summary>
    public Vector3 GetPredictedPosition()
    {
        if (!target)
        {
            return transform.position;
        }
        return target.position + targetVelocity * predictionTime;
    }

    void LateUpdate()
    {
        if (!target)
        {
            return;
        }

        Vector3 position = target.position;
        if (Time.deltaTime > 0f)
        {
            targetVelocity = (position - lastTargetPosition) / Time.deltaTime;
        }
        lastTargetPosition = position;
        transform.position = position;
    }
}
