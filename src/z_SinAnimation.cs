/*
 * Adds sine offsets to the object's starting local position and Euler rotation every frame. Each
 * axis uses sin((time + offset) × speed) × amplitude. Any axis whose speed or amplitude is zero
 * stays at its start value.
 */
using UnityEngine;

public class z_SinAnimation : MonoBehaviour
{
    private Vector3 startPosition;
    private Vector3 startRotation;

    [Header("Movement X")]
    public float timeOffsetPosX;
    public float amplitudePosX;
    public float speedPosX;
    [Header("Movement Y")]
    public float timeOffsetPosY;
    public float amplitudePosY;
    public float speedPosY;
    [Header("Movement Z")]
    public float timeOffsetPosZ;
    public float amplitudePosZ;
    public float speedPosZ;

    [Header("Rotation X")]
    public float timeOffsetRotX;
    public float amplitudeRotX;
    public float speedRotX;
    [Header("Rotation Y")]
    public float timeOffsetRotY;
    public float amplitudeRotY;
    public float speedRotY;
    [Header("Rotation Z")]
    public float timeOffsetRotZ;
    public float amplitudeRotZ;
    public float speedRotZ;

    // Use this for initialization
    void Start()
    {
        // The start pose is captured once. Offsets are added to it rather than piling up, so the
        // object doesn't drift.
        startPosition = transform.localPosition;
        startRotation = transform.localEulerAngles;
    }

    // Update is called once per frame
    void Update()
    {
        // Each offset ranges over ±amplitude with a period of 2π/speed seconds. For example, speed
        // 2, amplitude 0.5 and offset 0 at time 0.785 gives sin(1.57) ≈ 1, so X moves +0.5.
        float cos_PosX = (speedPosX != 0 && amplitudePosX != 0) ? Mathf.Sin((Time.time + timeOffsetPosX) * speedPosX) * amplitudePosX : 0;
        float cos_PosY = (speedPosY != 0 && amplitudePosY != 0) ? Mathf.Sin((Time.time + timeOffsetPosY) * speedPosY) * amplitudePosY : 0;
        float cos_PosZ = (speedPosZ != 0 && amplitudePosZ != 0) ? Mathf.Sin((Time.time + timeOffsetPosZ) * speedPosZ) * amplitudePosZ : 0;
        transform.localPosition = startPosition + new Vector3(cos_PosX, cos_PosY, cos_PosZ);

        // Rotation amplitudes are in degrees, because they are added to localEulerAngles.
        float cos_RotX = (speedRotX != 0 && amplitudeRotX != 0) ? Mathf.Sin((Time.time + timeOffsetRotX) * speedRotX) * amplitudeRotX : 0;
        float cos_RotY = (speedRotY != 0 && amplitudeRotY != 0) ? Mathf.Sin((Time.time + timeOffsetRotY) * speedRotY) * amplitudeRotY : 0;
        float cos_RotZ = (speedRotZ != 0 && amplitudeRotZ != 0) ? Mathf.Sin((Time.time + timeOffsetRotZ) * speedRotZ) * amplitudeRotZ : 0;
        transform.localEulerAngles = startRotation + new Vector3(cos_RotX, cos_RotY, cos_RotZ);
    }
}
