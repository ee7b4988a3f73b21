/*
 * Moves a bullet-like object forward each physics step, detects what it hits through trigger
 * contacts and, for fast shots, an extra forward raycast, and routes every contact through
 * CollisionWith. CollisionWith sorts the hit by tag: players and NPC/barrel/non-selectable targets
 * go through ApplyDamageTo, which runs shield or health maths and sets the target's values, while
 * navigation-layer hits just end the shot. SetupDamage must run first, because trigger hits are
 * ignored until an owner is set. Pooled instances are deactivated rather than destroyed, so
 * OnEnable resets speed, particles and per-shot flags on each reuse.
 */
using FMOD.Studio;
using FMODUnity;
using System;
using System.Collections;
using UnityEngine;

namespace dalvinia
{
	public class Projectile : MonoBehaviour
	{
		/// <summary>
		/// Group 0 marks a projectile that can damage objects tagged Player; other values skip that
		/// branch in CollisionWith.
		/// </summary>
		public int enemyGroup;

		/// <summary>
		/// When set, ApplyDamageTo returns 0 at once, so no stats, sounds, shake or status effects
		/// are applied.
		/// </summary>
		public bool fakeDamage;

		public bool isInPool;

		/// <summary>
		/// Added as a fraction of the hit, not multiplied: at the default 1 every hit is doubled,
		/// and at 0 it adds nothing.
		/// </summary>
		public float comboMultiplier = 1f;

		/// <summary>
		/// Filled only by SetupDamage via CopyFrom, so pooled instances reuse the same object
		/// across shots.
		/// </summary>
		private Damage damage;

		private LivingForm owner;

		/// <summary>
		/// Scratch object ApplyDamageTo writes the per-hit impact into, leaving the configured
		/// damage untouched.
		/// </summary>
		private Damage localDamage;

		public GameObject projectileParticles;

		public GameObject projectileImpactParticles;

		public GameObject projectileSplatter_Human;

		public GameObject projectileSplatter_Alien;

		public GameObject projectileSplatter_Metal;

		[EventRef]
		public string FMODEvent_HitNormal;

		public EventInstance eventHitNormal;

		[EventRef]
		public string FMODEvent_HitCritical;

		public EventInstance eventHitCritical;

		[EventRef]
		public string FMODEvent_BulletDestroy;

		public EventInstance eventBulletDestroy;

		[EventRef]
		public string FMODEvent_BulletFlyBy;

		public EventInstance eventBulletFlyBy;

		/// <summary>
		/// Selects the behaviour: local shots play hit sounds and camera shake, otherplayer shots
		/// compute and display damage without changing shields or health, and enemy shots can
		/// trigger fly-by sounds.
		/// </summary>
		public EWeaponOwner weaponOwner;

		private bool wasCritical;

		[Header("Blood drops effect")]
		public bool spawnBloodDrops;

		[Range(0f, 100f)]
		public int spawnBloodDropsChance = 50;

		[Range(5f, 100f)]
		public int spawnBloodDropsRate = 15;

		public bool spawnBloodDropsOnCritical;

		[Range(1f, 3f)]
		public float spawnBloodDropsCriticalMultiplier = 1.5f;

		public BloodDecalSpawnerDropType spawnBloodDropsType;

		public float destroyAfter = 3f;

		/// <summary>
		/// Set by any real hit. Together with needAutoDestroy it stops OnTriggerEnter from applying
		/// a second hit.
		/// </summary>
		private bool damageApplied;

		public float speed = 2f;

		public float speedRndAdd = 0.02f;

		public float speedMaxDiff = 0.5f;

		/// <summary>
		/// Base speed recorded in Awake, so the random jitter in OnEnable never builds up across
		/// pooled reuses.
		/// </summary>
		private float speedInitial = 2f;

		public float impactForce = 1f;

		public bool isCollisionWithNavigationEnabled = true;

		public bool destroyOnCollisionWithEnemy = true;

		public bool allowSameGroupDamage = true;

		public bool needCameraShake;

		public bool needAutoDestroy = true;

