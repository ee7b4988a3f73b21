/*
 * Moves the camera in each physics step part of the way toward the target plus one of three fixed
 * offsets and an adjustable flat offset. isHigh wins over isLow, and with neither flag set the
 * normal offset is used. The Shift methods change the flat offset and reject any change that would
 * push an axis past maxShift.
 */
using UnityEngine;

namespace dalvinia
{
    public class CameraFollow : MonoBehaviour
    {

        public Transform target;
        public Vector3 shiftLow;
        public Vector3 shiftNormal;
        public Vector3 shiftHigh;
        public bool isHigh, isLow;
        /// <summary>
        /// Only x and z are used, and the vector is turned 45 degrees about Y by cameraRotation
        /// before it is added.
        /// </summary>
        private Vector3 additionalShifting;
        private Quaternion cameraRotation;
        public float lerpTimer = 0.1f;
        public float maxShift = 10f;

        void Start()
        {
            cameraRotation = Quaternion.Euler(0, 45, 0);
        }

        void FixedUpdate()
        {
            if (target)
            {
                if(isHigh)
                {
                    // SmoothStep maps the default lerpTimer of 0.1 to 0.028, so each step closes
                    // 2.8% of the remaining gap.
                    this.transform.position = Vector3.Lerp(this.transform.position,
                target.position + shiftHigh + cameraRotation * additionalShifting, Mathf.SmoothStep(0f, 1f, lerpTimer));
                    return;
                }

                if(isLow)
                {
                    this.transform.position = Vector3.Lerp(this.transform.position,
                target.position + shiftLow + cameraRotation * additionalShifting, Mathf.SmoothStep(0f, 1f, lerpTimer));
                }

                else
                {
                    this.transform.position = Vector3.Lerp(this.transform.position,
                 target.position + shiftNormal + cameraRotation * additionalShifting, Mathf.SmoothStep(0f, 1f, lerpTimer));
                }
            }

        }
        public void ShiftFlat(Vector2 distance)
        {
            Debug.Log(distance);
            // An x beyond maxShift leaves both axes unchanged, while a y beyond it still keeps the
            // new x.
            if (Mathf.Abs(distance.x) > maxShift) return;
            additionalShifting.x = distance.x;
            if (Mathf.Abs(distance.y) > maxShift) return;
            additionalShifting.z = distance.y;
        }
        public void ShiftFlatHorizontal(float distance)
        {
            // The whole step is dropped if the sum would pass maxShift: with maxShift 10, a value
            // of 8 plus 3 stays 8.
            if (Mathf.Abs(additionalShifting.x + distance) > maxShift) return;
            additionalShifting.x += distance;
        }
        public void ShiftFlatVertical(float distance)
        {
            if (Mathf.Abs(additionalShifting.z + distance) > maxShift) return;
            additionalShifting.z += distance;
        }
        public void ClearShifting()
        {
            additionalShifting = Vector3.zero;
        }
    }
}
