/*
 * On Start, creates a copy of the assigned prefab under this object's parent, at this object's
 * position plus prefabShift and with its rotation. It then optionally copies this object's local
 * scale to the copy and sets the copy's shadows when it has a DestructableObject. Listed objects
 * are moved under the copy, and the copy is switched off if the deactivated flag was set by then.
 * In the editor it draws a coloured box to preview the prefab's size.
 */
using UnityEngine;

/// <summary>
/// Spawns a prefab in place of this object
/// </summary>
public class PrefabSpawner : MonoBehaviour
{
    public GameObject prefab;
    public Vector3 prefabShift;
    [Space]
    public bool applyScale;
    [Header("Debug draw")]
    public Vector3 prefabBounds;
    public Vector3 prefabCenter;
    public Color boundsColor;
    /// <summary>
    /// Each non-null entry is reparented under the spawned copy in Start. Null entries are skipped.
    /// </summary>
    public GameObject[] objectsToReparent;
    public bool deactivated;
    private GameObject obj;
    public bool spawnOutside = true;
    public bool shadowsEnabled = true;

    private void Start()
    {
        if (!prefab)
        {
            return;
        }
        obj = null;
        if (spawnOutside)
        {
            obj = Instantiate<GameObject>(prefab, transform.parent);
            // The shift is added in world axes and is not rotated by this transform. A shift of
            // (0,1,0) always lands the copy one unit higher, whatever this object's rotation.
            obj.transform.position = transform.position + prefabShift;
            obj.transform.rotation = transform.rotation;
        }
        else
        {
            obj = Instantiate<GameObject>(prefab, transform.parent);
            obj.transform.position = transform.position + prefabShift;
            obj.transform.rotation = transform.rotation;
        }
        if (obj && applyScale)
        {
            obj.transform.localScale = transform.localScale;
        }
        dalvinia.DestructableObject destructable = obj.GetComponent<dalvinia.DestructableObject>();
        if (destructable)
        {
            destructable.EnableShadows(shadowsEnabled);
        }
        if (obj && objectsToReparent.Length > 0)
        {
            foreach (var child in objectsToReparent)
            {
                if (child)
                {
                    child.transform.SetParent(obj.transform);
                }
            }
        }
        if (deactivated && obj)
        {
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// Start reads the flag only once. Calling this before Start makes the copy start inactive, but
    /// calling it afterwards does not switch off a copy that already exists.
    /// </summary>
    public void Deactivate()
    {
        deactivated = true;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = boundsColor;
        // With this matrix, prefabCenter and prefabBounds are read in this object's local space,
        // so the box follows its position, rotation and scale.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawCube(prefabCenter, prefabBounds);
        Gizmos.DrawWireCube(prefabCenter, prefabBounds);
    }
}