		public bool dropsOnTarget;

		public float minimalFlyByDistance = 5f;

		public bool spherecastPrecision;

		private TrailRenderer trailRenderer;

		private float _mag;

		/// <summary>
		/// Fixed buffer of five entries: a sweep handles at most five hits and allocates nothing
		/// per frame.
		/// </summary>
		private RaycastHit[] sweepHits;

		private LayerMask sweepMask;

		private LivingForm lf;

		private EGameObjectTags collisionObjectTag;

		/// <summary>
		/// Sound instances are created only for non-empty event paths. Their use later is gated by
		/// isValid checks.
		/// </summary>
		private void Awake()
		{
			speedInitial = speed;
			damage = new Damage();
			localDamage = new Damage();
			if (FMODEvent_HitNormal.Length > 0)
			{
				eventHitNormal = RuntimeManager.CreateInstance(FMODEvent_HitNormal);
			}
			if (FMODEvent_HitCritical.Length > 0)
			{
				eventHitCritical = RuntimeManager.CreateInstance(FMODEvent_HitCritical);
			}
			if (FMODEvent_BulletDestroy.Length > 0)
			{
				eventBulletDestroy = RuntimeManager.CreateInstance(FMODEvent_BulletDestroy);
			}
			if (FMODEvent_BulletFlyBy.Length > 0)
			{
				eventBulletFlyBy = RuntimeManager.CreateInstance(FMODEvent_BulletFlyBy);
			}
			sweepHits = new RaycastHit[5];
			sweepMask = LayerMask.GetMask("Attackable", "AttackableNPC");
			if (projectileParticles)
			{
				trailRenderer = projectileParticles.GetComponent<TrailRenderer>();
			}
		}

		/// <summary>
		/// Runs on every activation from the pool, clearing the trail and the per-shot flags so
		/// nothing carries over from the previous flight.
		/// </summary>
		private void OnEnable()
		{
			wasCritical = false;
			damageApplied = false;
			if ((bool)projectileParticles && (bool)trailRenderer)
			{
				trailRenderer.Clear();
			}
			speed = speedInitial;
			// Example: speedInitial 2 and speedRndAdd 0.02 give a speed in 1.98 to 2.02. The
			// speedMaxDiff check only reverts the speed when the jitter is set wider than that
			// limit.
			speed += UnityEngine.Random.Range(0f - speedRndAdd, speedRndAdd);
			if (Mathf.Abs(speed - speedInitial) > speedMaxDiff)
			{
				speed = speedInitial;
			}
			if ((bool)projectileImpactParticles)
			{
				projectileImpactParticles.SetActive(value: false);
			}
			if ((bool)projectileParticles)
			{
				projectileParticles.SetActive(value: true);
			}
			if (needAutoDestroy)
			{
				StartCoroutine(AutoDestroy());
			}
		}

		/// <summary>
		/// A speed of zero (set by DelayedDeactivation) freezes the projectile in place while its
		/// impact particles play.
		/// </summary>
		private void FixedUpdate()
		{
			if (speed > 0f)
			{
				base.transform.position += base.transform.forward * speed * Time.fixedDeltaTime;
				if (spherecastPrecision)
				{
					_mag = (base.transform.forward * speed * Time.fixedDeltaTime).magnitude;
					// The sweep runs only when one step covers more than a unit, for example speed
					// 60 with a 0.02 s step gives 1.2. The ray starts at the new position and
					// reaches one step ahead.
					if (_mag > 1f)
					{
						SweepCheckCollision(_mag);
					}
				}
			}
		}

		private void OnDrawGizmos()
		{
			Gizmos.color = Color.white;
		}

		public void SweepCheckCollision(float distance)
		{
			// Clearing is needed because the loop below reads all five slots. Stale hits from an
			// earlier sweep would otherwise be processed again. Empty slots have a null collider
			// and are skipped.
			Array.Clear(sweepHits, 0, sweepHits.Length);
			if (Physics.RaycastNonAlloc(base.transform.position, base.transform.forward, sweepHits, distance, sweepMask) > 0)
			{
				foreach (RaycastHit hit in sweepHits)
				{
					if (hit.collider != null)
					{
						CollisionWith(hit.collider);
					}
				}
			}
		}

