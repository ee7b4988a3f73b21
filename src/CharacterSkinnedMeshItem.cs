/*
 * Builds one skinned mesh from several source parts. SkinSpawnAndCombine destroys earlier clones
 * and clones each source under this object. It rebinds their bones, paints each submesh's vertices
 * with a color from colors, and collapses each clone to one submesh. It then merges them into the
 * SkinnedMeshRenderer on this object. colors must be filled first with NewColors or SetColorsFrom;
 * with workOnEnable set, the build runs on every OnEnable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterSkinnedMeshItem : MonoBehaviour
{
    [SerializeField]
    public SkinnedMeshRenderer[] meshSources;

    /// <summary>
    /// Clones of meshSources; the next build destroys their objects.
    /// </summary>
    SkinnedMeshRenderer[] meshInstances;
    SkinnedMeshRenderer finalMeshInstance;
    public Material useMaterial;

    public Transform rootBone;
    public Color[] colors;
    public bool disableShadows;
    public bool workOnEnable = true;
    void OnEnable()
    {
        if (workOnEnable)
            SkinSpawnAndCombine();
    }

    /// <summary>
    /// For three sources this needs cnt 9, to pass the check in SkinSpawnAndCombine.
    /// </summary>
    public void NewColors(int cnt)
    {
        colors = new Color[cnt];
        for (int i = 0; i < cnt; i++)
        {
            colors[i] = Color.white;
        }
    }

    /// <summary>
    /// Writes count entries starting at index from; an empty string makes them white. The string is
    /// comma-separated, and an entry of the form a:b is looked up in the palette database while any
    /// other form becomes white. Example: from 3, count 3, "x:y,,p:q" writes a lookup at 3, white
    /// at 4 and a lookup at 5. The string must hold at least count entries.
    /// </summary>
    public void SetColorsFrom(string colorsString, int from, int count)
    {
        if (string.IsNullOrEmpty(colorsString))
        {
            int c = from;
            for (int i = 0; i < count; i++)
            {
                colors[c] = Color.white;
                c++;
                if (c >= count + from)
                    return;
            }

            return;
        }

        string[] colorsTab = colorsString.Split(',');

        int cstart = from;

        for (int i = 0; i < count; i++)
        {
            string[] parsedColor = colorsTab[i].Split(':');
            if (parsedColor.Length == 2)
            {
                colors[cstart] = dalvinia.PhotonChatClient.instance.colorPalletesDatabase.GetColorFor(parsedColor[0], parsedColor[1]);
            }
            else
            {
                colors[cstart] = Color.white;
            }

            cstart++;
            if (cstart >= count + from)
                return;
        }
    }

    public void SkinSpawnAndCombine()
    {
        // Only drops the reference; CombineObject reuses the renderer already on this object.
        if (finalMeshInstance)
        {
            finalMeshInstance = null;
        }

        if (meshInstances != null && meshInstances.Length > 0)
        {
            foreach (var mi in meshInstances)
            {
                if (mi)
                    Destroy(mi.gameObject);
            }
        }

        // Requires three colors per source, while Colorize actually uses one color per submesh.
        if (colors.Length < meshSources.Length * 3)
        {
            Debug.LogError("CharacterSkinnedMeshItem has not enough colors compare to mesh instances");
            return;
        }

        meshInstances = new SkinnedMeshRenderer[meshSources.Length];
        for (var i = 0; i < meshSources.Length; i++)
        {
            meshInstances[i] = Instantiate(meshSources[i], transform);
            meshInstances[i].rootBone = rootBone;
            // Bones are searched under the clone's rootBone, which was just set to the shared
            // rootBone field.
            FixBones(meshInstances[i], meshSources[i]);
        }

        Colorize();

        // Indexes three instances, so at least three sources are needed.
        CombineSubmeshes(meshInstances[0]);
        CombineSubmeshes(meshInstances[1]);
        CombineSubmeshes(meshInstances[2]);
        finalMeshInstance = CombineObject(gameObject, meshInstances);

        CombineSubmeshes(finalMeshInstance);

        if (disableShadows)
        {
            finalMeshInstance.receiveShadows = false;
            finalMeshInstance.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }
    }

    public void FixBones(SkinnedMeshRenderer newMeshRenderer, SkinnedMeshRenderer _meshrenderer)
    {
        Transform[] bonesTransform = newMeshRenderer.rootBone.transform.GetComponentsInChildren<Transform>(true);
        Transform[] bones = new Transform[_meshrenderer.bones.Length];

        for (var boneOrder = 0; boneOrder < _meshrenderer.bones.Length; boneOrder++)
        {
            bones[boneOrder] = System.Array.Find(bonesTransform, c => c.name == _meshrenderer.bones[boneOrder].name);
        }

        newMeshRenderer.bones = bones;
    }

    public void Colorize()
    {
        int offset = 0;
        for (var i = 0; i < meshSources.Length; i++)
        {
            // One color per vertex. Each submesh's triangle vertices get colors[offset], and
            // offset keeps counting across all sources. With three submeshes each, source 0 uses
            // colors 0 to 2 and source 1 uses 3 to 5. A vertex shared by two submeshes keeps the
            // later color, and unused vertices stay at the default clear color.
            Color[] colorArray = new Color[meshInstances[i].sharedMesh.vertices.Length];
            // Fill array with colors
            for (int submeshIndex = 0; submeshIndex < meshInstances[i].sharedMesh.subMeshCount; submeshIndex++)
            {
                var tri = meshInstances[i].sharedMesh.GetTriangles(submeshIndex);

                for (var k = 0; k < tri.Length; k++)
                {
                    colorArray[tri[k]] = colors[offset];
                }

                offset++;
            }
            // Assign colors
            meshInstances[i].sharedMesh.colors = colorArray;

            if (useMaterial)
            {
                var sk = meshInstances[i].GetComponent<SkinnedMeshRenderer>();
                // Three slots, matching the three-submesh layout.
                sk.materials = new Material[3] { useMaterial, useMaterial, useMaterial };
            }
        }

    }

    /// <summary>
    /// Copies the mesh data into a new mesh, then puts every triangle into submesh 0 and sets the
    /// count to 1, so the whole part draws with a single material.
    /// </summary>
    public void CombineSubmeshes(SkinnedMeshRenderer gObj)
    {
        // make a new mesh which we will use to fill in the gaps
        Mesh m = gObj.sharedMesh;
        Mesh nM = new Mesh();
        nM.vertices = m.vertices;
        nM.uv = m.uv;

        nM.triangles = m.triangles;
        nM.boneWeights = m.boneWeights;
        nM.normals = m.normals;
        nM.bindposes = m.bindposes;
        nM.subMeshCount = m.subMeshCount;

        nM.tangents = m.tangents;
        nM.uv2 = m.uv2;
        nM.uv3 = m.uv3;
        nM.uv4 = m.uv4;
        nM.name = "no_submesh_combo";
        var vertices = m.vertices;
        nM.colors = m.colors;

        // update the gameobject's mesh
        gObj.sharedMesh = nM;
        // set the submesh trianges
        gObj.sharedMesh.SetTriangles(gObj.sharedMesh.triangles, 0);
        // it's now an array of 1 since we have combined the submeshes
        gObj.sharedMesh.subMeshCount = 1;


        if (useMaterial)
        {
            var sk = gObj.GetComponent<SkinnedMeshRenderer>();
            sk.material = useMaterial;
        }
    }

    /// <summary>
    /// Collects every transform under rootBone and adds one CombineInstance per submesh of each
    /// part. Each part bone is mapped by name to the first matching transform; a bone with no match
    /// adds nothing. The merged mesh goes on skeleton's SkinnedMeshRenderer, which is added if
    /// absent.
    /// </summary>
    public SkinnedMeshRenderer CombineObject(GameObject skeleton, SkinnedMeshRenderer[] meshes)
    {
        List<Transform> bones = new List<Transform>();
        bones.AddRange(rootBone.GetComponentsInChildren<Transform>(true));

        List<Material> materials = new List<Material>();
        List<CombineInstance> combineInstances = new List<CombineInstance>();
        List<Transform> unionBones = new List<Transform>();


        for (int i = 0; i < meshes.Length; i++)
        {
            SkinnedMeshRenderer smr = meshes[i];
            materials.AddRange(smr.materials);

            for (int sub = 0; sub < smr.sharedMesh.subMeshCount; sub++)
            {
                CombineInstance ci = new CombineInstance();
                ci.mesh = smr.sharedMesh;
                ci.subMeshIndex = sub;
                combineInstances.Add(ci);
            }
            for (int i2 = 0; i2 < smr.bones.Length; i2++)
            {
                int u = 0;
                for (u = 0; u < bones.Count; u++)
                {
                    if (smr.bones[i2].name.Equals(bones[u].name))
                    {
                        unionBones.Add(bones[u]);
                        break;
                    }
                }
            }
            // Hides the part so only the combined renderer draws it.
            meshes[i].gameObject.SetActive(false);
        }

        SkinnedMeshRenderer r = skeleton.GetComponent<SkinnedMeshRenderer>();
        if (r == null)
            r = skeleton.AddComponent<SkinnedMeshRenderer>();

        r.sharedMesh = new Mesh();
        // true merges everything into one submesh; false ignores the transform matrices.
        r.sharedMesh.CombineMeshes(combineInstances.ToArray(), true, false);
        r.rootBone = rootBone;
        r.bones = unionBones.ToArray();
        r.material = useMaterial;
        return r;
    }
}
