/*
 * Merges the renderable descendants of its GameObject into one combined mesh per material; only
 * the first OnEnable does the work. CollectChildObjects walks the hierarchy, and AddObjectToList
 * groups objects by their first shared material. SplitbyVertexCount then moves tail objects out of
 * any oversized group into a new group with the same material. CombineMeshes builds a child object
 * for each group, hides the originals and applies the material and shadow settings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class MeshCombiner : MonoBehaviour
{
	public List<MeshCombinerItem> objectsByMaterial;
	/// <summary>
	/// Guards OnEnable so that re-enabling does not collect and combine the hierarchy a second
	/// time.
	/// </summary>
	private bool called;
	public int materialCount;
	
	public bool shadowsEnabled = true;
    	   
    void OnEnable()
    {
        if (called)
            return;
        
        called = true;
        
        CollectChildObjects(transform);
        // Counted before splitting, so it reflects the number of distinct materials rather than
        // the number of final combined meshes.
        materialCount = objectsByMaterial.Count;
        SplitbyVertexCount();
        CombineMeshes();
    }

    
    public void SplitbyVertexCount()
    {
    	// Each pass finds the first group whose running vertex total passes 65000, cuts it at the
    	// object that crossed the limit and restarts the scan. The loop ends when a full pass
    	// finds nothing. Example: meshes of 40000, 30000 and 20000 vertices reach 70000 at index
    	// 1, so objects 1 and 2 move to a new group, which the next pass leaves alone at 50000.
    	bool found = true;
    	while (found && objectsByMaterial.Count>0)
    	{
    		foreach (var v in objectsByMaterial)
    		{
                found = false;
				
				int vertexCount = 0;
	    		int newStartIndex = 0;
	    		for (int i = 0; i < v.gameObjects.Count; i++)
	    		{
		    		var go = v.gameObjects[i];
		    		MeshFilter curFilter = go.GetComponent<MeshFilter>();
		    		if (curFilter)
		    		{
		    			vertexCount += curFilter.sharedMesh.vertexCount;
		    			// Kept under the 16-bit index format's 65535 vertices with some margin. A
		    			// single mesh above 65000 vertices at index 0 stays alone in its group.
		    			if (vertexCount > 65000 && i > 0) //unity is fucked up and doesn't allow more than 65535 vertices
		    			{
		    				newStartIndex = i;
		    				found = true;
		    				break;
		    			}
		    		}
	    		}
	    		
	    		if (found)
	    		{
		    		var newItem = new MeshCombinerItem();
		    		newItem.materialName = v.objectMaterial.name;
		    		newItem.objectMaterial = v.objectMaterial;
	    			for (int i = newStartIndex; i < v.gameObjects.Count; i++)
		    		{
			    		newItem.gameObjects.Add(v.gameObjects[i]);
		    		}
	    			// Removes the moved objects, leaving only the entries before the cut in the
	    			// original group.
	    			v.gameObjects.RemoveRange(newStartIndex, v.gameObjects.Count - newStartIndex);
		    		objectsByMaterial.Add(newItem);
		    		// Leaves the foreach at once, because the list enumerator throws once
		    		// objectsByMaterial has been modified.
		    		break;
	    		}
    		}
    	}
    }

    public void CombineMeshes()
    {
    	foreach(var data in objectsByMaterial)
    	{
     		CombineInstance[] combine = new CombineInstance[data.gameObjects.Count];
    		for (int i = 0; i < data.gameObjects.Count; i++)
            {
        	   	MeshFilter curFilter = data.gameObjects[i].GetComponent<MeshFilter>();
                if (!curFilter)
					continue;
                    
        		combine[i].mesh = curFilter.sharedMesh;
				// Bakes each object's world transform into its vertices.
				combine[i].transform = curFilter.transform.localToWorldMatrix;
				// Hides each source object once its mesh is queued, so only the combined object
				// renders.
				data.gameObjects[i].SetActive(false);
            }
			
			var go = new GameObject("go", typeof(MeshFilter), typeof(MeshRenderer));
			data.combinedObject = go;
			// SetParent keeps the new object's world pose at the origin, so the world-space
			// vertices land in their original places.
			data.combinedObject.transform.SetParent(transform);

			// A new Mesh uses the 16-bit index format by default, which is why groups are split by
			// vertex count. CombineMeshes with default arguments merges everything into one
			// submesh.
			data.combinedObject.GetComponent<MeshFilter>().mesh = new Mesh();
			data.combinedObject.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
 
			data.combinedObject.GetComponent<MeshFilter>().mesh.RecalculateBounds();
 			data.combinedObject.GetComponent<Renderer>().material = data.objectMaterial;
            
            if (!data.showShadows)
            {
                data.combinedObject.GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.Off;
            }
            else
            {
                data.combinedObject.GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.On;
            }

            // The component-wide shadowsEnabled flag overrides the per-group setting and turns off
            // both casting and receiving.
            if (!shadowsEnabled)
            {
                data.combinedObject.GetComponent<Renderer>().receiveShadows = false;
                data.combinedObject.GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.Off;
            }
     	}
    }
    
    public void CollectChildObjects(Transform in_transform)
    {
        if (in_transform.childCount>0)
        {
        	// Depth-first: each child is added before its own children.
        	foreach(Transform child in in_transform)
        	{
        		AddObjectToList(child);
        		
        		CollectChildObjects(child);
        	}
        }
    }
    
    public void AddObjectToList(Transform in_transform)
    {
    	var r = in_transform.gameObject.GetComponent<Renderer>();
    	if (!r)
    		return;
    	
    	// Only the first material decides the group; the combined object uses that material alone.
    	var material = r.sharedMaterials[0];
    	if (!material)
    		return;
    	
    	bool found = false;
    	foreach(var v in objectsByMaterial)
    	{
    		// Groups by material reference, so two distinct materials that share a name stay
    		// separate.
    		if (material == v.objectMaterial)
    		{
    			v.gameObjects.Add(in_transform.gameObject);
    			found = true;
    			break;
    		}
    	}

        if (!found)
        {
            MeshCombinerItem data = new MeshCombinerItem();
            data.materialName = material.name;
            data.objectMaterial = material;
            data.gameObjects.Add(in_transform.gameObject);

            // A group's shadow setting comes from the object that creates the group; later objects
            // with the same material do not change it.
            if (r.shadowCastingMode == ShadowCastingMode.Off)
            {
                data.showShadows = false;
            }
        
            objectsByMaterial.Add(data);
        }
    }

    private void OnButtonClicked()
    {
    }
}
