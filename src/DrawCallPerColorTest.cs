/*
 * On Awake, writes the single color field into the vertex color of every vertex in this object's
 * mesh instance.
 */
using UnityEngine;

public class DrawCallPerColorTest : MonoBehaviour
{
    public Color color;
    void Awake()
    {
        Test();
    }

    public void Test()
    {
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        Vector3[] vertices= mesh.vertices;
         
        Color32[] colors = new Color32[vertices.Length] ;
        for (int i = 0; i < vertices.Length; i++)
        { 
            colors[i] = color;
        }
        mesh.colors32 = colors;
    }
}
