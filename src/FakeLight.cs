using UnityEngine;

/// <summary>
/// Values are pushed as shader globals, so whichever FakeLight sends last sets the box for every
/// material.
/// </summary>
[ExecuteInEditMode]
public class FakeLight : MonoBehaviour
{
    public Color color; //light color
    public Vector3 size; //size of the box, light dies out when outside

    private void OnEnable()
    {
        SendDataToShader();
    }

    /// <summary>
    /// Resending while selected lets inspector edits show up live in the editor.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(transform.position, size);
        SendDataToShader();
    }

    /// <summary>
    /// Sends Data to the shader
    /// </summary>
    private void SendDataToShader()
    {
        Shader.SetGlobalVector("_LightBoxCenter", transform.position);
        // The shader gets half-extents. For example, size (4,2,4) becomes (2,1,2).
        Shader.SetGlobalVector("_LightBoxExtends", size * 0.5f);
        Shader.SetGlobalColor("_LightBoxColor", color);
    }
}
