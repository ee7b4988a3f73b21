/*
 * At Start, builds a square grid of bandFieldSize by bandFieldSize band prefabs, parented to this
 * object and spaced cellSize apart on X and Z. For example, a size of 3 with a cell size of 2.2
 * gives 9 objects, the last at (4.4, 0, 4.4).
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioBandsSpawner : MonoBehaviour
{
    public int bandFieldSize;
    public float cellSize = 2.2f;
    public GameObject prefabBand;
    public List<GameObject> objs;
    public Color[] colors;
    void Start()
    {
        for (int k = 0; k < bandFieldSize; k++)
        {
            for(int j = 0; j < bandFieldSize; j++)
            {
                GameObject p = Instantiate(prefabBand,transform);
                // Sets the world position, so the parent's own position does not shift the grid.
                p.transform.position = new Vector3(k * cellSize, 0, j * cellSize);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
