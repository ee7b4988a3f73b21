using System;
using UnityEngine;

/// <summary>
/// A struct, so edits to a copy taken from an array don't write back.
/// </summary>
[Serializable]
public struct RagdollControllerBone
{
   //BONE CONTROLLER VARIABLES
   public Transform _bone;

   //BONE MIRROR VARIABLES
   public Transform _boneClone;
   public Quaternion _localRotation;
   public Vector3 _localPosition;

   //ANIMATION STATE VARIABLES
   public Rigidbody _rigidBody;
}
