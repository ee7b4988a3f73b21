/*
 * Holds skin part references and can rebind a renderer's bones to this character's hierarchy by
 * matching names.
 */
using UnityEngine;

public class CharacterSkinnedMesh : MonoBehaviour
{
    public CharacterSkinnedMeshItem defaultCharacterSkinnedMeshItem;
    public Animator animator;
    public GameObject newSkin1;
    public GameObject newSkin2;
    public GameObject newSkin3;

    void OnEnable()
    {
        var sss = newSkin1.GetComponent<CharacterSkinnedMeshItem>();
        var ss2 = newSkin2.GetComponent<CharacterSkinnedMeshItem>();
        var ss3 = newSkin3.GetComponent<CharacterSkinnedMeshItem>();
    }

    public void LoadSkin(SkinnedMeshRenderer _skinHead, SkinnedMeshRenderer _skinBody, SkinnedMeshRenderer _skinLegs)
    {

    }

    /// <summary>
    /// For each bone of newMeshRenderer, takes the first transform under this object with the same
    /// name, inactive ones included. A name with no match leaves a null entry. Order follows
    /// newMeshRenderer.bones, and the result is assigned to _meshrenderer.
    /// </summary>
    public void FixBones(SkinnedMeshRenderer newMeshRenderer, SkinnedMeshRenderer _meshrenderer)
    {
        Transform[] bonesTransform = GetComponentsInChildren<Transform>(true);
        Transform[] bones = new Transform[newMeshRenderer.bones.Length];

        for (var boneOrder = 0; boneOrder < newMeshRenderer.bones.Length; boneOrder++)
        {
            bones[boneOrder] = System.Array.Find(bonesTransform, c => c.name == newMeshRenderer.bones[boneOrder].name);
        }

        _meshrenderer.bones = bones;
    }
}
