/// <summary>
/// Chooses the decal prefab BloodDecalSpawner uses: random picks from its array, drop uses its drop
/// prefab, and wave uses its wave prefab.
/// </summary>
public enum BloodDecalSpawnerDropType
{
    random,
    wave,
    drop
}

namespace dalvinia
{
    using UnityEngine;

    /// <summary>
    /// On Start, asks the spawner held by ProjectilesPoolManager to spawn blood at
    /// spawnPointTransform with this object's type and rate. It does nothing when the manager or
    /// its spawner is missing.
    /// </summary>
    public class BloodSpawnerOnDeathBody : MonoBehaviour
    {
        public BloodDecalSpawnerDropType spawnBloodDropsType;
        [Range(0, 100)]
        public int spawnBloodDropsChance = 50;
        /// <summary>
        /// The minimum of 5 gives at least one round, since the spawner runs one round per five
        /// drops.
        /// </summary>
        [Range(5, 100)]
        public int spawnBloodDropsRate = 15;
        public Transform spawnPointTransform;

        public void Start()
        {
            if (ProjectilesPoolManager.instance)
                if (ProjectilesPoolManager.instance.bloodDecalSpawner)
                {
                    ProjectilesPoolManager.instance.bloodDecalSpawner.SpawnBloodAt(spawnPointTransform, spawnPointTransform.rotation, spawnBloodDropsType, spawnBloodDropsRate);
                }
        }
    }
}
