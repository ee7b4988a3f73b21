// Stand-in for the asset-store camera shake script: ShakeTransform moves its transform's local
// position by the shake events it is given; ShakeTransformEventData is a shake profile asset.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A shake profile: how far (amplitude, in local units), how fast (frequency, Hz) and how long (duration, s).</summary>
[CreateAssetMenu(fileName = "Shake Transform Event", menuName = "Custom/Shake Transform Event")]
public class ShakeTransformEventData : ScriptableObject
{
    public float amplitude = 0.2f;
    public float frequency = 20f;
    public float duration = 0.3f;
}

/// <summary>
/// Each event shakes the local position on three axes at its frequency (each axis with its own random
/// phase), its amplitude fading linearly to zero over its duration; events add up. The offset is laid
/// over wherever the transform is, so other scripts may move it meanwhile, and is taken away when the
/// last event ends. The source transform of an event is kept but does not change the shake.
/// </summary>
public class ShakeTransform : MonoBehaviour
{
    class ShakeEvent
    {
        public ShakeTransformEventData data;
        public Transform source;
        public float elapsed;
        public Vector3 phase;
    }

    readonly List<ShakeEvent> events = new List<ShakeEvent>();
    Vector3 appliedOffset;
    Vector3 writtenPosition;

    public int activeEvents { get { return events.Count; } }

    public void AddShakeEvent(ShakeTransformEventData data, Transform source)
    {
        if (!data) return;
        const float Turn = 2f * Mathf.PI;
        events.Add(new ShakeEvent
        {
            data = data,
            source = source,
            phase = new Vector3(Random.Range(0f, Turn), Random.Range(0f, Turn), Random.Range(0f, Turn))
        });
    }

    void LateUpdate()
    {
        if (events.Count == 0 && appliedOffset == Vector3.zero) return;
        Vector3 offset = Vector3.zero;
        for (int i = events.Count - 1; i >= 0; i--)
        {
            ShakeEvent e = events[i];
            e.elapsed += Time.deltaTime;
            if (!e.data || e.elapsed >= e.data.duration)
            {
                events.RemoveAt(i);
                continue;
            }
            float strength = e.data.amplitude * (1f - e.elapsed / e.data.duration);
            float angle = 2f * Mathf.PI * e.data.frequency * e.elapsed;
            offset += strength * new Vector3(Mathf.Sin(angle + e.phase.x), Mathf.Sin(angle + e.phase.y), Mathf.Sin(angle + e.phase.z));
        }
        // If another script set the position since our last write, that position is the rest position.
        Vector3 current = transform.localPosition;
        Vector3 rest = current == writtenPosition ? current - appliedOffset : current;
        transform.localPosition = rest + offset;
        writtenPosition = transform.localPosition;
        appliedOffset = offset;
    }
}
