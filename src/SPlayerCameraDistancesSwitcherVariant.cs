/*
 * Serializable camera settings: three offset vectors, a speed, and two watch distances.
 */
using System;
using UnityEngine;

[Serializable]
public struct SPlayerCameraDistancesSwitcherVariant
{
   public Vector3 offset1;
   public Vector3 offset2;
   public Vector3 offset3;
   public float speed;
   public float watchIdleDistance;
   public float watchRunDistance;
}
