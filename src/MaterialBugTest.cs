/*
 * Swaps a renderer's material between two assigned materials through Set1 and Set2.
 */
using UnityEngine;

public class MaterialBugTest : MonoBehaviour {
    public Material mat1;
    public Material mat2;

    public Renderer rend;
    
    public void Set1()
    {
        rend.material = mat1;
    }
    
    public void Set2()
    {
        rend.material = mat2;
    }
}
