using UnityEngine;

namespace dalvinia
{
    /// <summary>
    /// The effect a spawn point plays when a creature appears. length is how long it plays (the
    /// spawner waits that long before the creature comes out); bounds and boundsShift are the box
    /// it fills, which the spawn point draws as its gizmo. Each time the object is enabled the
    /// effect grows from nothing to its full scale over length seconds.
    /// </summary>
    public class SpawnAnimation : MonoBehaviour
    {
        public Vector3 boundsShift;
        public Vector3 bounds = Vector3.one;
        public float length = 1f;

        private Vector3 fullScale;
        private float startedAt;

        void Awake()
        {
            fullScale = transform.localScale;
        }

        void OnEnable()
        {
            startedAt = Time.time;
            transform.localScale = length > 0f ? Vector3.zero : fullScale;
        }

        void Update()
        {
            float progress = length > 0f ? Mathf.Clamp01((Time.time - startedAt) / length) : 1f;
            transform.localScale = fullScale * progress;
        }
    }
}
