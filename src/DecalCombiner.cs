/*
 * Gathers every descendant of transformToLookObjects on Awake, packs their main textures into one
 * atlas, remaps each mesh's UVs into its atlas rectangle, and merges all meshes into one child
 * object drawn with baseMaterial. CollectChildObjects fills the three lists in step, so index i in
 * each refers to the same descendant, and CombineObjects depends on that alignment. Four shader
 * floats from each source material travel per vertex in UV channel 3. The source objects are
 * deactivated once combined.
 */
using System.Collections.Generic;
using UnityEngine;

public class DecalCombiner : MonoBehaviour
{
	public Transform transformToLookObjects;
	public Material baseMaterial;

	[Header("Result")] 
	public List<GameObject> gameObjects = new List<GameObject>();
	private List<MeshFilter> meshFilters;
	private List<MeshRenderer> meshRenderers;
	public GameObject combinedObject;
	public Texture2D packedTexture;

	private void Awake()
	{
		if (!transformToLookObjects) return;

		meshFilters = new List<MeshFilter>();
		meshRenderers = new List<MeshRenderer>();
		
		CollectChildObjects(transformToLookObjects);
		
		CombineObjects();
	}

	private void OnEnable()
	{
		if (!transformToLookObjects) return;

		baseMaterial.mainTexture = packedTexture;
	}

	/// <summary>
	/// Walks the hierarchy depth first, adding each child before its own children. A descendant
	/// without a MeshFilter or MeshRenderer still adds a null entry, so the list indices stay
	/// aligned.
	/// </summary>
	public void CollectChildObjects(Transform in_transform)
	{
		if (in_transform.childCount > 0)
		{
			foreach (Transform child in in_transform)
			{
				gameObjects.Add(child.gameObject);

				meshFilters.Add(child.GetComponent<MeshFilter>());
				
				meshRenderers.Add(child.GetComponent<MeshRenderer>());
				
				CollectChildObjects(child);
			}
		}
	}

	public void CombineObjects()
	{
		if (!transformToLookObjects)  return;
		
		int objectSize = gameObjects.Count;

		Texture2D[] textures = new Texture2D[objectSize];

		packedTexture = new Texture2D(256, 256);
		
		for (int i = 0; i < objectSize; i++)
		{
			textures[i] = (Texture2D) meshRenderers[i].material.mainTexture;

			try
			{
				// Reading pixels throws for a texture that is not readable; the error is logged
				// and the loop goes on.
				textures[i].GetPixels32();
			}
			catch (UnityException e)
			{
				Debug.LogError("unreadable texture on " + gameObjects[i].name);
			}
		}
		
		Rect[] packingResult = packedTexture.PackTextures(textures, 0, 4096);

		baseMaterial.mainTexture = packedTexture;

		for (int i = 0; i < objectSize; i++)
		{
			Vector2[] meshUVs = meshFilters[i].mesh.uv;
			Vector2[] atlasUVs = new Vector2[meshUVs.Length];

			for (int j = 0; j < meshUVs.Length; j++)
			{
				// Scales each UV into its packed rectangle. For example, uv (0.5, 0.5) in a rect
				// at x 0.25, y 0, sized 0.25 by 0.5, becomes (0.375, 0.25).
				atlasUVs[j] = new Vector2(
					((meshUVs[j].x * packingResult[i].width) + packingResult[i].x),
					((meshUVs[j].y * packingResult[i].height) + packingResult[i].y));
			}

			meshFilters[i].mesh.uv = atlasUVs;
		}

		CombineInstance[] combineInstances = new CombineInstance[objectSize];
		
		for (int i = 0; i < objectSize; i++)
		{
			Vector4 PseudoRandomParameters = new Vector4(
				meshRenderers[i].sharedMaterial.GetFloat("_Contrast"),
				meshRenderers[i].sharedMaterial.GetFloat("_Cutoff"),
				meshRenderers[i].sharedMaterial.GetFloat("_PseudoRandomFrequency"),
				meshRenderers[i].sharedMaterial.GetFloat("_PseudoRandomFactor"));

			List<Vector4> uvList = new List<Vector4>();

			for (int j = 0; j < meshFilters[i].mesh.vertexCount; j++)
			{
				uvList.Add(PseudoRandomParameters);
			}
				
			combineInstances[i].mesh = meshFilters[i].mesh;
			combineInstances[i].mesh.SetUVs(3, uvList);
			combineInstances[i].transform = meshFilters[i].transform.localToWorldMatrix;
			
			gameObjects[i].SetActive(false);
		}
		
		GameObject combinedObj = new GameObject("decal", typeof(MeshFilter), typeof(MeshRenderer));
		combinedObject = combinedObj;
		
		combinedObj.transform.SetParent(transform);
		
		combinedObj.GetComponent<MeshFilter>().mesh = new Mesh();
		combinedObj.GetComponent<MeshFilter>().mesh.CombineMeshes (combineInstances);

		combinedObj.GetComponent<Renderer>().material = baseMaterial;

		baseMaterial.mainTexture = packedTexture;
	}
}
