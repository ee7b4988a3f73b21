/*
 * Turns an object with a LivingForm into something that can be wrecked. TakenDamage notices when
 * health has reached zero and calls DestructionTrigger. That method swaps the intact visuals for
 * the wrecked ones, plays effects and, on the server side, briefly enables an explosion damage
 * area. Loot spawning and the destructionDelegate call happen only on the damage path, so copies
 * driven directly through DestructionTrigger do neither. With reinitOnEnable set, re-enabling the
 * object restores health, visuals, collider and tag for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace dalvinia
{
    public class DestructableObject : MonoBehaviour
    {
        public ParticleSystem fxObject;
        public GameObject graphicObject;
        public GameObject collisionObject;
        public GameObject destroyedObject;
        public bool isExplosion = true;
        public LivingForm livingForm;
        public GameObject explosiveDamageAreaObject;
        public SphereCollider explosiveDamageAreaCollider;

        public float maximumRadius = 2f;
        public float growSpeed = 2f;

        /// <summary>
        /// When false, the explosion plays its visuals and sound but never enables the damage area;
        /// the manager sets this from Photon ownership.
        /// </summary>
        public bool isServer = true;

        public int lootQuality = 1;
        public bool disableCollider = true;

        [HideInInspector]
        public bool destroyed = false;

        public delegate void MyDestructionDelegate(DestructableObject in_Destructable);
        /// <summary>
        /// Called once per destruction from TakenDamage; the manager subscribes to it to broadcast
        /// the destruction to other clients.
        /// </summary>
        public MyDestructionDelegate destructionDelegate;

        public Vector3 lootSpawnShift;

        public ShakeTransformEventData cameraShakeProfile;
        public bool needToUpdateNavmesh = false;

        [Space]
        public MeshRenderer[] renderersToChangeShadows;


        public bool reinitOnEnable;

        /// <summary>
        /// Tag saved before an explosion clears it. It is null until the first explosive
        /// destruction, so OnEnable leaves the tag alone before then.
        /// </summary>
        private string originalTag;

        private void OnEnable()
        {
            if (reinitOnEnable)
            {
                explosiveDamageAreaObject.SetActive(false);
                livingForm.health = livingForm.healthMax;
                destroyed = false;
                graphicObject.SetActive(true);
                if (disableCollider)
                {
                    gameObject.GetComponent<Collider>().enabled = true;
                }
                if (collisionObject)
                {
                    collisionObject.SetActive(true);
                }
                if (destroyedObject)
                {
                    destroyedObject.SetActive(false);
                }
                if (originalTag != null)
                {
                    gameObject.tag = originalTag;
                }
            }
        }

        public void TakenDamage(float dmg, LivingForm in_livingForm)
        {
            // Relies on the LivingForm having already lowered its health; neither argument is
            // read.
            if (livingForm.health <= 0 && !destroyed)
            {
                DestructionTrigger();
                if (lootQuality > 0)
                {
                    if (GameRoomManager.instance)
                        GameRoomManager.instance.LootSpawn(transform.position + lootSpawnShift, lootQuality);


                }
                if (destructionDelegate != null)
                {
                    destructionDelegate(this);
                }
            }
        }

        public void DestructionTrigger(bool needEffects = true)
        {
            // Health is zeroed even while the object is inactive. IsDestroyed then reports true
            // although destroyed stays false and no visuals change.
            livingForm.health = 0;
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            if (!destroyed)
            {
                destroyed = true;
                if (disableCollider)
                {
                    gameObject.GetComponent<Collider>().enabled = false;
                }
                fxObject.Play();
                if (graphicObject)
                {
                    graphicObject.SetActive(false);
                }
                if (collisionObject)
                {
                    collisionObject.SetActive(false);
                }
                if (destroyedObject)
                {
                    destroyedObject.SetActive(true);
                }
                DisableCoverPointsIfExist();
                // With needEffects false, used for state sync, the visuals still swap and cover
                // points are still disabled, but the tag change, camera shake, sound and damage
                // area are all skipped.
                if (needEffects && isExplosion)
                {
                    // OnEnable restores this tag when reinitOnEnable is set.
                    originalTag = gameObject.tag;
                    gameObject.tag = "Untagged";
                    if (GameRoomManager.instance)
                    {
                        GameRoomManager.instance.PerformanceSpike();

                        if (cameraShakeProfile && GameRoomManager.instance.cameraShake)
                        {
                            GameRoomManager.instance.cameraShake.AddShakeEvent(cameraShakeProfile, transform);
                        }
                    }
                    factoryAudio.Instance.PlayExplosion(transform.position);

                    if (isServer)
                    {
                        explosiveDamageAreaObject.SetActive(true);
                        // The area stays active for 2 seconds, after which ExplosionCoroutine
                        // hides it again.
                        StartCoroutine(ExplosionCoroutine());
                    }
                }
                // The local navmesh is rebuilt only when the builder is set to manual updates;
                // this runs whether or not effects were requested.
                if (needToUpdateNavmesh && GameRoomManager.instance.localNavMeshBuilder && GameRoomManager.instance.localNavMeshBuilder.manualUpdate)
                {
                    GameRoomManager.instance.localNavMeshBuilder.UpdateNavMesh(true);

                }

            }
        }

        IEnumerator ExplosionCoroutine()
        {
            yield return new WaitForSeconds(2f);
            explosiveDamageAreaObject.SetActive(false);
        }

        public void DisableCoverPointsIfExist()
        {
            // Only direct children are checked, so navigation points deeper in the hierarchy stay
            // active.
            Transform[] transforms = new Transform[transform.childCount];
            for (int i = 0; i < transforms.Length; i++)
            {
                transforms[i] = transform.GetChild(i);
                AI_NavigationPoint point = transforms[i].GetComponent<AI_NavigationPoint>();
                if (point)
                {
                    point.gameObject.SetActive(false);
                }
            }

        }

        public bool IsDestroyed()
        {
            // Based on health rather than the destroyed flag, so an object whose health was zeroed
            // while inactive counts as destroyed.
            if (livingForm.health <= 0)
            {
                return true;
            }
            return false;
        }

        public void EnableShadows(bool isEnabled)
        {
            for (int i = 0; i < renderersToChangeShadows.Length; i++)
            {
                renderersToChangeShadows[i].shadowCastingMode = isEnabled ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
            }
        }

    }


}