		/// <summary>
		/// Ends the shot after destroyAfter seconds, destroying standalone instances and
		/// deactivating pooled ones so the pool can reuse them.
		/// </summary>
		private IEnumerator AutoDestroy()
		{
			yield return new WaitForSeconds(destroyAfter);
			if (!isInPool)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
			else
			{
				base.gameObject.SetActive(value: false);
			}
		}

		public void SetupDamage(Damage d)
		{
			damage.CopyFrom(d);
		}

		/// <summary>
		/// This overload also sets the owner. OnTriggerEnter ignores every contact until an owner
		/// exists.
		/// </summary>
		public void SetupDamage(Damage d, int enemy, LivingForm ow)
		{
			damage.CopyFrom(d);
			enemyGroup = enemy;
			owner = ow;
		}

		/// <summary>
		/// Returns the amount to report to LivingForm.DamageTaken. Any remaining shields absorb the
		/// whole hit, and overflow past the shields is not passed on to health.
		/// </summary>
		public float ApplyDamageTo(LivingForm livingForm, bool player = false)
		{
			if (fakeDamage)
			{
				return 0f;
			}
			damageApplied = true;
			float dealt = 0f;
			if (livingForm.shields > 0f)
			{
				float shields = livingForm.shields;
				float critFactor = 1f;
				bool isCritical = false;
				if (damage.critRandom.Roll())
				{
					critFactor = damage.critMultiplier;
					isCritical = true;
					wasCritical = true;
				}
				// Example: damageImpact 10, resistanceImpact 2, no crit gives 5; shieldDamageBuff
				// 0.2 gives 6; comboMultiplier 1 gives 12. With 8 shields left they drop to 0 and
				// dealt becomes 8.
				localDamage.damageImpact = damage.damageImpact / livingForm.resistanceImpact * critFactor;
				localDamage.damageImpact += localDamage.damageImpact * damage.shieldDamageBuff;
				dealt = localDamage.damageImpact;
				dealt += dealt * comboMultiplier;
				if (weaponOwner != EWeaponOwner.otherplayer)
				{
					livingForm.shields -= dealt;
					if (livingForm.shields <= 0f)
					{
						livingForm.shields = 0f;
						dealt = shields;
					}
				}
				float spread = 1f;
				if (dealt >= 1f && livingForm.showDamageNumbers)
				{
					FloatingTextController.CreateFloatingText(dealt.ToString("F0"), base.transform, new Vector3(UnityEngine.Random.Range(0f - spread, spread), UnityEngine.Random.Range(0f - spread, spread), UnityEngine.Random.Range(0f - spread, spread)), EDamageType.slash, isCritical);
				}
				if (weaponOwner == EWeaponOwner.local && eventHitCritical.isValid())
				{
					wasCritical = isCritical;
					if (isCritical)
					{
						eventHitCritical.start();
					}
					else
					{
						eventHitNormal.start();
					}
				}
			}
			else
			{
				float critFactor = 1f;
				bool isCritical = false;
				if (damage.critRandom.Roll())
				{
					critFactor = damage.critMultiplier;
					isCritical = true;
				}
				// Health hits are also divided by armor, so armor 2 halves what shields would have
				// taken from the same shot.
				localDamage.damageImpact = damage.damageImpact / livingForm.resistanceImpact * critFactor / livingForm.armor;
				localDamage.damageImpact += localDamage.damageImpact * damage.healthDamageBuff;
				dealt = localDamage.damageImpact;
				dealt += dealt * comboMultiplier;
				if (weaponOwner != EWeaponOwner.otherplayer)
				{
					// Player rule: a hit that would reach zero leaves 2 health if the player is
					// above a tenth of healthMax, else it kills. Example: healthMax 100, health
					// 15, hit 20 gives 2; health 8 gives 0.
					if (!player || livingForm.health > dealt)
					{
						livingForm.health -= dealt;
					}
					else if (livingForm.health > livingForm.healthMax / 10f)
					{
						livingForm.health = 2f;
					}
					else
					{
						livingForm.health = 0f;
					}
				}
				float spread = 0.5f;
				if (dealt >= 1f && livingForm.showDamageNumbers)
				{
					FloatingTextController.CreateFloatingText(dealt.ToString("F0"), base.transform, new Vector3(UnityEngine.Random.Range(0f - spread, spread), UnityEngine.Random.Range(0f - spread, spread), UnityEngine.Random.Range(0f - spread, spread)), EDamageType.slash, isCritical);
				}
				if (weaponOwner != EWeaponOwner.otherplayer)
				{
					if (livingForm.health < 0f)
					{
						livingForm.health = 0f;
					}
					// lockOn1hp turns a kill into 1 health. It runs after the clamp so a negative
					// result is caught too.
					if (livingForm.lockOn1hp && livingForm.health == 0f)
					{
						livingForm.health = 1f;
					}
				}
				if (weaponOwner == EWeaponOwner.local && eventHitCritical.isValid())
				{
					wasCritical = isCritical;
					if (isCritical)
					{
						eventHitCritical.start();
					}
					else
					{
						eventHitNormal.start();
					}
				}
			}
			if (weaponOwner == EWeaponOwner.local && needCameraShake && (bool)GameRoomManager.instance.cameraShakeProfile && (bool)GameRoomManager.instance.cameraShake)
			{
				GameRoomManager.instance.cameraShake.AddShakeEvent(GameRoomManager.instance.cameraShakeProfile, base.transform);
			}
			// The chance is a percentage: a roll in 0–100 below statusEffect.chance starts the
			// effect, and effectType 0 means no effect.
			if (weaponOwner != EWeaponOwner.otherplayer && (bool)livingForm && (bool)livingForm.statusEffectsManager && damage.statusEffect.effectType != 0 && UnityEngine.Random.Range(0f, 100f) < damage.statusEffect.chance)
			{
				livingForm.StartStatusEffect(damage.statusEffect, owner);
			}
			return dealt;
		}

