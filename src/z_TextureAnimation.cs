/*
 * Every delay seconds, shifts the main texture offset of the renderer's shared material. It either
 * steps by matOffset along one axis with wrap-around, or jumps to a random multiple of matOffset
 * that differs from the last one. The offset returns to zero on disable. Because the material is
 * shared, every renderer using it changes too.
 */
using UnityEngine;

public class z_TextureAnimation : MonoBehaviour
{

    /// <summary>
	/// Axis that you want to shift the texture on.
	/// </summary>
	public TextureAxis axis;
    /// <summary>
    /// Step size of the offset. In random mode, 1/matOffset rounded gives the number of cells; for
    /// example, 0.25 gives indices 0 to 3.
    /// </summary>
    public float matOffset;
    public bool randomOffset;
    public float delay = 0.25f;
    private Material mat;
    float t;
    Vector2 zero = Vector2.zero;
    private int offsetId;
    void OnDisable()
    {
        mat.mainTextureOffset = zero;
    }
    void Awake()
    {
        if (mat == null)
        {
            mat = this.GetComponent<Renderer>().sharedMaterial;
        }
    }
    void Start()
    {
        t = 0f;
    }
    void Update()
    {
        t += Time.deltaTime;
        if (t > delay)
        {
            // The timer resets to zero, so any time beyond delay is dropped and not carried over.
            t = 0f;
            if (!randomOffset)
            {
                if (axis == TextureAxis.X)
                {
                    // Taking % 1 keeps the offset below 1; for example, 0.75 + 0.25 wraps to 0.
                    mat.mainTextureOffset = new Vector2((mat.mainTextureOffset.x + matOffset) % 1, mat.mainTextureOffset.y);
                }
                else
                {
                    mat.mainTextureOffset = new Vector2(mat.mainTextureOffset.x, (mat.mainTextureOffset.y + matOffset) % 1);
                }
            }
            else
            {
                var oldRand = offsetId;
                offsetId = Random.Range(0, Mathf.RoundToInt(1 / matOffset));
                // Draws again until the index differs from the previous one, so each change is
                // visible.
                while (oldRand == offsetId)
                {
                    offsetId = Random.Range(0, Mathf.RoundToInt(1 / matOffset));
                }
                if (axis == TextureAxis.X)
                {
                    mat.mainTextureOffset = new Vector2(matOffset * offsetId, mat.mainTextureOffset.y);
                }
                else
                {
                    mat.mainTextureOffset = new Vector2(mat.mainTextureOffset.x, matOffset * offsetId);
                }
            }

        }
    }
    public enum TextureAxis
    {
        X, Y
    }
}
