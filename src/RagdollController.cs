using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The death ragdoll of an enemy, built once and reused. LoadBasePose records every bone under
/// this object with its rest pose, rigidbody and the same-named bone under clonePoseFrom;
/// ClonePose puts each bone in the pose of its living twin (or back to rest) and stops it;
/// AddImpulse pushes the rigidbody nearest the hit point by the impulse times forceStrength.
/// </summary>
public class RagdollController : MonoBehaviour
{
    public Transform clonePoseFrom;
    public float forceStrength = 1f;

    private RagdollControllerBone[] bones = new RagdollControllerBone[0];

    public void LoadBasePose()
    {
        List<RagdollControllerBone> list = new List<RagdollControllerBone>();
        foreach (Transform t in GetComponentsInChildren<Transform>(true))
        {
            if (t == transform)
            {
                continue;
            }
            RagdollControllerBone bone = new RagdollControllerBone();
            bone._bone = t;
            bone._localPosition = t.localPosition;
            bone._localRotation = t.localRotation;
            bone._rigidBody = t.GetComponent<Rigidbody>();
            bone._boneClone = clonePoseFrom ? FindByName(clonePoseFrom, t.name) : null;
            list.Add(bone);
        }
        bones = list.ToArray();
    }

    public void ClonePose()
    {
        foreach (RagdollControllerBone bone in bones)
        {
            if (!bone._bone)
            {
                continue;
            }
            if (bone._boneClone)
            {
                bone._bone.localPosition = bone._boneClone.localPosition;
                bone._bone.localRotation = bone._boneClone.localRotation;
            }
            else
            {
                bone._bone.localPosition = bone._localPosition;
                bone._bone.localRotation = bone._localRotation;
            }
            if (bone._rigidBody)
            {
                bone._rigidBody.velocity = Vector3.zero;
                bone._rigidBody.angularVelocity = Vector3.zero;
            }
        }
    }

    public void AddImpulse(Vector3 position, Vector3 impulse)
    {
        Rigidbody nearest = null;
        float nearestDistance = float.MaxValue;
        foreach (RagdollControllerBone bone in bones)
        {
            if (!bone._rigidBody)
            {
                continue;
            }
            float distance = Vector3.Distance(bone._rigidBody.transform.position, position);
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = bone._rigidBody;
            }
        }
        if (nearest)
        {
            nearest.AddForce(impulse * forceStrength, ForceMode.Impulse);
        }
    }

    static Transform FindByName(Transform root, string boneName)
    {
        if (root.name == boneName)
        {
            return root;
        }
        foreach (Transform child in root)
        {
            Transform found = FindByName(child, boneName);
            if (found)
            {
                return found;
            }
        }
        return null;
    }
}
