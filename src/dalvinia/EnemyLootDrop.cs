/*
 * Spawns loot where an enemy dies, in three independent passes followed by a virtual hook for
 * subclasses. Each table entry rolls its own percent chance. The health and ammo drops instead
 * check the local player through GameRoomManager: a drop is certain when a value is below its
 * minimum percent, and left to chance when the value is only below full. Spawned items land at
 * dropPoint when one is set, otherwise at a random horizontal offset from this object.
 */
using System;
using UnityEngine;

namespace dalvinia
{
    public class EnemyLootDrop : MonoBehaviour
    {
        /// <summary>
        /// Percent thresholds of the player's maximum health and weapon ammo; below them the
        /// matching drop is guaranteed.
        /// </summary>
        public float minHealth = 10, minAmmo = 10;
        public EnemyLootDropItem[] dropTable;
        public EnemyLootDropItem healthDrop;
        public EnemyLootDropItem ammoMainHandDrop;
        public EnemyLootDropItem ammoOffHandDrop;
        public Transform dropPoint;
        /// <summary>
        /// Only x and z are used, as half-widths of the random scatter box; y is ignored.
        /// </summary>
        public Vector3 dropDistance = new Vector3(2, 0, 2);

        public void DropLoot()
        {
            foreach (var lootItem in dropTable)
            {
                // The chance is a percent, so 25 drops about one time in four, and entries roll
                // independently so several can drop together.
                if (UnityEngine.Random.Range(0f, 100f) < lootItem.chance)
                {
                    var spawned = Instantiate(lootItem.prefab);
					LootDropItem script = spawned.GetComponent<LootDropItem>();
					if(script){
						// Only table drops get the entry's count; health and ammo drops keep the
						// count set on their prefab.
						script.count = lootItem.count;
					}

                    if (!dropPoint)
                    {
                        // The random range is symmetric, so the sign of Vector3.left does not
                        // matter, and the height stays at this object's y.
                        spawned.transform.position = transform.position + Vector3.left * UnityEngine.Random.Range(-dropDistance.x, dropDistance.x) +
                                                     Vector3.forward * UnityEngine.Random.Range(-dropDistance.z, dropDistance.z);
                    }
                    else
                    {
                        spawned.transform.position = dropPoint.position;
                    }
                }

            }

            if (healthDrop.prefab != null && GameRoomManager.instance.localPlayerLivingForm != null)
            {
                // For example, minHealth 10 with healthMax 200 guarantees a drop below 20 health,
                // and at full health nothing drops.
                if (GameRoomManager.instance.localPlayerLivingForm.health < minHealth * GameRoomManager.instance.localPlayerLivingForm.healthMax / 100 ||
                    (GameRoomManager.instance.localPlayerLivingForm.health < GameRoomManager.instance.localPlayerLivingForm.healthMax && UnityEngine.Random.Range(0f, 100f) < healthDrop.chance))
                {
                    var spawned = Instantiate(healthDrop.prefab);

                    if (!dropPoint)
                    {
                        spawned.transform.position = transform.position + Vector3.left * UnityEngine.Random.Range(-dropDistance.x, dropDistance.x) +
                                                     Vector3.forward * UnityEngine.Random.Range(-dropDistance.z, dropDistance.z);
                    }
                    else
                    {
                        spawned.transform.position = dropPoint.position;
                    }
                }
            }


            // Both ammo prefabs must be set for either hand's ammo to drop.
            if (ammoMainHandDrop.prefab != null && ammoOffHandDrop.prefab != null && GameRoomManager.instance.localPlayerCharacterWeapons != null)
            {
                var w1 = GameRoomManager.instance.localPlayerCharacterWeapons.GetMainHandWeapon();
                var w2 = GameRoomManager.instance.localPlayerCharacterWeapons.GetOffHandWeapon();
                if (w1 != null)
                {
                    // Unlike the health check this uses <=, so minAmmo 10 with currentAmmoMax 30
                    // guarantees a drop at 3 ammo or fewer.
                    if (w1.currentAmmo <= minAmmo * w1.currentAmmoMax / 100 ||
                    (w1.currentAmmo < w1.currentAmmoMax && UnityEngine.Random.Range(0f, 100f) < ammoMainHandDrop.chance))
                    {
                        var spawned = Instantiate(ammoMainHandDrop.prefab);

                        if (!dropPoint)
                        {
                            spawned.transform.position = transform.position + Vector3.left * UnityEngine.Random.Range(-dropDistance.x, dropDistance.x) +
                                                         Vector3.forward * UnityEngine.Random.Range(-dropDistance.z, dropDistance.z);
                        }
                        else
                        {
                            spawned.transform.position = dropPoint.position;
                        }
                    }
                }

                if (w2 != null)
                {
                    if (w2.currentAmmo <= minAmmo * w2.currentAmmoMax / 100 ||
                        (w2.currentAmmo < w2.currentAmmoMax && UnityEngine.Random.Range(0f, 100f) < ammoOffHandDrop.chance))
                    {
                        var spawned = Instantiate(ammoOffHandDrop.prefab);

                        if (!dropPoint)
                        {
                            spawned.transform.position = transform.position + Vector3.left * UnityEngine.Random.Range(-dropDistance.x, dropDistance.x) +
                                                         Vector3.forward * UnityEngine.Random.Range(-dropDistance.z, dropDistance.z);
                        }
                        else
                        {
                            spawned.transform.position = dropPoint.position;
                        }
                    }
                }

            }

            // Runs after the built-in drops, so a subclass override adds to them and does not
            // replace them.
            DropAdditional();
        }

        public virtual void DropAdditional() {}
    }

    [Serializable]
    public class EnemyLootDropItem
    {
        public GameObject prefab;
        public float chance;
        public int count = 1;
    }
}
