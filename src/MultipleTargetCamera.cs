/*
 * Moves a camera rig to frame a list of targets. Whichever of FixedUpdate, Update or LateUpdate
 * matches updateType picks an offset/FOV pair by target count, then computes a center point:
 * either the first target, or the center of a box around nearby active targets. It then lerps the
 * rig toward center plus offset. The three methods share these steps and differ only in the time
 * step used, plus a smoothstep in LateUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultipleTargetCamera : MonoBehaviour
{
    /// <summary>
    /// Chooses which Unity callback moves the camera; the other two return at once.
    /// </summary>
    public enum e_updateType
    {
        type_fixed,
        type_late,
        type_update
    }
    public e_updateType updateType;
    public List<Transform> targets;

    /// <summary>
    /// offsetN and fovN apply to N targets. Pair 4 covers four or more targets. Pair 1 covers zero
    /// or one target, or any count when useAdaptiveOffsetFovDistance is off.
    /// </summary>
    public Vector3 offset1, offset2, offset3, offset4;
    public bool useAdaptiveCenterPoint = true, useAdaptiveOffsetFovDistance = true;

    public float fov1 = 18, fov2 = 18, fov3 = 18, fov4 = 18;

    /// <summary>
    /// Targets farther than this from targets[0] are left out of the framing box.
    /// </summary>
    public float maxDistance = 20f;
    [Range(0f, 1f)]
    public float lerpTime = 0.3f;
    public float speed;
    public Camera cam;

    public float smoothStepTime = 0.3f;

    /// <summary>
    /// currentOffset and currentFov hold the pair chosen on this step.
    /// </summary>
    Vector3 currentOffset, velocity = Vector3.zero;
    float currentFov;

    /// <summary>
    /// The smoothed center point, kept between frames so it can ease toward the new one.
    /// </summary>
    Vector3 centerPont;

    void FixedUpdate()
    {
        if (updateType != e_updateType.type_fixed)
            return;
        if (targets.Count <= 1 || !useAdaptiveOffsetFovDistance)
        {
            currentOffset = offset1;
            currentFov = fov1;
        }
        else if (targets.Count == 2)
        {
            currentOffset = offset2;
            currentFov = fov2;
        }
        else if (targets.Count == 3)
        {
            currentOffset = offset3;
            currentFov = fov3;
        }
        else if (targets.Count >= 4)
        {
            currentOffset = offset4;
            currentFov = fov4;
        }

        if (cam)
            cam.fieldOfView = currentFov;

        if (targets.Count > 1)
            centerPont = Vector3.Lerp(centerPont, GetCenterPoint(), lerpTime);
        else
            centerPont = GetCenterPoint();
        // GetCenterPoint returns Vector3.zero when there is no usable target, and then the rig is
        // left where it is.
        if (centerPont != Vector3.zero)
        {
            Vector3 newPos = centerPont + currentOffset;
            // The fraction moved per physics step is speed times the fixed step. For example,
            // speed 5 at 0.02 s moves 10% of the remaining distance.
            transform.position = Vector3.Lerp(transform.position,
                                         newPos, speed * Time.fixedDeltaTime);
        }
    }
    void Update()
    {
        if (updateType != e_updateType.type_update)
            return;
        if (targets.Count <= 1 || !useAdaptiveOffsetFovDistance)
        {
            currentOffset = offset1;
            currentFov = fov1;
        }
        else if (targets.Count == 2)
        {
            currentOffset = offset2;
            currentFov = fov2;
        }
        else if (targets.Count == 3)
        {
            currentOffset = offset3;
            currentFov = fov3;
        }
        else if (targets.Count >= 4)
        {
            currentOffset = offset4;
            currentFov = fov4;
        }

        if (cam)
            cam.fieldOfView = currentFov;

        if (targets.Count > 1)
            centerPont = Vector3.Lerp(centerPont, GetCenterPoint(), lerpTime);
        else
            centerPont = GetCenterPoint();

        if (centerPont != Vector3.zero)
        {
            Vector3 newPos = centerPont + currentOffset;
            transform.position = Vector3.Lerp(transform.position,
                                         newPos, speed * Time.smoothDeltaTime);
        }
    }
    void LateUpdate()
    {
        if (updateType != e_updateType.type_late)
            return;

        if (targets.Count <= 1 || !useAdaptiveOffsetFovDistance)
        {
            currentOffset = offset1;
            currentFov = fov1;
        }
        else if (targets.Count == 2)
        {
            currentOffset = offset2;
            currentFov = fov2;
        }
        else if (targets.Count == 3)
        {
            currentOffset = offset3;
            currentFov = fov3;
        }
        else if (targets.Count >= 4)
        {
            currentOffset = offset4;
            currentFov = fov4;
        }

        if (cam)
            cam.fieldOfView = currentFov;

        if (targets.Count > 1)
            centerPont = Vector3.Lerp(centerPont, GetCenterPoint(), lerpTime);
        else
            centerPont = GetCenterPoint();

        if (centerPont != Vector3.zero)
        {
            Vector3 newPos = centerPont + currentOffset;

            // Uses the fixed step even here, passed through SmoothStep. For example, 5 × 0.02 =
            // 0.1 becomes 0.028.
            float newTime = Mathf.SmoothStep(0f, 1f, speed * Time.fixedDeltaTime);
            transform.position = Vector3.Lerp(transform.position,
                                         newPos, newTime);
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (targets.Count > 0)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(this.transform.position, GetCenterPoint());
            Gizmos.color = Color.white;
        }
    }
    public void AddTarget(Transform targ)
    {
        // A linear scan keeps each transform in the list only once.
        bool haveIn = false;
        foreach(Transform tra in targets)
        {
            if(tra == targ)
            {
                haveIn = true;
                break;
            }
        }

        if(!haveIn)
        targets.Add(targ);
    }
    public Vector3 GetCenterPoint()
    {
        // With the adaptive center off, the first target alone sets the center.
        if (!useAdaptiveCenterPoint && targets.Count > 0 && targets[0])
            return targets[0].position;

        if (targets.Count == 1 && targets[0])
        {
            return targets[0].position;
        }

        if (targets.Count > 1 && targets[0])
        {
            // The box starts as a point at targets[0] and grows to enclose each active target
            // within maxDistance, so far-off ones don't stretch the frame. For example, targets at
            // (0,0,0) and (4,0,2) give a center of (2,0,1).
            var bounds = new Bounds(targets[0].position, Vector3.zero);
            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i])
                    if ((targets[i].gameObject.activeInHierarchy) && (Vector3.Distance(targets[i].position, targets[0].position) < maxDistance))
                        bounds.Encapsulate(targets[i].position);
            }

            return bounds.center;
        }

        // Returned when the list is empty or the first entry is null or destroyed.
        return Vector3.zero;

    }
}
