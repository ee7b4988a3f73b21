/*
 * Pre-spawns a fixed set of inactive projectile, blood and blood-splatter objects under one
 * scene-wide instance and hands out unused ones on request. Start builds one pool per prefab, with
 * 30 copies for each projectile and 10 for each blood and splatter effect. The Get methods find a
 * pool by prefab name and return its first inactive copy. A copy counts as free while it is
 * inactive, so callers must activate what they receive. Pools never grow, and null comes back when
 * every copy is active or no pool matches.
 */
using UnityEngine;

namespace dalvinia
{
    public class ProjectilesPoolManager : MonoBehaviour
    {
        #region Variables

        /// <summary>
        /// Set by the first manager to wake; any later one removes only its own component and
        /// leaves its GameObject in place.
        /// </summary>
        public static ProjectilesPoolManager instance;

        public Projectile[] projectilePrefabs;

        public ProjectilePoolItem[] projectilePools;

        public GameObject[] projectileBloodPrefabs;

        public ProjectileBloodPoolItem[] projectileBloodPools;

        public GameObject[] projectileBloodSplatterPrefabs;

        public ProjectileBloodPoolItem[] projectileBloodSplatterPools;

        public BloodDecalSpawner bloodDecalSpawner;

        #endregion


        #region Main

        void Awake()
        {
            if (!instance)
            {
                instance = this;
            }
            else
            {
                Destroy(this);
            }
        }

        void Start ()
        {
            int _poolSize = 30;
            int _poolSizeBlood = 10;
            int _poolSizeSplatter = 10;

            // Each pool's index matches its prefab's index; every copy is a child of this object
            // and starts inactive.
            projectilePools = new ProjectilePoolItem[projectilePrefabs.Length];
            for (int i = 0; i < projectilePrefabs.Length; i++)
            {
                projectilePools[i] = new ProjectilePoolItem();
                projectilePools[i].projectile = projectilePrefabs[i];
                projectilePools[i].instances = new Projectile[_poolSize];
                for (int j = 0; j < projectilePools[i].instances.Length; j++)
                {
                    projectilePools[i].instances[j] = Instantiate(projectilePools[i].projectile, transform).GetComponent<Projectile>();
                    projectilePools[i].instances[j].isInPool = true;
                    projectilePools[i].instances[j].gameObject.SetActive(false);

                }
            }

            projectileBloodPools = new ProjectileBloodPoolItem[projectileBloodPrefabs.Length];
            for (int i = 0; i < projectileBloodPrefabs.Length; i++)
            {
                projectileBloodPools[i] = new ProjectileBloodPoolItem();
                projectileBloodPools[i].projectile = projectileBloodPrefabs[i];
                projectileBloodPools[i].instances = new GameObject[_poolSizeBlood];
                for (int j = 0; j < projectileBloodPools[i].instances.Length; j++)
                {
                    projectileBloodPools[i].instances[j] = Instantiate(projectileBloodPools[i].projectile, transform);
                    projectileBloodPools[i].instances[j].gameObject.SetActive(false);
                }
            }

            projectileBloodSplatterPools = new ProjectileBloodPoolItem[projectileBloodSplatterPrefabs.Length];
            for (int i = 0; i < projectileBloodSplatterPrefabs.Length; i++)
            {
                projectileBloodSplatterPools[i] = new ProjectileBloodPoolItem();
                projectileBloodSplatterPools[i].projectile = projectileBloodSplatterPrefabs[i];
                projectileBloodSplatterPools[i].instances = new GameObject[_poolSizeSplatter];
                for (int j = 0; j < projectileBloodSplatterPools[i].instances.Length; j++)
                {
                    projectileBloodSplatterPools[i].instances[j] = Instantiate(projectileBloodSplatterPools[i].projectile, transform);
                    projectileBloodSplatterPools[i].instances[j].gameObject.SetActive(false);
                }
            }

        }

        public Projectile GetProjectileInstance(Projectile prefab)
        {
            Projectile _projectile = null;
            foreach (ProjectilePoolItem item in projectilePools)
            {
                // Matching is by name, and the first match wins even if it has no free copy;
                // passing a spawned copy, whose name Unity suffixes with (Clone), finds no pool.
                if (item.projectile.name == prefab.name)
                {
                    _projectile = item.GetFreeInstance();
                    break;
                }
            }
            return _projectile;
        }

        public GameObject GetProjectileBloodInstance(GameObject prefab)
        {
            GameObject _projectile = null;
            foreach (ProjectileBloodPoolItem item in projectileBloodPools)
            {
                if (item.projectile.name == prefab.name)
                {
                    _projectile = item.GetFreeInstance();
                    break;
                }
            }
            return _projectile;
        }

        public GameObject GetProjectileBloodSplatterInstance(GameObject prefab)
        {
            GameObject _projectile = null;
            foreach (ProjectileBloodPoolItem item in projectileBloodSplatterPools)
            {
                if (item.projectile.name == prefab.name)
                {
                    _projectile = item.GetFreeInstance();
                    break;
                }
            }
            return _projectile;
        }

        #endregion

        #region Types

        [System.Serializable]
        public class ProjectilePoolItem
        {
            public Projectile projectile;

            public Projectile[] instances;

            public Projectile GetFreeInstance()
            {
                foreach (Projectile item in instances)
                {
                    // activeInHierarchy also reads false for every copy while this manager's
                    // GameObject is inactive.
                    if (!item.gameObject.activeInHierarchy)
                    {
                        return item;
                    }
                }
                // Null means every copy is in use, because the pool does not grow.
                return null;
            }

        }

        [System.Serializable]
        public class ProjectileBloodPoolItem
        {
            public GameObject projectile;

            public GameObject[] instances;

            public GameObject GetFreeInstance()
            {
                foreach (GameObject item in instances)
                {
                    // Unlike the projectile pool, destroyed entries are skipped here instead of
                    // being read.
                    if (item && !item.gameObject.activeInHierarchy)
                    {
                        return item;
                    }
                }
                return null;
            }

        }

        #endregion

    }
}
