/*
 * Turns player input into combat on a networked character: choosing targets, firing, melee, weapon
 * swaps, reviving teammates and status effects. Once the owning client is initialised, Update
 * starts EnemiesSelection, which keeps an attack marker on the best nearby enemy, and then runs
 * ProcessInputs each frame. Actions that every client must see go out as Photon RPCs, mostly to
 * all clients so the sender runs them too. The RPC handlers at the end change the weapons,
 * animation and move speed. The fields attackLocked, attackSelectionLocked, weaponSwitchedToMelee
 * and isFastMeleeStarted are shared between the input code, the coroutines and the RPC handlers,
 * and they gate one another.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Photon;
using UnityEngine.EventSystems;

using UnityStandardAssets.CrossPlatformInput;

namespace dalvinia {
	/// <summary>
	/// Expects CharacterWeapons, CharacterSoundManager, CharacterStats, CharacterMovement and, when
	/// online, a PhotonView on the same GameObject, all fetched with GetComponent.
	/// </summary>
	public class CharacterFight : UnityEngine.MonoBehaviour
	{
		[Header("Ввод игрока касающийся боя.")]

		[Header("Параметры:")]
		public GameObject playerMeshGameObject;
		public Transform playerTransform;
		public GameObject testBulletPrefab;
		public Animator animationController;
		public CharacterWeapons characterWeapons;
		public float meleeAttackTime = 1;
		public GameObject attackMarkerPrefab;

		// Цель атаки.
		private PlayerAttackTarget attackMarkerObject;
		public CharacterStats characterStats;
		private CharacterMovement characterMovement;
		private PhotonView m_PhotonView;
		private int playerWhoIsIt;

		/// <summary>
		/// Set while stunned or for one second after taking damage; while true, most inputs are
		/// ignored.
		/// </summary>
		private bool attackLocked;
		/// <summary>
		/// Kept between calls, so a downed player found on key press keeps receiving heal while the
		/// key is held.
		/// </summary>
		private CharacterStats playerToHeal;
		[HideInInspector]
		public bool initDone;
		/// <summary>
		/// Time of the last ShootStartedRPC sent while fire is held, used to repeat it no more than
		/// once every 0.1 s.
		/// </summary>
		private float ProcessInputsTimer;

		/// <summary>
		/// True during MeleeAttackEnumerator; blocks a second quick melee and lets ShootStartedRPC
		/// start the sword without ammo.
		/// </summary>
		private bool isFastMeleeStarted = false;
		private float weaponChooseStartedTime;
		/// <summary>
		/// Set by holding "f" or by running out of ammo; it stops the release of "f" and
		/// TouchSwapWeapon from swapping guns.
		/// </summary>
		private bool weaponSwitchedToMelee = false;

		public bool isOffline;
		private CharacterSoundManager characterSoundManager;
		public bool touchInputOnly;
		/// <summary>
		/// True after a manual click on a target; EnemiesSelection then stops replacing the target
		/// automatically.
		/// </summary>
		private bool attackSelectionLocked = false;
		Coroutine touchCoroutine;

		public delegate void VoidDelegate();
		public VoidDelegate weaponSwapped;
		public Transform emoteTransform;

		void Start() {
			// Without an assigned Animator, falls back to the animator of the CharacterSkin on
			// this object.
			if (!animationController) {
				animationController = GetComponent<CharacterSkin>().animator;
			}

			characterWeapons = GetComponent<CharacterWeapons>();
			characterSoundManager = GetComponent<CharacterSoundManager>();

			if (PlayerInventoryRoom.instance) {
				PlayerInventoryRoom.weaponChanged += WeaponsChanged;
				// Runs before characterStats and characterMovement are fetched below, so on this
				// first call the move-speed update in WeaponsChanged is skipped, because
				// characterMovement is still null.
				WeaponsChanged();
			}

			characterStats = GetComponent<CharacterStats>();
			characterMovement = GetComponent<CharacterMovement>();

			if (!isOffline) {
				m_PhotonView = GetComponent<PhotonView>();
				// The marker and the room manager's link are set up only for the local player's
				// own copy; remote copies get none.
				playerWhoIsIt = PhotonNetwork.player.ID;

				if (m_PhotonView.isMine) {
					attackMarkerObject = Instantiate(attackMarkerPrefab).GetComponent<PlayerAttackTarget>();

					characterMovement.attackMarkerObject = attackMarkerObject;
					characterMovement.characterController.attackMarkerObject = attackMarkerObject;
					attackMarkerObject.playerTransform = transform;

					characterStats.characterWeapons.SetMarkerObject(attackMarkerObject);
					GameRoomManager.instance.characterFight = this;
				}
			} else {
				// Offline there is no PhotonView; the marker is handed straight to the weapons
				// field and not to the character controller.
				attackMarkerObject = Instantiate(attackMarkerPrefab).GetComponent<PlayerAttackTarget>();
				characterMovement.attackMarkerObject = attackMarkerObject;
				attackMarkerObject.playerTransform = transform;

				characterStats.characterWeapons.attackMarkerObject = attackMarkerObject;
			}
		}

		void OnEnable() {
			if (!isOffline) {
				// OnEnable runs before Start on first activation, so Update's PhotonView check
				// below already has a value.
				m_PhotonView = GetComponent<PhotonView>();
			}
		}

		public void AfterWarp() {
			StartCoroutine(DelayedSpike());
		}

		/// <summary>
		/// Waits one second after a warp, then tells every client to stop this character's shooting
		/// and forces a garbage collection.
		/// </summary>
		private IEnumerator DelayedSpike() {
			yield return new WaitForSeconds(1f);
			SpikeTesting();
			System.GC.Collect();
		}

		/// <summary>
		/// Copies the weapon prefabs chosen in the inventory room into CharacterWeapons, clearing
		/// any slot left empty, and reloads the weapons.
		/// </summary>
		public void WeaponsChanged() {
			if (PlayerInventoryRoom.instance) {
				if (characterWeapons != null) {
					if (PlayerInventoryRoom.instance.weaponParametersPrimary != null) {
						characterWeapons.mainHandWeaponPrefab = PlayerInventoryRoom.instance.weaponParametersPrimary.weaponPrefab;
					}
					else {
						characterWeapons.mainHandWeaponPrefab = null;
					}

					if (PlayerInventoryRoom.instance.weaponParametersSecondary != null) {
						characterWeapons.offHandWeaponPrefab = PlayerInventoryRoom.instance.weaponParametersSecondary.weaponPrefab;
					}
					else {
						characterWeapons.offHandWeaponPrefab = null;
					}

					if (PlayerInventoryRoom.instance.weaponParametersMelee != null) {
						characterWeapons.meleeWeaponPrefab = PlayerInventoryRoom.instance.weaponParametersMelee.weaponPrefab;
					}
					else {
						characterWeapons.meleeWeaponPrefab = null;
					}

					characterWeapons.LoadWeapons();

					if (characterMovement && characterStats && characterStats.characterWeapons && characterMovement.characterController && characterStats.characterWeapons.GetCurrentWeapon()) {
						// Shooting speed is normal speed scaled by the weapon's buff, e.g. 6 × 0.5
						// = 3 while firing.
						characterMovement.characterController.moveSpeedShooting = characterMovement.characterController.moveSpeedNormal * characterStats.characterWeapons.GetCurrentWeapon().movementSpeedBuff;
					}
				}
			}
		}

		/// <summary>
		/// Runs every 0.05 s and drops the target once it is inactive or more than 14 units away,
		/// also releasing the manual lock.
		/// </summary>
		public IEnumerator EnemiesDeselection() {
			while (true) {
				yield return new WaitForSeconds(0.05f);
				if (attackMarkerObject.target) {
					if (!attackMarkerObject.target.gameObject.activeInHierarchy || Vector3.Distance(attackMarkerObject.target.position, transform.position) > 14f) {
						attackMarkerObject.SetTarget(null);
						characterStats.characterWeapons.SetTargetPosition(null);
						attackSelectionLocked = false;
					}
				}
			}
		}

		public void SpikeTesting() {
			m_PhotonView.RPC("ShootEndedRPC", PhotonTargets.All);
		}

		/// <summary>
		/// Every 0.1 s drops a lost target and, unless the player has locked one, picks the enemy
		/// to aim at. Offline the loop below never runs, so the coroutine ends at once.
		/// </summary>
		public IEnumerator EnemiesSelection() {
			WaitForSeconds selectionDelay = new WaitForSeconds(0.1f);
			Transform attackMarkerObjectTransform = attackMarkerObject.transform;
			LayerMask gatherLayerMask = LayerMask.GetMask(new string[] { "AttackableNPC" });
			LayerMask navigationayerMask = LayerMask.GetMask(new string[] { "Navigation" });
			float distance = 10000;
			GameObject selection = null;

			// Reused buffer: OverlapSphereNonAlloc fills at most 20 slots, so colliders beyond the
			// twentieth in range are not considered.
			Collider[] allOverlappingColliders = new Collider[20];

			if (isOffline == false) {
				while (true) {
					yield return selectionDelay;

					if (attackMarkerObject && attackMarkerObject.target) {
						if (!(attackMarkerObject.targetGameObject.activeInHierarchy) || Vector3.Distance(attackMarkerObject.target.position, transform.position) > 15f) {
							attackMarkerObject.SetTarget(null);
							// With no target the marker is moved to (0, -100, 0).
							attackMarkerObjectTransform.position = -Vector3.up * 100f;
							characterStats.characterWeapons.SetTargetPosition(null);
							attackSelectionLocked = false;
						}
					}

					// A locked target that was destroyed elsewhere releases the lock so automatic
					// picking resumes.
					if (attackSelectionLocked && !attackMarkerObject.target) {
						attackSelectionLocked = false;
					}

					if (!attackSelectionLocked && attackMarkerObject) {
						distance = 10000;
						selection = null;

						int overlapCount = Physics.OverlapSphereNonAlloc(transform.position, 12f, allOverlappingColliders, gatherLayerMask);
						for (int a = 0; a < overlapCount; a++) {
							if (!allOverlappingColliders[a]) {
								continue;
							}

							// Candidates are scored by distance to a point 5 units ahead along the
							// aim stick, not to the player; with the stick centred this is plain
							// distance to the player.
							float distanceBuffer = Vector3.Distance(allOverlappingColliders[a].transform.position, transform.position + characterMovement.attackJoyVector * 5f);
							if (distanceBuffer < distance) {
								// Line of sight: a ray from 2 units above the enemy toward the
								// player that hits the Navigation layer skips that enemy.
								if (!Physics.Raycast(allOverlappingColliders[a].transform.position + Vector3.up * 2f, (transform.position - allOverlappingColliders[a].transform.position).normalized, Vector3.Distance(transform.position, allOverlappingColliders[a].transform.position), navigationayerMask)) {
									// With the stick centred any direction counts; otherwise the
									// enemy must lie in the look triangle in front of the player.
									if (characterMovement.attackJoyVector.magnitude <= 0 || CheckIfPointInsideLookTriangle(allOverlappingColliders[a].transform.position)) {
										if (!allOverlappingColliders[a].CompareTag("NonSelectable")) {
											distance = distanceBuffer;
											selection = allOverlappingColliders[a].gameObject;
										}
									}
								}
							}
						}

						// No new target is taken while sliding; the old one is then cleared as if
						// nothing were found.
						if (selection && !characterMovement.isSliding) {
							if (attackMarkerObject && attackMarkerObject.aiStateController) {
								// The old target's outline and selection flag are turned off
								// before SetTarget swaps in the new target.
								attackMarkerObject.aiStateController.isUnderSelection = false;
								attackMarkerObject.aiStateController.ShowOutline(false);
							}
							attackMarkerObject.SetTarget(selection);
							if (attackMarkerObject && attackMarkerObject.aiStateController) {
								attackMarkerObject.aiStateController.isUnderSelection = true;

								attackMarkerObject.aiStateController.ShowHealthStats();
								attackMarkerObject.aiStateController.ShowOutline(true);
							}
							characterStats.characterWeapons.SetTargetPosition(selection);
						}
						else {
							if (attackMarkerObject && attackMarkerObject.aiStateController) {
								attackMarkerObject.aiStateController.isUnderSelection = false;
								attackMarkerObject.aiStateController.ShowOutline(false);
							}
							attackMarkerObject.SetTarget(null);
							attackMarkerObjectTransform.position = -Vector3.up * 100f;
							characterStats.characterWeapons.SetTargetPosition(null);

							// Losing every target while a weapon is firing stops the fire on all
							// clients.
							if (characterWeapons.GetCurrentWeapon() && characterWeapons.GetCurrentWeapon().started == true) {
								m_PhotonView.RPC("ShootEndedRPC", PhotonTargets.All);
							}
						}
					}
					else if (attackMarkerObject.target && attackMarkerObject.targetLivingForm && attackMarkerObject.targetLivingForm.health <= 0) {
						attackSelectionLocked = false;
					}
				}
			}
		}

		/// <summary>
		/// Twice the signed area of triangle p1 p2 p3, a 2D cross product: its sign tells which
		/// side of the line p2–p3 the point p1 is on.
		/// </summary>
		float sign(Vector2 p1, Vector2 p2, Vector2 p3) {
			return (p1.x - p3.x) * (p2.y - p3.y) - (p2.x - p3.x) * (p1.y - p3.y);
		}

		/// <summary>
		/// Scratch values that CheckIfPointInsideLookTriangle overwrites on every call.
		/// </summary>
		private Vector2 _v1;
		private Vector2 _v2;
		private Vector2 _v3;
		private Vector2 _pt;
		private Vector3 _trPos1;
		private Vector3 _trPos2;

		/// <summary>
		/// The point is inside when it is on the same side of all three edges. A zero sign counts
		/// as the non-negative side, so points on an edge can fall either way.
		/// </summary>
		bool PointInTriangle(Vector2 pt, Vector2 v1, Vector2 v2, Vector2 v3) {
			bool b1 = sign(pt, v1, v2) < 0.0f;
			bool b2 = sign(pt, v2, v3) < 0.0f;
			bool b3 = sign(pt, v3, v1) < 0.0f;

			return ((b1 == b2) && (b2 == b3));
		}

		/// <summary>
		/// Builds the look triangle on the ground plane (x and z; the 2.2 height is dropped): apex
		/// at the player, base 15 units ahead along the aim stick and 8 units to each side.
		/// Example: player at origin, stick (1,0,0), cross with up gives (0,0,1), so the corners
		/// are (15,8) and (15,-8); point (5,0) gives signs -40, -160, -40, all negative, so it is
		/// inside. A longer stick vector stretches the triangle.
		/// </summary>
		private bool CheckIfPointInsideLookTriangle(Vector3 point) {
			_pt.x = point.x;
			_pt.y = point.z;
			_v1.x = transform.position.x;
			_v1.y = transform.position.z;
			_trPos1 = transform.position + characterMovement.attackJoyVector * 15f + Vector3.up * 2.2f + Vector3.Cross(characterMovement.attackJoyVector, Vector3.up) * 8f;
			_trPos2 = transform.position + characterMovement.attackJoyVector * 15f + Vector3.up * 2.2f - Vector3.Cross(characterMovement.attackJoyVector, Vector3.up) * 8f;
			_v2.x = _trPos1.x;
			_v2.y = _trPos1.z;
			_v3.x = _trPos2.x;
			_v3.y = _trPos2.z;

			return PointInTriangle(_pt, _v1, _v2, _v3);
		}

		/// <summary>
		/// Draws in the editor the same triangle that CheckIfPointInsideLookTriangle tests, raised
		/// 2.2 units.
		/// </summary>
		void OnDrawGizmosSelected() {
			if (characterMovement) {
				Gizmos.color = Color.yellow;

				Gizmos.DrawLine(transform.position + Vector3.up * 2.2f, transform.position + characterMovement.attackJoyVector * 15f + Vector3.up * 2.2f + Vector3.Cross(characterMovement.attackJoyVector, Vector3.up) * 8f);
				Gizmos.DrawLine(transform.position + Vector3.up * 2.2f, transform.position + characterMovement.attackJoyVector * 15f + Vector3.up * 2.2f - Vector3.Cross(characterMovement.attackJoyVector, Vector3.up) * 8f);

				Gizmos.DrawLine(transform.position + characterMovement.attackJoyVector * 15f + Vector3.up * 2.2f + Vector3.Cross(characterMovement.attackJoyVector, Vector3.up) * 8f, transform.position + characterMovement.attackJoyVector * 15f + Vector3.up * 2.2f - Vector3.Cross(characterMovement.attackJoyVector, Vector3.up) * 8f);
			}
		}

		void Update() {
			// Online, input is processed only for the owning client's copy; copies of other
			// players return here.
			if (!isOffline && !m_PhotonView)
				return;

			if (!isOffline && !m_PhotonView.isMine && PhotonNetwork.connected)
				return;
 
			// Because && binds tighter than ||, this reads (offline and not initialised) or
			// (connected and not initialised), so selection starts once.
			if (isOffline && !initDone || PhotonNetwork.connected && !initDone) {
				initDone = true;
				StartCoroutine(EnemiesSelection());
			}

			ProcessInputs();
		}

		public void TouchAttackStart() {
		}

		/// <summary>
		/// A release with an empty magazine reloads if reserve ammo remains and otherwise swaps
		/// guns; then the repeat loop stops and firing ends on all clients.
		/// </summary>
		public void TouchAttackEnd() {
			if (characterWeapons.GetCurrentWeapon() && characterWeapons.GetCurrentWeapon().currentAmmoMagazine == 0) {
				if (characterWeapons.GetCurrentWeapon().currentAmmo > 0) {
					characterStats.characterWeapons.ReloadWeapon();
				} else {
					TouchSwapWeapon();
				}
			}

			if (touchCoroutine != null) {
				StopCoroutine(touchCoroutine);
			}

			m_PhotonView.RPC("ShootEndedRPC", PhotonTargets.All);
		}

		/// <summary>
		/// Repeats the shot every 0.05 s by starting a fresh copy of itself and storing its handle,
		/// so stopping touchCoroutine stops the chain. The 0.1 s ProcessInputsTimer check throttles
		/// the RPCs.
		/// </summary>
		IEnumerator TouchCoroutine() {
			if (!attackLocked && attackMarkerObject.target) {
				ProcessInputsTimer = Time.time;
				m_PhotonView.RPC("ShootStartedRPC", PhotonTargets.All);
			}
			else if (attackMarkerObject.target && Time.time - ProcessInputsTimer > 0.1f && !attackLocked) {
				ProcessInputsTimer = Time.time;
				m_PhotonView.RPC("ShootStartedRPC", PhotonTargets.All);
			}

			yield return new WaitForSeconds(0.05f);
			touchCoroutine = StartCoroutine(TouchCoroutine());
		}

		public void TouchReload() {
			characterStats.characterWeapons.ReloadWeapon();
		}

		public void TouchSlide() {
			characterSoundManager.PlaySound_Evade();
			characterMovement.Slide();

			if (m_PhotonView) {
				m_PhotonView.RPC("MadeSlide_RPC", PhotonTargets.Others);
			}
		}

		/// <summary>
		/// Picks a downed player within 2 units; if there are several, the last one listed wins. It
		/// adds 10 heal at once if that player is closer than 5.
		/// </summary>
		public void TouchRevive() {
			LayerMask attackableLayermask = LayerMask.GetMask(new string[] { "Attackable" });
			Collider[] allLF = Physics.OverlapSphere(transform.position, 2f, attackableLayermask);
			foreach (Collider iLf in allLF) {
				if (iLf.gameObject != this.gameObject) {
					CharacterStats iCh = iLf.GetComponent<CharacterStats>();
					if (iCh && iCh.livingForm.health <= 0f) {
						playerToHeal = iCh;
					}
				}
			}

			if (playerToHeal) {
				if (Vector3.Distance(playerToHeal.gameObject.transform.position, transform.position) < 5f) {
					playerToHeal.ReviveHealAdd(10f);
				}
			}
		}

		public void TouchFastSword() {
			MeleeAttack();
		}

		/// <summary>
		/// Rifle goes to the off-hand slot, pistol or any other type to the main hand; with no
		/// weapon held, the main hand is tried first, then the off hand.
		/// </summary>
		public void TouchSwapWeapon() {
			if (!weaponSwitchedToMelee) {
				Weapon currentWeapon = characterStats.characterWeapons.GetCurrentWeapon();
				if (currentWeapon) {
					characterSoundManager.PlaySound_WeaponSwitch();
					if (currentWeapon.weaponType == EBaseWeaponStatsWeaponType.rifle) {
						TakeOffHandWeapon();
					} else if (currentWeapon.weaponType == EBaseWeaponStatsWeaponType.pistol) {
						TakeMainHandWeapon();
					} else {
						TakeMainHandWeapon();
					}
				} else if (characterStats.characterWeapons.mainHandWeaponPrefab) {
					TakeMainHandWeapon();
				} else if (characterStats.characterWeapons.offHandWeaponPrefab) {
					TakeOffHandWeapon();
				}
			}
		}

		/// <summary>
		/// Clicks or first-touch taps over UI are ignored. Otherwise a 250-unit ray, from the
		/// player camera when the room manager has one, picks the target and locks the selection.
		/// </summary>
		private bool RaycastMouseClick() {
			if (!Camera.main) {
				return false;
			}

			if (EventSystem.current.IsPointerOverGameObject()) {
				return false;
			}

			if (Input.touchCount > 0) {
				if (Input.GetTouch(0).phase == TouchPhase.Began) {
					// Мы кликнули мышью или тапнули пальцем по экрану, при этом проверяем на то, не кликнули ли мы по объекту с интерфейсом.
					if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
						return false;
					}
				}
			}
			bool returnValue = false;
			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if (GameRoomManager.instance && GameRoomManager.instance.playerCamera) {
				ray = GameRoomManager.instance.playerCamera.ScreenPointToRay(Input.mousePosition);
			}
			LayerMask gatherLayerMask = LayerMask.GetMask(new string[] { "Attackable", "AttackableNPC", "UI" });

			if (Physics.Raycast(ray, out hit, 250f, gatherLayerMask)) {
				// Players and objects tagged as not selectable or as sound triggers cannot be
				// clicked as targets.
				if (!hit.collider.CompareTag("Player") && !hit.collider.CompareTag("NonSelectable") && !hit.collider.CompareTag("FlyBySoundTrigger")) {
					attackSelectionLocked = true;

					if (attackMarkerObject && attackMarkerObject.aiStateController) {
						attackMarkerObject.aiStateController.isUnderSelection = false;
					}
					attackMarkerObject.SetTarget(hit.collider.gameObject);
					if (attackMarkerObject && attackMarkerObject.aiStateController) {
						attackMarkerObject.aiStateController.isUnderSelection = true;

						attackMarkerObject.aiStateController.ShowHealthStats();
					}
					characterStats.characterWeapons.SetTargetPosition(hit.collider.gameObject);
				}
			}

			return returnValue;
		}

		private void ProcessMobileInputs() {
			if (!characterMovement || characterMovement.lockedMovement)
				return;

			if (characterStats.livingForm.health <= 0)
				return;

			if (CrossPlatformInputManager.GetButtonDown("Fire1") && !attackLocked) {
				Debug.Log("ClickDOwn");
				RaycastMouseClick();
				if (!isOffline) {
					m_PhotonView.RPC("ShootStartedRPC", PhotonTargets.All);
				}
			}

			if (CrossPlatformInputManager.GetButtonUp("Fire1") && !attackLocked) {
				Debug.Log("ClickUp");
				if (!isOffline) {
					m_PhotonView.RPC("ShootEndedRPC", PhotonTargets.All);
				}
			}
		}

		private void ProcessInputs() {
			if (!characterMovement || characterMovement.lockedMovement)
				return;

			if (characterStats.livingForm.health <= 0)
				return;

			// Runs on a mouse press or on release of the on-screen fire button.
			if (Input.GetButtonDown("Fire1") || CrossPlatformInputManager.GetButtonUp("Fire1")) {
				if (!attackLocked) {
					RaycastMouseClick();
				}
			}

			if (!touchInputOnly) {
				if (Input.GetButtonDown("Fire2") && !attackLocked) {
					characterSoundManager.PlaySound_Evade();
					characterMovement.Slide();

					if (m_PhotonView) {
						m_PhotonView.RPC("MadeSlide_RPC", PhotonTargets.Others);
					}
				}
			}

			if (!isOffline) {
				if (!touchInputOnly) {
					// A press fires at once; holding repeats ShootStartedRPC every time more than
					// 0.1 s has passed, e.g. sends at 0 s and 0.12 s, then after 0.22 s.
					if (Input.GetButtonDown("Fire1") && !attackLocked && attackMarkerObject && attackMarkerObject.target) {
						ProcessInputsTimer = Time.time;
						m_PhotonView.RPC("ShootStartedRPC", PhotonTargets.All);
					} 
					else if (Input.GetButton("Fire1") && Time.time - ProcessInputsTimer > 0.1f && !attackLocked && attackMarkerObject.target) {
						ProcessInputsTimer = Time.time;
						m_PhotonView.RPC("ShootStartedRPC", PhotonTargets.All);
					}

					if (Input.GetButtonUp("Fire1")) {
						m_PhotonView.RPC("ShootEndedRPC", PhotonTargets.All);
					}
				}

				// The same press, hold and release handling for the on-screen fire button, used
				// even when touchInputOnly is set.
				if (CrossPlatformInputManager.GetButtonDown("Fire1") && !attackLocked && attackMarkerObject.target) {
					ProcessInputsTimer = Time.time;
					m_PhotonView.RPC("ShootStartedRPC", PhotonTargets.All);
				} 
				else if (CrossPlatformInputManager.GetButton("Fire1") && Time.time - ProcessInputsTimer > 0.1f && !attackLocked && attackMarkerObject.target) {
					ProcessInputsTimer = Time.time;
					m_PhotonView.RPC("ShootStartedRPC", PhotonTargets.All);
				}

				if (CrossPlatformInputManager.GetButtonUp("Fire1")) {
					m_PhotonView.RPC("ShootEndedRPC", PhotonTargets.All);
				}

				if (Input.GetButtonDown("e") && !attackLocked) {
					MeleeAttack();
				}

				// Pressing "x" finds a downed player within 2 units and toggles any alert console
				// nearby.
				if (Input.GetButtonDown("x") && !attackLocked) {
					LayerMask attackableLayermask = LayerMask.GetMask(new string[] { "Attackable" });
					Collider[] allLF = Physics.OverlapSphere(transform.position, 2f, attackableLayermask);
					foreach (Collider iLf in allLF) {
						if (iLf.gameObject != this.gameObject) {
							CharacterStats iCh = iLf.GetComponent<CharacterStats>();
							if (iCh && iCh.livingForm.health <= 0f) {
								playerToHeal = iCh;
							}
						}
					}

					TryToUseAlert();
				}

				if (Input.GetButton("x") && !attackLocked) {
					if (playerToHeal) {
						if (Vector3.Distance(playerToHeal.gameObject.transform.position, transform.position) < 4f) {
							// Heals 20 per second while held and within 4 units; at 60 fps that is
							// about 0.33 per frame.
							playerToHeal.ReviveHealAdd(20 * Time.deltaTime);
						}
					}
				}

				if (Input.GetButtonDown("r") && !attackLocked) {
					characterStats.characterWeapons.ReloadWeapon();
				}
			}

			if (Input.GetButtonDown("f") && !attackLocked) {
				weaponChooseStartedTime = Time.time;
				weaponSwitchedToMelee = false;
			}

			// Holding "f" longer than 0.6 s switches to the sword once; the flag then keeps the
			// release below from swapping guns.
			if (Input.GetButton("f") && !attackLocked && !weaponSwitchedToMelee && (Time.time - weaponChooseStartedTime > 0.6f)) {
				weaponSwitchedToMelee = true;
				TakeSwordWeapon();

				if (weaponSwapped != null) {
					weaponSwapped();
				}
			}

			// A short tap of "f" swaps guns by the same rifle-to-off-hand, pistol-to-main-hand
			// rule as TouchSwapWeapon.
			if (Input.GetButtonUp("f") && !attackLocked && !weaponSwitchedToMelee) {
				Weapon currentWeapon = characterStats.characterWeapons.GetCurrentWeapon();
				if (currentWeapon) {
					if (currentWeapon.weaponType == EBaseWeaponStatsWeaponType.rifle) {
						characterSoundManager.PlaySound_WeaponSwitch();
						TakeOffHandWeapon();
					} else if (currentWeapon.weaponType == EBaseWeaponStatsWeaponType.pistol) {

						characterSoundManager.PlaySound_WeaponSwitch();
						TakeMainHandWeapon();
					} else {
						characterSoundManager.PlaySound_WeaponSwitch();
						TakeMainHandWeapon();
					}
				} else {
					characterSoundManager.PlaySound_WeaponSwitch();
					if (characterStats.characterWeapons.mainHandWeaponPrefab) {
						TakeMainHandWeapon();
					} else if (characterStats.characterWeapons.offHandWeaponPrefab) {
						TakeOffHandWeapon();
					}
				}
				if (weaponSwapped != null) {
					weaponSwapped();
				}
			}
		}

		/// <summary>
		/// Overlapping locks are not counted: the first to finish clears the flag even if a later
		/// one started after it.
		/// </summary>
		private IEnumerator AttackLock(float time) {
			attackLocked = true;
			yield return new WaitForSeconds(time);
			attackLocked = false;
		}

		/// <summary>
		/// Only the owner forwards the effect's type and duration to the other clients.
		/// </summary>
		public void TakenStatusEffect(StatusEffectStats stats, LivingForm lf) {
			if (m_PhotonView.isMine) {
				m_PhotonView.RPC("StatusEffect_RPC", PhotonTargets.Others, stats.effectType, stats.duration);
			}
		}

		/// <summary>
		/// Stun locks attack and movement; any other state unlocks both, which also clears a lock
		/// set by AttackLock.
		/// </summary>
		public void StatusEffectsUpdated() {
			if (characterStats.livingForm.IsUnderEffect(ELivingFormStatus.stun)) {
				attackLocked = true;
				characterMovement.LockMovement(true);
			} else {
				attackLocked = false;
				characterMovement.LockMovement(false);
			}
		}

		/// <summary>
		/// Spawns the test bullet 2.55 units up and 2 ahead of the player. The owner with a target
		/// aims at the target's predicted position, 2.5 units lower when the AI is sitting, and
		/// turns the player the same way; everyone else fires straight ahead.
		/// </summary>
		public void Shoot() {
			GameObject bullet = Instantiate(testBulletPrefab);
			Projectile projectile = bullet.GetComponent<Projectile>();
			if (projectile) {
				projectile.SetupDamage(new Damage(), 1, characterStats.livingForm);
			}

			if (m_PhotonView.isMine) {
				if(attackMarkerObject.target) {
					Vector3 direction;

					AI_StateController aiSc = attackMarkerObject.target.GetComponent<AI_StateController>();
					if (aiSc && aiSc.isSitting) {
						// The vector runs from the target to the player and is negated below, so
						// both rotations face the target.
						direction = playerTransform.position - (attackMarkerObject.GetPredictedPosition() - Vector3.up * 2.5f);
					} else {
						direction = playerTransform.position - attackMarkerObject.GetPredictedPosition();
					}
					direction.Normalize();
					bullet.transform.rotation = Quaternion.LookRotation(-direction);
					// The player is turned before the bullet is placed, so playerTransform.forward
					// in the next line already points at the target.
					playerTransform.rotation = Quaternion.LookRotation(-direction);
					bullet.transform.position = playerTransform.position + Vector3.up * 2.55f + playerTransform.forward * 2f;
				} else {
					bullet.transform.rotation = Quaternion.LookRotation(playerTransform.forward);
					bullet.transform.position = playerTransform.position + Vector3.up * 2.55f + playerTransform.forward * 2f;
				}
			} else {
				bullet.transform.rotation = Quaternion.LookRotation(playerTransform.forward);
				bullet.transform.position = playerTransform.position + Vector3.up * 2.55f + playerTransform.forward * 2f;
			}
			float noise = 3f;
			// Adds up to ±3 degrees of random spread on each axis.
			bullet.transform.Rotate(UnityEngine.Random.Range(-noise, noise), UnityEngine.Random.Range(-noise, noise), UnityEngine.Random.Range(-noise, noise));
		}

		/// <summary>
		/// Faces the first other AttackableNPC within 2 units, then schedules damage for every NPC
		/// within 2 units of that one and stops.
		/// </summary>
		public void Melee() {
			LayerMask attackableLayermask = LayerMask.GetMask(new string[] { "AttackableNPC"});
			
			Collider[] allOverlappingColliders = Physics.OverlapSphere(transform.position, 2f, attackableLayermask);
			foreach (Collider c in allOverlappingColliders) {
				if (c.gameObject != this.gameObject) {
					Vector3 dir = c.transform.position - transform.position;
					dir.y = 0;
					playerTransform.rotation = Quaternion.LookRotation(dir.normalized);

					Collider[] meedTargetColliders = Physics.OverlapSphere(c.transform.position, 2f, attackableLayermask);
					foreach (Collider dg in meedTargetColliders) {
						StartCoroutine(SendDamageTo(dg.gameObject, 0.5f));
					}

					return;
				}
			}
		}

		/// <summary>
		/// After the delay the hit lands only if the target still exists and is within 2 units of
		/// this player; e.g. an enemy that moved from 1.5 to 2.5 units away is missed. SendMessage
		/// calls TakeDamage on every component of the target.
		/// </summary>
		private IEnumerator SendDamageTo(GameObject to, float delay) {
			yield return new WaitForSeconds(delay);

			if (to && Vector3.Distance(to.transform.position, transform.position) < 2f) {
				to.SendMessage("TakeDamage", new CDamage(10, this.gameObject));
			}
		}

		/// <summary>
		/// Death UI is shown only on the owner's screen; firing stops and the death animation plays
		/// on all clients.
		/// </summary>
		public void Death() {
			if (m_PhotonView.isMine && PhotonGameManager.instance) {
				PhotonGameManager.instance.deathUI.SetActive(true);
			}

			factoryAudio.Instance.battleMusicEvent.setParameterValue("Alive", 0);

			m_PhotonView.RPC("ShootEndedRPC", PhotonTargets.All);
			m_PhotonView.RPC("DeathRPC", PhotonTargets.All);
		}

		public void Revive() {
			m_PhotonView.RPC("Revived_RPC", PhotonTargets.All);
		}

		private void TakeDamage(CDamage dmg) {
			if (this.gameObject.layer == 11) {
				return;
			}
			// Damage is applied through an RPC so every client lowers health and locks attacks.
			m_PhotonView.RPC("TakenDamageRPC", PhotonTargets.All, dmg.damage);
		}

		private Vector3 AddNoiseOnAngle(float min, float max) {
			float x = UnityEngine.Random.Range(min, max);
			float y = UnityEngine.Random.Range(min, max);
			float z = UnityEngine.Random.Range(min, max);
			Vector3 newOne = new Vector3(Mathf.Sin(2f * Mathf.PI * x / 360f), Mathf.Sin(2f * Mathf.PI * y / 360f), Mathf.Sin(2f * Mathf.PI * z / 360f));
			return newOne;
		}

		/// <summary>
		/// The codes 0, 1 and 2 match the branches of WeaponSwitchedRPC; offline the handler is
		/// called directly instead of through Photon.
		/// </summary>
		public void TakeMainHandWeapon() {
			if (isOffline) {
				WeaponSwitchedRPC(0);
			} else {
				m_PhotonView.RPC("WeaponSwitchedRPC", PhotonTargets.All, 0);
			}
		}
		public void TakeOffHandWeapon() {
			if (isOffline) {
				WeaponSwitchedRPC(1);
			} else {
				m_PhotonView.RPC("WeaponSwitchedRPC", PhotonTargets.All, 1);
			}
		}
		public void TakeSwordWeapon() {
			if (isOffline) {
				WeaponSwitchedRPC(2);
			} else {
				m_PhotonView.RPC("WeaponSwitchedRPC", PhotonTargets.All, 2);
			}
		}

		private Coroutine MeleeAttackEnumeratorC;
		/// <summary>
		/// Ignored while a quick melee runs or when no melee weapon is equipped.
		/// </summary>
		public void MeleeAttack() {
			if (!isFastMeleeStarted && characterStats.characterWeapons.meleeWeaponPrefab) {
				if (MeleeAttackEnumeratorC != null) {
					StopCoroutine(MeleeAttackEnumeratorC);
				}
				MeleeAttackEnumeratorC = StartCoroutine(MeleeAttackEnumerator());
			}
		}

		/// <summary>
		/// Quick melee: remembers the target, the lock and the current gun, switches to the sword
		/// and locks onto the nearest NPC within 15 units if it is inside the melee weapon's
		/// attackRange. It swings for half of meleeAttackTime (0.5 s by default), then takes back
		/// the gun it held: a pistol means the off hand, a rifle the main hand. The old target is
		/// restored only if there was one.
		/// </summary>
		private IEnumerator MeleeAttackEnumerator() {
			Transform savedTarget = attackMarkerObject.target;
			bool savedLock = attackSelectionLocked;
			isFastMeleeStarted = true;
			Weapon weap = characterStats.characterWeapons.GetCurrentWeapon();
			TakeSwordWeapon();

			LayerMask gatherLayerMask = LayerMask.GetMask(new string[] { "AttackableNPC" });
			Collider[] allOverlappingColliders = Physics.OverlapSphere(transform.position, 15f, gatherLayerMask);
			float dist = 1000f;
			float _dist = 0f;
			GameObject nearestOne = null;
			GameObject savedOne = null;
			foreach (Collider c in allOverlappingColliders) {
				_dist = Vector3.Distance(c.transform.position, transform.position);
				if (_dist < dist) {
					dist = _dist;
					nearestOne = c.gameObject;
				}
			}
			if (nearestOne && dist < characterStats.characterWeapons.GetMeleeWeapon().attackRange) {
				attackSelectionLocked = true;
				if (attackMarkerObject.target) {
					savedOne = attackMarkerObject.target.gameObject;
				}
				attackMarkerObject.SetTarget(nearestOne);
				characterStats.characterWeapons.SetTargetPosition(nearestOne);
			}
			// Waits one frame so the target and weapon change can apply before firing starts.
			yield return null;

			m_PhotonView.RPC("ShootStartedRPC", PhotonTargets.All);
			yield return new WaitForSeconds(meleeAttackTime / 2);
			m_PhotonView.RPC("ShootEndedRPC", PhotonTargets.All);

			if (weap && weap.weaponType == EBaseWeaponStatsWeaponType.pistol) {
				TakeOffHandWeapon();
			} else if (weap && weap.weaponType == EBaseWeaponStatsWeaponType.rifle) {
				TakeMainHandWeapon();
			}

			isFastMeleeStarted = false;
			if (savedTarget) {
				attackSelectionLocked = savedLock;
				attackMarkerObject.SetTarget(savedTarget.gameObject);
			}
		}

		/// <summary>
		/// The choice is cast to short before it is sent in the RPC.
		/// </summary>
		public void ShowEmote(int selected) {
			m_PhotonView.RPC("ShowEmoteRPC", PhotonTargets.All, (short)selected);
		}

		/// <summary>
		/// Toggles every alert-type navigation point within 3 units on the ScriptEvents layer: it
		/// stops an active alert and starts an idle one.
		/// </summary>
		private void TryToUseAlert() {
			LayerMask recordableLayermask = LayerMask.GetMask(new string[] { "ScriptEvents" });
			Collider[] allLF = Physics.OverlapSphere(transform.position, 3f, recordableLayermask);
			foreach (Collider iLf in allLF) {
				AI_NavigationPoint myNp = iLf.GetComponent<AI_NavigationPoint>();
				if (myNp) {
					if (myNp.pointType == ENavigationPointType.alert) {
						if (myNp.alertConsole.isAlerted) {
							myNp.alertConsole.AlertStop();
						} else {
							myNp.alertConsole.AlertStart();
						}
					}
				}
			}
		}

		[PunRPC]
		public void ShowEmoteRPC(short selectedOne) {
			GameRoomManager.instance.ShowEmote(selectedOne, this);
		}

		[PunRPC]
		public void ShootStartedRPC() {
			// Slows the character to shooting speed on every client; ShootEndedRPC restores normal
			// speed.
			characterMovement.characterController.moveSpeed = characterMovement.characterController.moveSpeedShooting;
			Weapon currentWeapon = characterStats.characterWeapons.GetCurrentWeapon();
			if (attackMarkerObject && attackMarkerObject.target) {
				if (currentWeapon && currentWeapon.currentAmmoMagazine > 0) {
					AI_StateController aiSc = attackMarkerObject.target.GetComponent<AI_StateController>();
					if (aiSc) {
						// Marks the AI as under attack only when the magazine has rounds.
						aiSc.isUnderAttack = 2f;
					}
				}
				if (currentWeapon) {
					currentWeapon.SetTargetPosition(attackMarkerObject.target.gameObject);
				}

				// A gun with no reserve and an empty magazine is swapped for the other gun unless
				// melee is active.
				if (currentWeapon && !weaponSwitchedToMelee && !isFastMeleeStarted && currentWeapon.currentAmmo == 0 && currentWeapon.currentAmmoMagazine == 0) {
					characterSoundManager.PlaySound_WeaponSwitch();
					if (currentWeapon.weaponType == EBaseWeaponStatsWeaponType.rifle) {
						TakeOffHandWeapon();
					} else if (currentWeapon.weaponType == EBaseWeaponStatsWeaponType.pistol) {
						TakeMainHandWeapon();
					} else {
						TakeMainHandWeapon();
					}
				}
			}

			// Reads the weapon again because the swap above may have changed it. With no usable
			// ammo and no melee mode, the sword is taken and melee mode is set instead of firing.
			currentWeapon = characterStats.characterWeapons.GetCurrentWeapon();
			if (currentWeapon && (weaponSwitchedToMelee || isFastMeleeStarted || currentWeapon.currentAmmo > 0 || currentWeapon.currentAmmoMagazine > 0)) {
				characterStats.characterWeapons.CurrentWeaponStartShooting();
			} else {
				weaponSwitchedToMelee = true;
				TakeSwordWeapon();
			}
		}

		[PunRPC]
		public void MeleeStartedRPC() {
			animationController.SetTrigger("Punch");

			// The punch animation plays everywhere, but only the owner runs Melee, so the hit is
			// applied once.
			if (m_PhotonView.isMine) {
				Melee();
			}
		}

		[PunRPC]
		public void ShootEndedRPC() {
			characterMovement.characterController.moveSpeed = characterMovement.characterController.moveSpeedNormal;
			characterStats.characterWeapons.CurrentWeaponStopShooting();
		}

		[PunRPC]
		public void TakenDamageRPC(float damage) {
			characterStats.ChangeHealth(-damage);

			StartCoroutine(AttackLock(1f));
		}

		[PunRPC]
		public void DeathRPC() {
			animationController.SetBool("Death", true);
		}

		[PunRPC]
		public void WeaponSwitchedRPC(int type) {
			if (type == 0) {
				characterStats.characterWeapons.TakeMainHandWeapon();
			} else if (type == 1) {
				// Type 1 takes the off hand and type 2 the sword; any other value changes no
				// weapon but still recomputes the speed below.
				characterStats.characterWeapons.TakeOffHandWeapon();
			} else if (type == 2) {
				characterStats.characterWeapons.TakeMeleeWeapon();
				animationController.SetTrigger("SheathSword");
			}
			if (characterStats.characterWeapons.GetCurrentWeapon()) {
				// Recomputes shooting speed from the new weapon, as WeaponsChanged does.
				characterMovement.characterController.moveSpeedShooting = characterMovement.characterController.moveSpeedNormal * characterStats.characterWeapons.GetCurrentWeapon().movementSpeedBuff;
			}
		}

		[PunRPC]
		public void Revived_RPC() {
			// Only the owner restores UI, music and health; every client clears the death
			// animation.
			if (m_PhotonView.isMine) {
				if(m_PhotonView.isMine) {
					PhotonGameManager.instance.deathUI.SetActive(false);
				}

				factoryAudio.Instance.battleMusicEvent.setParameterValue("Alive", 1);

				characterStats.ChangeHealth(100f);
				characterMovement.LockMovement(false);
				characterStats.reviveUIObject.SetActive(false);
				// Overwrites the health set by ChangeHealth above, so the field ends at 50.
				characterStats.livingForm.health = 50;
				characterStats.TakenDamage(0, null);
			}

			animationController.SetBool("Death", false);
		}

		[PunRPC]
		public void MadeSlide_RPC() {
			characterSoundManager.PlaySound_Evade();
		}

		/// <summary>
		/// Rebuilds the effect from its type and duration; the tick is half the duration, e.g. 4 s
		/// gives 2 s ticks, and every other field keeps its default.
		/// </summary>
		[PunRPC]
		public void StatusEffect_RPC(StatusEffectType effectType, float time) {
			StatusEffectStats iStats = new StatusEffectStats();
			iStats.duration = time;
			iStats.tickDuration = time / 2;
			iStats.effectType = effectType;
			characterStats.livingForm.statusEffectsManager.StartEffect(iStats, characterStats.livingForm);
		}
	}
}
