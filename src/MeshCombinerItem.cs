using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One group of MeshCombiner: the objects that share a material and the object their meshes are
/// combined into.
/// </summary>
[System.Serializable]
public class MeshCombinerItem
{
    public string materialName;
    public Material objectMaterial;
    public List<GameObject> gameObjects = new List<GameObject>();
    public GameObject combinedObject;
    public bool showShadows = true;
}
