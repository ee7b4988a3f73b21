using System.Reflection;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>The small pieces of a level that the scripts under test look for, made as a scene would hold them.</summary>
    static class Scenery
    {
        /// <summary>The room's GameRoomManager as the scripts reach it (its instance), its own start left out.</summary>
        public static GameRoomManager Room(Transform localPlayer = null)
        {
            var go = new GameObject("GameRoomManager");
            go.SetActive(false);
            var room = go.AddComponent<GameRoomManager>();
            room.localPlayerTransform = localPlayer;
            GameRoomManager.instance = room;
            return room;
        }

        /// <summary>A triangle with UVs and the given number of vertices (the extra ones unused).</summary>
        public static Mesh Triangle(int vertexCount = 3)
        {
            var vertices = new Vector3[vertexCount];
            var uv = new Vector2[vertexCount];
            vertices[1] = Vector3.right; vertices[2] = Vector3.up;
            uv[1] = Vector2.right; uv[2] = Vector2.up;
            return new Mesh { vertices = vertices, uv = uv, triangles = new[] { 0, 1, 2 } };
        }

        /// <summary>A child object drawing mesh with material at localPosition under parent.</summary>
        public static GameObject MeshObject(Transform parent, Vector3 localPosition, Mesh mesh, Material material)
        {
            var go = new GameObject("mesh");
            go.transform.SetParent(parent);
            go.transform.localPosition = localPosition;
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>().sharedMaterial = material;
            return go;
        }

        /// <summary>Sets a private serialized field, as the inspector would.</summary>
        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
