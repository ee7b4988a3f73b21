// Stand-in for Unity's Mesh, MeshFilter and CombineInstance: a mesh keeps its vertex data and
// submeshes in memory and CombineMeshes really merges them; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct BoneWeight
    {
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
        public float weight0, weight1, weight2, weight3;
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    /// <summary>Array properties hand out and take copies, as Unity's do.</summary>
    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector3[] norms = new Vector3[0];
        Vector4[] tans = new Vector4[0];
        Color[] cols = new Color[0];
        BoneWeight[] weights = new BoneWeight[0];
        Matrix4x4[] binds = new Matrix4x4[0];
        Dictionary<int, Vector4[]> uvChannels = new Dictionary<int, Vector4[]>();
        List<int[]> subMeshes = new List<int[]>();

        public Bounds bounds { get; set; }
        public int vertexCount { get { return verts.Length; } }
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = Copy(value); } }
        public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = Copy(value); } }
        public Vector4[] tangents { get { return (Vector4[])tans.Clone(); } set { tans = Copy(value); } }
        public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = Copy(value); } }
        public Color32[] colors32 { get { return cols.Select(c => (Color32)c).ToArray(); } set { cols = value == null ? new Color[0] : value.Select(c => (Color)c).ToArray(); } }
        public BoneWeight[] boneWeights { get { return (BoneWeight[])weights.Clone(); } set { weights = Copy(value); } }
        public Matrix4x4[] bindposes { get { return (Matrix4x4[])binds.Clone(); } set { binds = Copy(value); } }
        public Vector2[] uv { get { return GetUV(0); } set { SetUV(0, value); } }
        public Vector2[] uv2 { get { return GetUV(1); } set { SetUV(1, value); } }
        public Vector2[] uv3 { get { return GetUV(2); } set { SetUV(2, value); } }
        public Vector2[] uv4 { get { return GetUV(3); } set { SetUV(3, value); } }

        /// <summary>Every submesh's triangles in a row; setting them makes one submesh.</summary>
        public int[] triangles
        {
            get { return subMeshes.SelectMany(s => s).ToArray(); }
            set
            {
                // The indices are stored without any check here, unlike Unity, which refuses a
                // triangle array whose length is not a multiple of three or whose indices refer to
                // vertices past vertexCount, and logs an error.
                subMeshes = new List<int[]> { Copy(value) };
                RecalculateBounds();
            }
        }

        /// <summary>Growing adds empty submeshes; shrinking drops the last ones.</summary>
        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set
            {
                while (subMeshes.Count > Mathf.Max(0, value)) subMeshes.RemoveAt(subMeshes.Count - 1);
                while (subMeshes.Count < value) subMeshes.Add(new int[0]);
            }
        }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        Vector2[] GetUV(int channel)
        {
            Vector4[] c;
            return uvChannels.TryGetValue(channel, out c) ? c.Select(v => (Vector2)v).ToArray() : new Vector2[0];
        }

        void SetUV(int channel, Vector2[] value)
        {
            if (value == null || value.Length == 0) uvChannels.Remove(channel);
            else uvChannels[channel] = value.Select(v => (Vector4)v).ToArray();
        }

        public void SetUVs(int channel, List<Vector4> uvs)
        {
            if (uvs == null || uvs.Count == 0) uvChannels.Remove(channel);
            else uvChannels[channel] = uvs.ToArray();
        }

        /// <summary>
        /// A submesh index out of range makes the list indexer throw ArgumentOutOfRangeException
        /// here, unlike Unity, which logs an error and returns an empty array.
        /// </summary>
        public int[] GetTriangles(int submesh) { return (int[])subMeshes[submesh].Clone(); }

        public void SetTriangles(int[] triangles, int submesh)
        {
            // A submesh index past the end grows subMeshCount here, unlike Unity, which logs an
            // error that the submesh index is out of bounds and leaves the mesh unchanged.
            if (submesh >= subMeshes.Count) subMeshCount = submesh + 1;
            subMeshes[submesh] = Copy(triangles);
            RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (Vector3 v in verts) b.Encapsulate(v);
            bounds = b;
        }

        internal Mesh Copy()
        {
            var m = new Mesh { name = name + " Instance" };
            m.verts = Copy(verts); m.norms = Copy(norms); m.tans = Copy(tans); m.cols = Copy(cols);
            m.weights = Copy(weights); m.binds = Copy(binds);
            m.uvChannels = uvChannels.ToDictionary(p => p.Key, p => Copy(p.Value));
            m.subMeshes = subMeshes.Select(Copy).ToList();
            m.bounds = bounds;
            return m;
        }

        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }

        /// <summary>
        /// Replaces this mesh with the parts: each part adds its mesh's whole vertex data (moved by
        /// its transform when useMatrices) and the triangles of its subMeshIndex, as one submesh in
        /// all when mergeSubMeshes, else one submesh per part. Bind poses are added once per
        /// distinct mesh and bone indices shifted to match. Parts without a mesh are skipped.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            CombineInstance[] parts = combine.Where(p => p.mesh != null).ToArray();
            var v = new List<Vector3>(); var n = new List<Vector3>(); var t = new List<Vector4>(); var c = new List<Color>();
            var bw = new List<BoneWeight>(); var bp = new List<Matrix4x4>();
            var uvs = new Dictionary<int, List<Vector4>>();
            var subs = new List<int[]>();
            var bindStart = new Dictionary<Mesh, int>();
            bool hasN = parts.Any(p => p.mesh.norms.Length > 0), hasT = parts.Any(p => p.mesh.tans.Length > 0);
            bool hasC = parts.Any(p => p.mesh.cols.Length > 0), hasW = parts.Any(p => p.mesh.weights.Length > 0);
            foreach (int ch in parts.SelectMany(p => p.mesh.uvChannels.Keys).Distinct()) uvs[ch] = new List<Vector4>();
            foreach (CombineInstance p in parts)
            {
                Mesh m = p.mesh;
                Matrix4x4 mx = useMatrices ? p.transform : Matrix4x4.identity;
                int start = v.Count, count = m.verts.Length;
                int boneStart;
                if (!bindStart.TryGetValue(m, out boneStart))
                {
                    bindStart[m] = boneStart = bp.Count;
                    bp.AddRange(m.binds);
                }
                for (int i = 0; i < count; i++)
                {
                    v.Add(mx.MultiplyPoint3x4(m.verts[i]));
                    if (hasN) n.Add(i < m.norms.Length ? mx.MultiplyVector(m.norms[i]).normalized : Vector3.zero);
                    if (hasT)
                    {
                        Vector4 tan = i < m.tans.Length ? m.tans[i] : Vector4.zero;
                        Vector3 dir = mx.MultiplyVector(tan).normalized;
                        t.Add(new Vector4(dir.x, dir.y, dir.z, tan.w));
                    }
                    if (hasC) c.Add(i < m.cols.Length ? m.cols[i] : Color.white);
                    if (hasW)
                    {
                        BoneWeight w = i < m.weights.Length ? m.weights[i] : new BoneWeight();
                        w.boneIndex0 += boneStart; w.boneIndex1 += boneStart; w.boneIndex2 += boneStart; w.boneIndex3 += boneStart;
                        bw.Add(w);
                    }
                    foreach (var ch in uvs)
                    {
                        Vector4[] src;
                        ch.Value.Add(m.uvChannels.TryGetValue(ch.Key, out src) && i < src.Length ? src[i] : Vector4.zero);
                    }
                }
                int[] tris = p.subMeshIndex >= 0 && p.subMeshIndex < m.subMeshes.Count ? m.subMeshes[p.subMeshIndex].Select(x => x + start).ToArray() : new int[0];
                if (mergeSubMeshes && subs.Count > 0) subs[0] = subs[0].Concat(tris).ToArray();
                else subs.Add(tris);
            }
            verts = v.ToArray(); norms = n.ToArray(); tans = t.ToArray(); cols = c.ToArray();
            weights = bw.ToArray(); binds = bp.ToArray();
            uvChannels = uvs.ToDictionary(p => p.Key, p => p.Value.ToArray());
            subMeshes = subs;
            RecalculateBounds();
        }
    }

    /// <summary>
    /// mesh hands out this filter's own copy of the shared mesh on first use (a new empty mesh when
    /// there is none) and keeps a mesh assigned to it as its own; sharedMesh is the asset itself.
    /// </summary>
    public class MeshFilter : Component
    {
        Mesh shared;
        [NonSerialized] bool owned;

        public Mesh sharedMesh { get { return shared; } set { shared = value; owned = false; } }

        public Mesh mesh
        {
            get
            {
                if (!owned || shared == null)
                {
                    shared = shared == null ? new Mesh() : shared.Copy();
                    owned = true;
                }
                return shared;
            }
            set { shared = value; owned = true; }
        }
    }
}
