/*
 * Switches a UI map between three preset sizes by setting the RectTransform's sizeDelta and, when
 * a camera is assigned, a matching field of view. Awake applies the serialized currentSize, and
 * the parameterless ResizeMap steps it forward, so repeated calls cycle through the presets.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapClickResize : MonoBehaviour 
{
    public RectTransform    mapRect;
    public Vector2          sizeSmall;
    public Vector2          sizeNormal;
    public Vector2          sizeBig;

    public Camera           mapCamera;
    public float            fovSmall;
    public float            fovNormal;
    public float            fovBig;


    public int              currentSize;

    void Awake()
    {
        ResizeMap(currentSize);
    }
    
    /// <summary>
    /// Advances currentSize with wrap-around: 0 becomes 1, 1 becomes 2, and 2 becomes 0. A starting
    /// value above 2 also resets to 0.
    /// </summary>
    public void ResizeMap()
    {
        currentSize++;
        if (currentSize>2)
        {
            currentSize = 0;
        }
        ResizeMap(currentSize);
    }

    /// <summary>
    /// Any value outside 0..2 leaves the map unchanged.
    /// </summary>
    public void ResizeMap(int size)
    {
        if (size==0)
        {
            mapRect.sizeDelta = sizeSmall;

            // The camera is optional; without it, only the rectangle is resized.
            if (mapCamera)
            {
                mapCamera.fieldOfView = fovSmall;
            }
        }
        else if (size==1)
        {
            mapRect.sizeDelta = sizeNormal;

            if (mapCamera)
            {
                mapCamera.fieldOfView = fovNormal;
            }
        }
        else if (size==2)
        {
            mapRect.sizeDelta = sizeBig;

            if (mapCamera)
            {
                mapCamera.fieldOfView = fovBig;
            }
        }
    }
}