		private void OnTriggerEnter(Collider other)
		{
			// A projectile that auto-destroys hits only once. One with needAutoDestroy off keeps
			// applying damage on every trigger contact.
			if (!(owner == null) && (!damageApplied || !needAutoDestroy))
			{
				CollisionWith(other);
			}
		}

		/// <summary>
		/// Also called from SweepCheckCollision, which does not check the owner. The tag is mapped
		/// to an enum once and then drives every branch below.
		/// </summary>
		public void CollisionWith(Collider other)
		{
			if (other.CompareTag("Barrel"))
			{
				collisionObjectTag = EGameObjectTags.Barrel;
			}
			else if (other.CompareTag("Beam"))
			{
				collisionObjectTag = EGameObjectTags.Beam;
			}
			else if (other.CompareTag("Player"))
			{
				collisionObjectTag = EGameObjectTags.Player;
			}
			else if (other.CompareTag("NonSelectable"))
			{
				collisionObjectTag = EGameObjectTags.NonSelectable;
			}
			else if (other.CompareTag("NPC"))
			{
				collisionObjectTag = EGameObjectTags.NPC;
			}
			else if (other.CompareTag("FlyBySoundTrigger"))
			{
				collisionObjectTag = EGameObjectTags.FlyBySoundTrigger;
			}
			else
			{
				collisionObjectTag = EGameObjectTags.Untagged;
			}
			lf = null;
			// The fly-by sound plays only when the trigger's centre is farther than
			// minimalFlyByDistance, so very close passes stay silent.
			if (weaponOwner == EWeaponOwner.enemy && collisionObjectTag == EGameObjectTags.FlyBySoundTrigger && eventBulletFlyBy.isValid() && Vector3.Distance(other.transform.position, base.transform.position) > minimalFlyByDistance)
			{
				eventBulletFlyBy.set3DAttributes(RuntimeUtils.To3DAttributes(base.gameObject));
				eventBulletFlyBy.start();
			}
			// Enemy-group projectiles hit only players outside layer 11 (a sliding player) and always
			// damage them with the player rules from ApplyDamageTo.
			if (enemyGroup == 0 && other.gameObject.layer != 11 && collisionObjectTag == EGameObjectTags.Player)
			{
				lf = other.GetComponent<LivingForm>();
				if ((bool)lf)
				{
					lf.DamageTaken(ApplyDamageTo(lf, player: true), owner);
					if (destroyOnCollisionWithEnemy)
					{
						if (!isInPool)
						{
							UnityEngine.Object.Destroy(base.gameObject);
						}
						else
						{
							base.gameObject.SetActive(value: false);
						}
					}
				}
			}
			else if (collisionObjectTag == EGameObjectTags.NPC || collisionObjectTag == EGameObjectTags.Barrel || collisionObjectTag == EGameObjectTags.NonSelectable)
			{
				if (collisionObjectTag == EGameObjectTags.NPC)
				{
					AI_StateController stateController = other.GetComponent<AI_StateController>();
					if ((bool)stateController)
					{
						// Pushes the NPC along the projectile's forward direction scaled by
						// impactForce. The state controller's livingForm is used before falling
						// back to a component on the collider.
						stateController.ApplyImpulse(base.transform.rotation * Vector3.forward * impactForce, base.transform.position);
						lf = stateController.livingForm;
					}
				}
				if (lf == null)
				{
					lf = other.GetComponent<LivingForm>();
				}
				float dealt = 0f;
				// Owner-group friendly fire is blocked only when allowSameGroupDamage is off. The
				// projectile never damages its own owner.
				if ((bool)lf && lf != owner && (allowSameGroupDamage || lf.enemyGroup != owner.enemyGroup))
				{
					dealt = ApplyDamageTo(lf);
					lf.DamageTaken(dealt, owner);
					if (destroyOnCollisionWithEnemy)
					{
						if (!isInPool)
						{
							UnityEngine.Object.Destroy(base.gameObject);
						}
						else if (needAutoDestroy)
						{
							if ((bool)projectileImpactParticles)
							{
								if ((bool)projectileParticles)
								{
									projectileParticles.SetActive(value: false);
								}
								if ((bool)projectileImpactParticles)
								{
									projectileImpactParticles.SetActive(value: true);
								}
								StartCoroutine(DelayedDeactivation());
							}
							else
							{
								base.gameObject.SetActive(value: false);
							}
						}
					}
					// Shows the kill marker at the impact point whenever the target ends at or
					// below zero health.
					if ((bool)GameRoomManager.instance.gameRoomControlsManager.crossDamageObject && lf.health <= 0f)
					{
						GameRoomManager.instance.gameRoomControlsManager.crossDamageObject.transform.position = base.transform.position;
						GameRoomManager.instance.gameRoomControlsManager.crossDamageObject.SetActive(value: true);
					}
				}
				if ((bool)lf && collisionObjectTag == EGameObjectTags.NPC && (bool)ProjectilesPoolManager.instance && lf != owner && (allowSameGroupDamage || lf.enemyGroup != owner.enemyGroup))
				{
					GameObject splatter = null;
					if ((bool)lf)
					{
						if (lf.structureMaterial == ELivingFormMaterial.skin)
						{
							splatter = ProjectilesPoolManager.instance.GetProjectileBloodInstance(projectileSplatter_Human);
						}
						else if (lf.structureMaterial == ELivingFormMaterial.alien)
						{
							splatter = ProjectilesPoolManager.instance.GetProjectileBloodInstance(projectileSplatter_Alien);
						}
						else if (lf.structureMaterial == ELivingFormMaterial.metal)
						{
							splatter = ProjectilesPoolManager.instance.GetProjectileBloodInstance(projectileSplatter_Metal);
						}
						// Random.Range(0, 101) yields 0 to 100, so a chance of 50 passes on 51 of
						// 101 values. A critical hit passes outright when
						// spawnBloodDropsOnCritical is on.
						if (spawnBloodDrops && lf.structureMaterial == ELivingFormMaterial.skin && ((spawnBloodDropsOnCritical && wasCritical) || UnityEngine.Random.Range(0, 101) <= spawnBloodDropsChance) && (bool)ProjectilesPoolManager.instance && (bool)ProjectilesPoolManager.instance.bloodDecalSpawner)
						{
							if (wasCritical)
							{
								// Critical hits scale the drop count, for example rate 20 × 1.5
								// gives 30.
								ProjectilesPoolManager.instance.bloodDecalSpawner.SpawnBloodAt(other.transform, owner.transform.rotation, spawnBloodDropsType, Mathf.RoundToInt((float)spawnBloodDropsRate * spawnBloodDropsCriticalMultiplier));
							}
							else
							{
								ProjectilesPoolManager.instance.bloodDecalSpawner.SpawnBloodAt(other.transform, owner.transform.rotation, spawnBloodDropsType, spawnBloodDropsRate);
							}
							if (splatter != null)
							{
								// Places the splatter 0.3 units from the target's centre toward
								// the projectile, plus the target's shift, facing away from the
								// shooter. Parenting it below keeps it moving with the target.
								splatter.transform.position = other.transform.position + lf.splatterParticleShift + (base.transform.position - other.transform.position).normalized * 0.3f;
								splatter.transform.rotation = Quaternion.LookRotation(other.transform.position - owner.transform.position);
								if (dropsOnTarget)
								{
									splatter.transform.position = other.transform.position + Vector3.up * UnityEngine.Random.Range(0.1f, 0.3f);
								}
								splatter.SetActive(value: true);
								splatter.transform.SetParent(lf.transform);
							}
						}
						else if (!spawnBloodDrops && splatter != null && lf.structureMaterial == ELivingFormMaterial.skin)
						{
							// Without blood drops, the splatter sits 1.5 to 2.5 units higher, or
							// 0.5 to 1.1 above the target when dropsOnTarget is set.
							splatter.transform.position = other.transform.position + lf.splatterParticleShift + (base.transform.position - other.transform.position).normalized * 0.3f + Vector3.up * UnityEngine.Random.Range(1.5f, 2.5f);
							splatter.transform.rotation = Quaternion.LookRotation(other.transform.position - owner.transform.position);
							if (dropsOnTarget)
							{
								splatter.transform.position = other.transform.position + Vector3.up * UnityEngine.Random.Range(0.5f, 1.1f);
							}
							splatter.SetActive(value: true);
							splatter.transform.SetParent(lf.transform);
						}
					}
				}
			}
			else
			{
				// Untagged hits on other layers are ignored, so the projectile flies through them.
				// Only Navigation or ImmortalShields end the shot, and only when that collision is
				// enabled.
				if (!isCollisionWithNavigationEnabled || (other.gameObject.layer != LayerMask.NameToLayer("Navigation") && other.gameObject.layer != LayerMask.NameToLayer("ImmortalShields")))
				{
					return;
				}
				if (!isInPool)
				{
					UnityEngine.Object.Destroy(base.gameObject);
				}
				else if ((bool)projectileImpactParticles)
				{
					if ((bool)projectileParticles)
					{
						projectileParticles.SetActive(value: false);
					}
					projectileImpactParticles.SetActive(value: true);
					if (eventBulletDestroy.isValid())
					{
						eventBulletDestroy.set3DAttributes(RuntimeUtils.To3DAttributes(base.gameObject));
						eventBulletDestroy.start();
					}
					StartCoroutine(DelayedDeactivation());
				}
				else
				{
					base.gameObject.SetActive(value: false);
				}
			}
		}

		/// <summary>
		/// Stopping movement first keeps the impact particles in place for the two seconds before
		/// deactivation. OnEnable restores the speed on reuse.
		/// </summary>
		private IEnumerator DelayedDeactivation()
		{
			speed = 0f;
			yield return new WaitForSeconds(2f);
			base.gameObject.SetActive(value: false);
		}
	}
}
