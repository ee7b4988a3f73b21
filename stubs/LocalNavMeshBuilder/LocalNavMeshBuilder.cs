// Stand-in for the NavMesh sample script LocalNavMeshBuilder: the NavMesh stand-in needs no baking,
// so a rebuild request is only recorded.
using UnityEngine;

/// <summary>
/// Records each UpdateNavMesh request: how many there were, whether the last was asynchronous and
/// the centre it was made around (the tracked transform, else this object). Without manualUpdate the
/// volume follows m_Tracked and is rebuilt every frame, as a request recorded each Update.
/// </summary>
public class LocalNavMeshBuilder : MonoBehaviour
{
    public Transform m_Tracked;
    public bool manualUpdate;

    public int updateCount { get; private set; }
    public bool lastUpdateAsync { get; private set; }
    public Vector3 lastUpdateCenter { get; private set; }

    void Update()
    {
        if (!manualUpdate) UpdateNavMesh(true);
    }

    public void UpdateNavMesh(bool asyncUpdate)
    {
        updateCount++;
        lastUpdateAsync = asyncUpdate;
        lastUpdateCenter = m_Tracked ? m_Tracked.position : transform.position;
    }
}
