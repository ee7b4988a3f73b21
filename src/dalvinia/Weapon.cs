/*
 * Runs one weapon held by the local player, another player's avatar or an enemy. Awake sets its
 * stats from a base stats asset and then from a weapons database record; LoadStatsFromStats can
 * replace them, and ModifyWeaponStats scales damage by power level once. Start builds pools of
 * FMOD shooting sounds. After SetTargetPosition, StartShooting runs the Shooting coroutine, which
 * fires pooled projectiles or a damaging beam until it is stopped or the magazine runs dry, then
 * hands over to Reloading, which may start Shooting again. The flags started, reloadStarted and
 * shootingNeedToStop are shared by these coroutines, and OnDisable and OnEnable use them to settle
 * a reload that was cut off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using FMOD.Studio;
using FMODUnity;

namespace dalvinia
{
	/// <summary>
	/// Chooses which shooting sound pool Start builds and SoundShoot plays. It is copied onto each
	/// fired projectile. Only the local value can turn a shot back toward the shooting point, and
	/// an enemy owner lifts the power level cap in ModifyWeaponStats.
	/// </summary>
	public enum EWeaponOwner
	{
		local,
		otherplayer,
		enemy
	}

	public class Weapon : MonoBehaviour {
		public delegate void VoidDelegate();

		[Header("Current Weapon Stats")]
		public ECardWeaponType weaponCardType;
		public EBaseWeaponStatsWeaponType weaponType;
		/// <summary>
		/// When set, Awake copies its damage, timings, range, spread and ammo counts first; a
		/// database record named by weaponNameInBase then overwrites most of them.
		/// </summary>
		public BaseWeaponStats baseStats;

		public bool shootForward;
		public bool rotateToTarget;
		public Animator animatorWeapon;
		[HideInInspector]
		public Animator animator;
		public int weaponAnimationType;     // 0 - from righ to left; 1 - from up to down;
		[HideInInspector]
		public PlayerAttackTarget attackMarkerObject;
		[HideInInspector]
		public Transform attackTarget;

		public Damage damage;
		public float comboMultiplier;
		/// <summary>
		/// Left empty, Awake skips the database lookup and the weapon keeps its base stats or
		/// inspector values.
		/// </summary>
		public string weaponNameInBase = string.Empty;
		public float impactForce = 12f;
		/// <summary>
		/// AddAmmo multiplies the pickup count by this, so it is the number of rounds in one pack.
		/// </summary>
		public int currentAmmoPerPack = 1;
		public float movementSpeedBuff = 1f;

		public float reloadTime;    // seconds; weapon reloads clip in this time
		/// <summary>
		/// Time.time when Reloading began; OnDisable and OnEnable compare it with the current time
		/// to decide whether a reload that was cut off counts as finished.
		/// </summary>
		float reloadStartedAt;
		public bool reloadStarted;
		public bool autoreloadAllowed = false;    // reload starts itself if this is true and fires stops
		public float attackPrepare;                     // weapon must be ready (prepared) at leats X seconds before attack
		public bool useAttackPrepareOnlyOncePerAttack = false;
		public float attackSpeed;                       // how often weapon make attacks
		public float attackRange;                       // weapon trys to attack when target is closer than this distance
		public float minrange, maxrange;
		public float attackSpread;                      // how much randomness is attack - 0 - no randomness, 30 - pretty much spread
		public float attackBlastRadius;                 // 0 - direct attack on target; 3.5 - blast radius weapon (grenade launcher)
		public Projectile prefabProjectile;             // projectile, that weapon firing
		public Projectile[] meleeProjectiles;
		public LivingForm owner;                        // player that holds weapon
		public int enemyTo;                          // this parameter indicates is the weapon owner enemy to target or not
		public bool fakeDamage = false;					// damage is fake or real
		/// <summary>
		/// Projectiles fired per volley; a volley costs one magazine round however many pellets it
		/// has.
		/// </summary>
		public int pellets;
		/// <summary>
		/// A maximum of 0 means the magazine never ends the Shooting loop and StartReloading
		/// refuses to run.
		/// </summary>
		public int currentAmmoMagazine, currentAmmoMagazineMax;
		
		/// <summary>
		/// Reserve rounds outside the magazine: Reload draws from them and AddAmmo refills them up
		/// to currentAmmoMax.
		/// </summary>
		public int currentAmmo;
		public int currentAmmoMax;
		[Tooltip("percentage of pellets without accuracy debuff")]
		public float pelletAccuracyAdjust;

		float lastShotTime;                     // last shot time
		[HideInInspector]
		public bool started;

		[Header("Graphics")]
		public GameObject objectGraphicModel;			//	gun model
		public GameObject prefabHolsterModel;		// 	model on player's back and legs
		public Transform shootingPoint;                 // point, from which weapon shooting
		public Transform leftHandIK;					// target for iK of left hand
		public Transform rightHandIK;                   // target for iK of right hand
		public GameObject trailObject;                  // trail object, for example - light sword trail (only for melee weapon types)
		[Header("Laser Weapon")]
		public bool useAsLaserWeapon = false;			// laser weapon, using only with reloading
		public Transform laserWeaponPoint;
		public GameObject laserWeaponDamageCollider;
		public GameObject laserWeaponCollisionEffect;


		public GameObject target;								// target to shoot at
		CharacterStats targetStats;
		AI_StateController targetStateController;

		[Header("Buffs (0.1 = 10%)")]
		public float damageBuff;
		public float speedBuff;
		public float rangeBuff;
		public float accuracyBuff;
		public float reloadBuff;
		public float magazineBuff;
		public float maxBulletsBuff;
		public float critMultBuff;
		public float critChanceBuff;

		[Header("Visuals")]
		public UnityEvent animationAttackEnded;
		public List<Renderer> renderers;
		public ParticleSystem muzzleFlashParticles;
		public GameObject muzzleFlashObject;
		public GameObject swordWaveEffect;
		public ParticleSystem swordWaveEffectParticles;
		public GameObject[] swordWaveEffectAdditional;
		public ParticleSystem[] swordWaveEffectParticlesAdditional;

		[Header("Sounds")]
		[FMODUnity.EventRef]
		public string FMODEvent_Shoot_Local;
		/// <summary>
		/// Pools of event instances, one per owner type; Start fills only the one that matches
		/// weaponOwner, so each of the other two stays null.
		/// </summary>
		List<WeaponSoundPoolItem> eventInstances_Shoot_Local;
		[FMODUnity.EventRef]
		public string FMODEvent_Shoot_Enemy;
		List<WeaponSoundPoolItem> eventInstances_Shoot_Enemy;
		[FMODUnity.EventRef]
		public string FMODEvent_Shoot_OtherPlayer;
		List<WeaponSoundPoolItem> eventInstances_OtherPlayer;

		[Header("")]
		public int instancesCount = 10;
		[FMODUnity.EventRef]
		public string FMODEvent_Cock;
		EventInstance eventInstance_Cock;
		[FMODUnity.EventRef]
		public string FMODEvent_MagIn;
		EventInstance eventInstance_MagIn;
		[FMODUnity.EventRef]
		public string FMODEvent_MagOut;
		EventInstance eventInstance_MagOut;
		[FMODUnity.EventRef]
		public string FMODEvent_SniperAim;
		EventInstance eventInstance_SniperAim;

		public EWeaponOwner weaponOwner;

		[Header("Laser")]
		Coroutine laserCoroutine;
		Coroutine laserColorCoroutine;
		/// <summary>
		/// End point of the aim laser or beam, recomputed each tick by LaserEnumerator and
		/// LaserWeaponEnumerator.
		/// </summary>
		Vector3 laserTargetPos;
		public Transform laserPoint;								// from which transform to draw laser
		public GameObject laserQuad;								// laser pref
		/// <summary>
		/// Current laser width; LaserColorEnumerator grows it while aiming and TargetLaser resets
		/// it to lazerSize.
		/// </summary>
		public float laserScale = 0.04f;
		/// <summary>
		/// Base laser width, copied from laserScale in Awake before any growth.
		/// </summary>
		float lazerSize = 0.01f;
		public bool drawLaserFromPointToPoint;
		public bool stopLaserAfterShot;
		public bool changeColors;
		[ColorUsage(true,true)]
		public Color laserDefaultColor;
		[ColorUsage(true,true)]
		public Color laserAttackColor;
		Renderer laserRenderer;
		/// <summary>
		/// Set by StopShooting and at the end of Shooting; the Shooting loop checks it between
		/// shots, and Reloading starts Shooting again only while it is false.
		/// </summary>
		bool shootingNeedToStop;

		[HideInInspector]
		public ReloadingIndicator reloadingIndicator;
		public Renderer[] weaponMeshRenderer;

		public string colorsString;
		public GameObject nightLamp;

		[HideInInspector]
		public float aiSpreadModificator = 1f;

		/// <summary>
		/// Called by StartReloading after the animator is told to reload and before the Reloading
		/// coroutine starts.
		/// </summary>
		public VoidDelegate d_reloadingStarted;
		public ShakeTransformEventData cameraShakeProfile;
		public bool useSniperAmSoundAsPrepareSound = false;

		public bool forceMiss = false;		// forces bullets to fly around a target (used for some bosses)
		public bool predictMovement;

		public SkinCombiner weaponSkinCombiner;

		public int powerLevel = 1;
		int usedPowerLevel = 1;
		/// <summary>
		/// Set by ModifyWeaponStats so power scaling is applied once; it also makes
		/// LoadStatsFromStats ignore later calls.
		/// </summary>
		bool statsAlreadyModified = false;
		/// <summary>
		/// True on the first shot after a start or a reload, so the attack prepare delay can run
		/// once per burst when useAttackPrepareOnlyOncePerAttack is set.
		/// </summary>
		bool firstAfterStarted;

		/// <summary>
		/// Handle of the running beam coroutine; null means none runs, which lets Shooting start at
		/// most one.
		/// </summary>
		Coroutine _cLaserWeaponEnumerator = null;

		/// <summary>
		/// Attack range saved before a timed extension; a value above 0 marks an extension in
		/// progress.
		/// </summary>
		public float weaponRangeExtention;

		void Awake()
		{
			if( nightLamp && GameRoomManager.instance ){
				nightLamp.SetActive(GameRoomManager.instance.isNightRoom);
			}

			if( laserQuad ){
				laserRenderer = laserQuad.GetComponent<Renderer>();
			}
			
			// laserScale changes during aiming, so its inspector value is kept here as the width
			// to reset to.
			lazerSize = laserScale;

            // A fresh Damage object per instance, so CopyFrom and the database values write into
            // this weapon's own copy.
            damage = new Damage();

            if (baseStats)
            {
                damage.CopyFrom(baseStats.damage);
                attackPrepare = baseStats.attackPrepare;
                attackSpeed = baseStats.attackSpeed;
                attackRange = baseStats.attackRange;
                attackBlastRadius = baseStats.attackBlastRadius;
                attackSpread = baseStats.attackSpread;
                reloadTime = baseStats.reloadTime;
                currentAmmoMagazine = baseStats.ammoMagazine;
                currentAmmoMagazineMax = baseStats.ammoMagazine;
                currentAmmo = baseStats.ammoMax;
                currentAmmoMax = baseStats.ammoMax;
            }

		//	load weapon balance from WeaponsDatabase
			if( WeaponsDatabase.instance && weaponNameInBase.Length > 0 ){
				JSONWeapon jw = WeaponsDatabase.instance.GetWeaponData( weaponNameInBase );
				if( jw != null ){
					// Each stat is the database value plus its buff share: a damage of 20 with
					// damageBuff 0.25 gives 25.
					this.damage.damageImpact = (jw.damage) + ((jw.damage)*damageBuff);
					this.damage.critChance = (jw.critchance) + ((jw.critchance)*critChanceBuff);
					this.damage.critMultiplier = (jw.critmult) + ((jw.critmult)*critMultBuff);
					this.attackSpeed = (jw.speed) + ((jw.speed)*speedBuff);
					this.attackRange = (jw.range) + ((jw.range)*rangeBuff);
					this.minrange = (jw.minrange) + ((jw.minrange)*rangeBuff);
					this.maxrange = (jw.maxrange) + ((jw.maxrange)*rangeBuff);
					this.attackSpread = (jw.accuracy) + ((jw.accuracy)*accuracyBuff);
					// Magazine size is rounded after buffing: magsize 12 with magazineBuff 0.3
					// gives 15.6, rounded to 16, and the magazine starts full.
					this.currentAmmoMagazineMax = Mathf.RoundToInt( (float)(jw.magsize) + ((float)(jw.magsize)*magazineBuff) );
					this.currentAmmoMagazine = Mathf.RoundToInt( (float)(jw.magsize) + ((float)(jw.magsize)*magazineBuff) );
					this.reloadTime = (jw.reloadtime) + ((jw.reloadtime)*reloadBuff);
					this.currentAmmoMax = Mathf.RoundToInt( (float)(jw.bulletsmax) + ((float)(jw.bulletsmax)*maxBulletsBuff) );
					// Pellet count takes no buff.
					this.pellets = Mathf.RoundToInt( (float)jw.pellets );
					if( this.pellets > 1 ){
						Debug.Log("PELLETS!");
					}
					this.currentAmmo = Mathf.RoundToInt( (float)(jw.bulletsmax) + ((float)(jw.bulletsmax)*maxBulletsBuff) );

				//	FMODEventNames
					if( jw.fmodeventshootlocal != null ){
						FMODEvent_Shoot_Local = jw.fmodeventshootlocal;
					}
					if( jw.fmodeventshootenemy != null ){
						FMODEvent_Shoot_Enemy = jw.fmodeventshootenemy;
					}
					if( jw.fmodeventshoototherplayer != null ){
						FMODEvent_Shoot_OtherPlayer = jw.fmodeventshoototherplayer;
					}
					if( jw.fmodeventcock != null ){
						FMODEvent_Cock = jw.fmodeventcock;
					}
					if( jw.fmodeventmagin != null ){
						FMODEvent_MagIn = jw.fmodeventmagin;
					}
					if( jw.fmodeventmagout != null ){
						FMODEvent_MagOut = jw.fmodeventmagout;
					}
				}
			}
		}


		/// <summary>
		/// Scales damage once per instance by the power level, capped for non-enemy owners by the
		/// level's maximum and raised to at least 1; a power level of 1 leaves damage unchanged.
		/// </summary>
		public void ModifyWeaponStats(EWeaponOwner owner = EWeaponOwner.local)
		{
			if( statsAlreadyModified ){
				return;
			}
			statsAlreadyModified = true;
			
			int pl = this.powerLevel;

			// With powerLevel 5 and a level maximum of 3, a local or other player's weapon uses 3,
			// while an enemy's keeps 5.
			if( GameRoomManager.instance.levelGenerator.levelPowerMax < (this.powerLevel) && owner != EWeaponOwner.enemy ){
				pl = GameRoomManager.instance.levelGenerator.levelPowerMax;
			}
			if( pl < 1 ){
				pl = 1;
			}
			usedPowerLevel = pl;

			// Damage grows by (pl - 1) times the factor: damage 20, pl 3 and a factor of 0.1 give
			// 20 + 20 * 2 * 0.1 = 24.
			this.damage.damageImpact = damage.damageImpact + ( damage.damageImpact * (pl-1) * PhotonGameManager.instance.parameters.powerLevelDemodificatorForWeapons );
		}
		

		/// <summary>
		/// Creates the FMOD event instances once. The shooting pool is built for the owner type
		/// only, and only when its event name is longer than one character, so SoundShoot logs an
		/// error if the matching pool was never made.
		/// </summary>
		void Start(){
			// sounds
			if(weaponOwner == EWeaponOwner.local && FMODEvent_Shoot_Local.Length > 1){
				eventInstances_Shoot_Local = new List<WeaponSoundPoolItem>();
				for(int i = 0; i < instancesCount; i++){
					try{
						EventInstance ei = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_Shoot_Local);
						WeaponSoundPoolItem wspi = new WeaponSoundPoolItem();
						// A speed buff lowers the pitch: speedBuff 0.1 gives 1 - 0.175 = 0.825.
						ei.setPitch( 1f + ( -speedBuff*1.75f ) );
						wspi.eventInstance = ei;
						eventInstances_Shoot_Local.Add( wspi );
					}catch(FMODUnity.EventNotFoundException){
						break;
					}
				}
			}else if(weaponOwner == EWeaponOwner.enemy && FMODEvent_Shoot_Enemy.Length > 1){
				eventInstances_Shoot_Enemy = new List<WeaponSoundPoolItem>();
				for(int i = 0; i < instancesCount; i++){
					try{
						EventInstance ei = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_Shoot_Enemy);
						WeaponSoundPoolItem wspi = new WeaponSoundPoolItem();
						wspi.eventInstance = ei;
						eventInstances_Shoot_Enemy.Add( wspi );
					}catch(FMODUnity.EventNotFoundException){
						break;
					}
				}
			}else if(weaponOwner == EWeaponOwner.otherplayer && FMODEvent_Shoot_OtherPlayer.Length > 1){
				eventInstances_OtherPlayer = new List<WeaponSoundPoolItem>();
				for(int i = 0; i < instancesCount; i++){
					try{
						EventInstance ei = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_Shoot_OtherPlayer);
						WeaponSoundPoolItem wspi = new WeaponSoundPoolItem();
						ei.setPitch( 1f + ( -speedBuff*1.75f ) );
						wspi.eventInstance = ei;
						eventInstances_OtherPlayer.Add( wspi );
					}catch(FMODUnity.EventNotFoundException){
						break;
					}
				}
			}

			if(FMODEvent_Cock.Length > 1){
				eventInstance_Cock = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_Cock);
			}
			if(FMODEvent_MagIn.Length > 1){
				eventInstance_MagIn = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_MagIn);
			}
			if(FMODEvent_MagOut.Length > 1){
				eventInstance_MagOut = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_MagOut);
			}
			if(FMODEvent_SniperAim.Length > 1){
				eventInstance_SniperAim = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_SniperAim);
			}

			// Wave effects are moved under the owner so they follow the character, which is why
			// OnDestroy must destroy them separately.
			if(swordWaveEffect != null && owner != null){
				swordWaveEffect.transform.parent = owner.transform;
				swordWaveEffect.transform.localPosition = Vector3.zero;
				swordWaveEffect.transform.localEulerAngles = Vector3.zero;
			}

			if(swordWaveEffectAdditional.Length > 0 && owner != null){
				foreach(GameObject g in swordWaveEffectAdditional){
					g.transform.parent = owner.transform;
					g.transform.localPosition = Vector3.zero;
					g.transform.localEulerAngles = Vector3.zero;
				}
			}
		}

		/// <summary>
		/// The wave effects are no longer children of this object, so they would outlive the weapon
		/// unless destroyed here.
		/// </summary>
		void OnDestroy(){
			if(swordWaveEffect != null){
				Destroy(swordWaveEffect);
			}
			if(swordWaveEffectAdditional.Length > 0){
				foreach(GameObject g in swordWaveEffectAdditional){
					Destroy(g);
				}
			}
		}

		/// <summary>
		/// Ignored while a burst or reload is running. A non-melee weapon with an empty magazine
		/// starts a reload instead of firing.
		/// </summary>
		public void StartShooting(){
			if(started){
				return;
			}

			if(reloadStarted){
				return;
			}
			firstAfterStarted = true;
			if(currentAmmoMagazine == 0 && weaponType != EBaseWeaponStatsWeaponType.melee){
				StartReloading();
				return;
			}

			lastShotTime = Time.time;

			started = true;
			shootingNeedToStop = false;
			
			StartCoroutine("Shooting");
		}

		/// <summary>
		/// Only raises the stop flag: the Shooting loop ends at its next check, so a shot already
		/// inside its attack prepare wait still fires. Resetting firstAfterStarted makes the next
		/// burst prepare again.
		/// </summary>
		public void StopShooting(){
			firstAfterStarted = true;
			shootingNeedToStop = true;
			lastShotTime = Time.time;
			if( !started ){
				return;
			}
		}

		/// <summary>
		/// Returns false without side effects when a reload is running, the magazine has no
		/// capacity, or it is already full; otherwise it sets the animation speed, shuts any beam
		/// and starts the Reloading coroutine.
		/// </summary>
		public bool StartReloading(){
			if(reloadStarted){
				return false;
			}

			if(currentAmmoMagazineMax == 0)
			{
				return false;
			}

			if(currentAmmoMagazine == currentAmmoMagazineMax)
			{
				return false;
			}

			if( animator && animator.gameObject.activeSelf ){
				// The animation speed scales inversely with reload time: reloadTime 1.65 gives a
				// multiplier of 2.
				animator.SetFloat("ReloadMultiplier",  (3.3f/this.reloadTime) );
			}
			if( animator && animator.gameObject.activeSelf ){
				animator.SetTrigger("Reloading");
			}

			if(d_reloadingStarted != null){
				d_reloadingStarted();
			}

			// A reload cuts the damaging beam off at once, and the beam coroutine handle is
			// cleared so the next burst can start a new one.
			if( laserWeaponDamageCollider ){
				laserWeaponDamageCollider.SetActive( false );	
			}
			if( laserWeaponCollisionEffect ){
				laserWeaponCollisionEffect.SetActive( false );
			}
			if(_cLaserWeaponEnumerator != null){
				StopCoroutine(_cLaserWeaponEnumerator);
				_cLaserWeaponEnumerator = null;
			}

			StartCoroutine("Reloading");
			return true;
		}
		
		/// <summary>
		/// Burst loop: each pass shows the aim laser, waits the prepare time, fires one volley and
		/// spends one round, then waits attackSpeed. When it ends it clears the target and the
		/// started flag, and starts a reload if the magazine is empty.
		/// </summary>
		IEnumerator Shooting(){

			if( animatorWeapon != null ){
				animatorWeapon.SetBool( "Ready", true );
				animatorWeapon.SetTrigger( "Shoot" );
			}

			// Runs while there is a target, or the owner is another player, or shootForward is
			// set; the loop stops on the stop flag or an empty magazine, and a magazine maximum of
			// 0 never empties.
			while( (target || weaponOwner == EWeaponOwner.otherplayer || shootForward) && shootingNeedToStop == false && (currentAmmoMagazine > 0 || currentAmmoMagazineMax == 0) ){

// targeting laser
				TargetLaser();
// attack prepare
				if( attackPrepare > 0 ){
					if( useAttackPrepareOnlyOncePerAttack == false || firstAfterStarted == true ){
						if( useSniperAmSoundAsPrepareSound && eventInstance_SniperAim.isValid() ){
							eventInstance_SniperAim.set3DAttributes( RuntimeUtils.To3DAttributes(this.gameObject) );
							eventInstance_SniperAim.start();
							firstAfterStarted = false;
						}
						firstAfterStarted = false;
						yield return new WaitForSeconds( attackPrepare );
					}
				}

// create projectile
				if( ProjectilesPoolManager.instance && prefabProjectile ){
					if( muzzleFlashParticles ){
						muzzleFlashParticles.Play();
					}
					if( muzzleFlashObject ){
						muzzleFlashObject.SetActive( true );
					}
					// Spread grows by 1.4 when the target is closer than minrange or farther than
					// maxrange, then is multiplied by aiSpreadModificator; a target at 2 with
					// minrange 4 and a modifier of 1.5 gives 2.1.
					float aiSpreadModificatorMultipled = 1f;
					if( target ){
						float dis = Vector3.Distance(target.transform.position, this.transform.position);
						if( dis < this.minrange ){
							aiSpreadModificatorMultipled = 1.4f;
						}else if( dis > maxrange ){
							aiSpreadModificatorMultipled = 1.4f;
						}
					}
					aiSpreadModificatorMultipled *= this.aiSpreadModificator;
					if( useAsLaserWeapon == false )
					{
						// Number of accurate pellets, kept between 0 and pellets and at least 1
						// when the adjust is above 0: 6 pellets with 0.1 rounds to 1.
						int acc = Mathf.RoundToInt((float)pellets * pelletAccuracyAdjust);
						if( acc > pellets ){
							acc = pellets;
						}else if( acc == 0 && pelletAccuracyAdjust > 0 ){
							acc = 1;
						}else if( acc < 0 ){
							acc = 0;
						}

						for(int i = 0; i < pellets; i ++)
						{
							Projectile p = ProjectilesPoolManager.instance.GetProjectileInstance( prefabProjectile );
							if( !p ){
								Debug.Log("there was no free bullet instance");
								continue;
							}
							p.comboMultiplier = this.comboMultiplier;
							p.transform.position = shootingPoint.position;
							p.transform.rotation = shootingPoint.rotation;
							p.weaponOwner = this.weaponOwner;
							p.impactForce = this.impactForce;

							// Pellets are aimed at the target only within 20 units and when not
							// firing straight ahead: at the marker's predicted position when there
							// is one, otherwise at the target, led by 1.5 times its planar speed
							// if predictMovement is set. The aim point is 0.2 above a sitting
							// target and 2.2 above any other.
							if( target && shootForward == false && Vector3.Distance(this.transform.position, target.transform.position) < 20f ){
								if( attackMarkerObject ){
									if( targetStateController && targetStateController.isSitting ){
										p.transform.LookAt( attackMarkerObject.GetPredictedPosition() + Vector3.up * 0.2f );
									}else{
										p.transform.LookAt( attackMarkerObject.GetPredictedPosition() + Vector3.up * 2.2f );
									}
									if( muzzleFlashParticles ){
										muzzleFlashParticles.transform.LookAt( attackMarkerObject.GetPredictedPosition() + Vector3.up * 2.2f );
										muzzleFlashParticles.transform.Rotate( Vector3.up, -90f );
									}
								}else{
									if( predictMovement && targetStats && targetStats.characterMovement ){
										Vector3 targetMoveVec = Vector3.zero;
										targetMoveVec.x = targetStats.characterMovement.moveSpeedVec.x;
										targetMoveVec.y = 0f;
										targetMoveVec.z = targetStats.characterMovement.moveSpeedVec.y;
										p.transform.LookAt( target.transform.position + Vector3.up * 2.2f + (targetMoveVec*1.5f) );
									}else{
										p.transform.LookAt( target.transform.position + Vector3.up * 2.2f );								
									}
								}
								// For the local player, aim that would turn a shot more than 35
								// degrees from the shooting point is dropped, and the shot flies
								// along the shooting point.
								if( weaponOwner == EWeaponOwner.local && Quaternion.Angle( p.transform.rotation, shootingPoint.rotation ) > 35f )
								{
									p.transform.rotation = shootingPoint.rotation;
									if( muzzleFlashParticles ){
										muzzleFlashParticles.transform.rotation = shootingPoint.rotation;
										muzzleFlashParticles.transform.Rotate( Vector3.up, -90f );
									}
								}
							}

							// Pellets with an index from acc upward get a random yaw within plus
							// or minus the scaled spread; the first acc pellets keep their aim.
							if(forceMiss == false && i > acc - 1 ){
								p.transform.Rotate (0, UnityEngine.Random.Range (-attackSpread * aiSpreadModificatorMultipled, attackSpread * aiSpreadModificatorMultipled), 0);
							}else if(forceMiss == true){
								// A forced miss always turns the shot between 8 and 12 degrees to
								// one side: a roll of -3 becomes -8 and a roll of 5 becomes 8.
								float missModificator = UnityEngine.Random.Range (-12f, 12f);
								if( missModificator <= 0 && missModificator > -8 ){
									missModificator = -8;
								}else if( missModificator > 0 && missModificator < 8 ){
									missModificator = 8;
								}
								p.transform.Rotate (0, missModificator, 0);
							}
							p.fakeDamage = fakeDamage;
							p.SetupDamage(damage, enemyTo, owner);
							p.gameObject.SetActive(true);
						}

						// One camera shake per volley, not per pellet.
						if(cameraShakeProfile != null && GameRoomManager.instance.cameraShake != null){
							GameRoomManager.instance.cameraShake.AddShakeEvent( cameraShakeProfile, this.transform );
						}

					}else if( useAsLaserWeapon == true ){
						// A beam weapon starts its beam coroutine only if none is running; the
						// beam then lasts until the target is gone, while the loop keeps spending
						// a round per attackSpeed interval.
						if( _cLaserWeaponEnumerator == null ){
							_cLaserWeaponEnumerator = StartCoroutine( LaserWeaponEnumerator() );	
						}
					}
// sound
					SoundShoot();
// decrement bullets inside magazine
					currentAmmoMagazine--;
				}

				// Hides the aim laser after each shot, which also stops LaserColorEnumerator from
				// scheduling itself again; TargetLaser shows it again on the next pass.
				if(laserCoroutine != null){
					laserQuad.SetActive(false);
				}

				// Leaving here skips the attackSpeed wait, so an empty magazine goes straight to
				// the reload below.
				if(currentAmmoMagazine <= 0 && currentAmmoMagazineMax != 0){
					break;
				}

				yield return new WaitForSeconds(attackSpeed);
			}

			if( weaponOwner != EWeaponOwner.enemy ){
				Debug.Log("shooting ended" + Time.time);
			}

			// Clearing the target and setting the stop flag mean a reload started below will not
			// restart shooting; a new burst needs SetTargetPosition and StartShooting again.
			target = null;
			started = false;
			if( !target ){
				shootingNeedToStop = true;
			}

			if( currentAmmoMagazine <= 0 ){
				StartReloading();
			}
			firstAfterStarted = false;
		}

		/// <summary>
		/// Counts down reloadTime frame by frame while updating the indicator, then refills the
		/// magazine with Reload. It starts Shooting directly if no stop was asked for, as when
		/// StartShooting began a reload on an empty magazine.
		/// </summary>
		IEnumerator Reloading() {
			if( reloadingIndicator ){
				reloadingIndicator.gameObject.SetActive(true);
			}

			reloadStarted = true;

			bool wasLaser = false;
			// Stops the aim laser and its coroutines so the laser does not show during the reload.
			if( laserQuad )
				wasLaser = laserQuad.activeInHierarchy;
			
			if(wasLaser){
				laserQuad.SetActive(false);
				if(laserCoroutine != null){
					StopCoroutine(laserCoroutine);
				}
				if(laserColorCoroutine != null){
					StopCoroutine(laserColorCoroutine);
				}
			}

			if( animator ){
				animator.SetBool( "Reloading", true );
			}
			
			reloadStartedAt = Time.time;
			float reloadTimer = reloadTime;
			// The loop runs until the timer goes below 0, and the indicator value 1 - reloadTimer
			// / reloadTime rises from about 0 to about 1: with reloadTime 2 and 0.5 s left it
			// shows 0.75.
			while( reloadTimer >= 0 ){
				reloadTimer -= Time.deltaTime;
				if( reloadingIndicator ){
					reloadingIndicator.SetReloadingState( 1f - ( (1f/reloadTime) ) * reloadTimer );
				}
				yield return null;
			}

			if( reloadingIndicator ){
				reloadingIndicator.gameObject.SetActive(false);
			}
			
			Reload();
			reloadStarted = false;
			firstAfterStarted = true;
			if( shootingNeedToStop.Equals(false) ){
				StartCoroutine("Shooting");
			}
		}
		
		/// <summary>
		/// Shows the aim laser and restarts its stretch and colour coroutines when there is a laser
		/// quad, a target, a laser point and no reload; otherwise it only hides the quad. Shooting
		/// calls it before every shot.
		/// </summary>
		public void TargetLaser(){
			if( laserQuad && target && laserPoint && reloadStarted == false )
			{
				if(laserCoroutine != null){
					StopCoroutine(laserCoroutine);
				}
				if(laserColorCoroutine != null){
					StopCoroutine(laserColorCoroutine);
				}
				laserScale = lazerSize;
				if( changeColors )
					laserRenderer.material.SetColor("_EmissionColor", laserDefaultColor);
				laserQuad.SetActive(true);
				// The aim sound plays only when the target has CharacterStats that mark it as a
				// real player.
				if( eventInstance_SniperAim.isValid() ){
					CharacterStats cs = target.GetComponent<CharacterStats>();
					if( cs && cs.itIsNotRealPlayer == false ){
						eventInstance_SniperAim.set3DAttributes( RuntimeUtils.To3DAttributes(this.gameObject) );
						eventInstance_SniperAim.start();
					}
				}
				laserCoroutine = StartCoroutine(LaserEnumerator());
				laserColorCoroutine = StartCoroutine(LaserColorEnumerator());
			}else if( laserQuad ){
				laserQuad.SetActive(false);
			}
		}

		/// <summary>
		/// Keeps the aim laser stretched toward the target while there is one, optionally turning
		/// the weapon toward it.
		/// </summary>
		IEnumerator LaserEnumerator(){

			while(target){
				if(rotateToTarget == true && target != null){
					Quaternion startRot = this.transform.rotation;
					this.transform.LookAt( target.transform );
					Quaternion endRot = this.transform.rotation;
					// Turns 20 percent of the remaining angle per tick, so the weapon eases toward
					// the target rather than snapping.
					this.transform.rotation = Quaternion.Lerp( startRot, endRot, 0.2f );
				}

				if(drawLaserFromPointToPoint == false){	
					laserTargetPos = target.transform.position;
					laserTargetPos.y = laserPoint.transform.position.y;
					// The flat laser is clamped to 6 units: a target 10 units away puts the end 6
					// units along the same direction.
					if( Vector3.Distance(laserPoint.transform.position, laserTargetPos) > 6f ){
						laserTargetPos = laserPoint.transform.position + (laserTargetPos - laserPoint.transform.position).normalized * 6f; 
					}
					Strech(laserQuad, laserPoint.transform.position, laserTargetPos, false);
					yield return new WaitForSeconds (0.01f);
				}else{
					Strech(laserQuad, laserPoint.transform.position, target.transform.position + Vector3.up * 2f, false);
					yield return null;					
				}
			}
		}

		/// <summary>
		/// Widens the laser by 0.001 per tick of about 0.01 s until it passes lazerSize + 0.001 *
		/// attackPrepare / 0.04, then switches to the attack colour; attackPrepare 0.4 gives about
		/// 10 steps, so the change comes after about a quarter of the prepare time.
		/// </summary>
		IEnumerator LaserColorEnumerator(){
			if(lazerSize+0.001f * (attackPrepare/4/0.01f) > laserScale){
				laserScale += 0.001f;
			}else{
				if( changeColors )
					laserRenderer.material.SetColor("_EmissionColor", laserAttackColor);
			}

			yield return new WaitForSeconds (0.01f);

			// Reschedules itself as a new coroutine while the laser is visible, storing each new
			// handle so TargetLaser and Reloading can stop the current one.
			if( laserQuad.activeInHierarchy ){
				laserColorCoroutine = StartCoroutine(LaserColorEnumerator());
			}
		}

		/// <summary>
		/// Keeps the damaging beam collider stretched from the beam point to the target and the hit
		/// effect at its end, until the target is gone or inactive; then it hides both and clears
		/// its handle.
		/// </summary>
		IEnumerator LaserWeaponEnumerator(){
			while( target && target.activeInHierarchy ){
				laserWeaponDamageCollider.SetActive( true );
				Vector3 pos = target.transform.position;
				pos.y = laserWeaponPoint.transform.position.y;

				// In flat mode the beam is cut short at the first hit on the Attackable or
				// Navigation layers; point-to-point mode skips this cast and always reaches the
				// target.
				LayerMask mask = LayerMask.GetMask("Attackable","Navigation");
				RaycastHit hit;
				if( Physics.Linecast( laserWeaponPoint.position, pos, out hit, mask ) ){
					pos = hit.point;
				}

				if(drawLaserFromPointToPoint == false){	
					laserTargetPos = pos;
					Strech(laserWeaponDamageCollider, laserWeaponPoint.transform.position, laserTargetPos, false);
					laserWeaponCollisionEffect.SetActive(true);
					laserWeaponCollisionEffect.transform.LookAt(laserWeaponPoint.transform.position);
					laserWeaponCollisionEffect.transform.position = laserTargetPos;
					yield return new WaitForSeconds (0.01f);
				}else{
					Strech(laserWeaponDamageCollider, laserWeaponPoint.transform.position, target.transform.position + Vector3.up * 2f, false);
					yield return null;					
				}
			}
			laserWeaponCollisionEffect.SetActive( false );
			laserWeaponDamageCollider.SetActive( false );
			_cLaserWeaponEnumerator = null;
		}

		/// <summary>
		/// Moves as many reserve rounds as fit into the magazine: magazine 3 of 12 with 20 in
		/// reserve gives 12 and 11; with 5 in reserve it gives 8 and 0.
		/// </summary>
		void Reload(){
			if( currentAmmo >= currentAmmoMagazineMax-currentAmmoMagazine ){
				currentAmmo -= ((currentAmmoMagazineMax-currentAmmoMagazine));
				currentAmmoMagazine = currentAmmoMagazineMax;
			}else{
				currentAmmoMagazine += currentAmmo;
				currentAmmo = 0;
			}

			if( animator ){
				animator.SetBool( "Reloading", false );
			}
			reloadStarted = false;
		}

	//	audio
		public void SoundShoot(){
			if(weaponOwner == EWeaponOwner.local && eventInstances_Shoot_Local == null){
				Debug.LogError("eventInstances_Shoot_Local is null on weapon " + gameObject.name);
			}
			if(weaponOwner == EWeaponOwner.enemy && eventInstances_Shoot_Enemy == null){
				Debug.LogError("eventInstances_Shoot_Enemy is null on weapon " + gameObject.name);
			}
			if(weaponOwner == EWeaponOwner.otherplayer && eventInstances_OtherPlayer == null){
				Debug.LogError("eventInstances_OtherPlayer is null on weapon " + gameObject.name);
			}

			FMOD.Studio.PLAYBACK_STATE playbackState;

			if(weaponOwner == EWeaponOwner.local && eventInstances_Shoot_Local != null){
				for(int i = 0; i < instancesCount; i ++){
					if( eventInstances_Shoot_Local.Count > i && eventInstances_Shoot_Local[i] != null ){
						eventInstances_Shoot_Local[i].eventInstance.getPlaybackState(out playbackState);
						bool isNotPlaying = !(playbackState == FMOD.Studio.PLAYBACK_STATE.PLAYING);
						if( eventInstances_Shoot_Local[i] != null && eventInstances_Shoot_Local[i].eventInstance.isValid() && isNotPlaying ){
							eventInstances_Shoot_Local[i].eventInstance.start();
							break;
						}
					}
				}
			}else if(weaponOwner == EWeaponOwner.enemy && eventInstances_Shoot_Enemy != null){
				for(int i = 0; i < instancesCount; i ++){
					if(eventInstances_Shoot_Enemy.Count > i && eventInstances_Shoot_Enemy[i] != null){
						eventInstances_Shoot_Enemy[i].eventInstance.getPlaybackState(out playbackState);
						bool isNotPlaying = !(playbackState == FMOD.Studio.PLAYBACK_STATE.PLAYING);
						if(eventInstances_Shoot_Enemy[i] != null && eventInstances_Shoot_Enemy[i].eventInstance.isValid() && isNotPlaying){
							eventInstances_Shoot_Enemy[i].eventInstance.set3DAttributes( RuntimeUtils.To3DAttributes(this.gameObject) );
							eventInstances_Shoot_Enemy[i].eventInstance.start();
							break;
						}
					}
				}
			}else if(weaponOwner == EWeaponOwner.otherplayer && eventInstances_OtherPlayer != null){
				for(int i = 0; i < instancesCount; i ++){
					if( eventInstances_OtherPlayer.Count > i && eventInstances_OtherPlayer[i] != null ){
						eventInstances_OtherPlayer[i].eventInstance.getPlaybackState(out playbackState);
						bool isNotPlaying = !(playbackState == FMOD.Studio.PLAYBACK_STATE.PLAYING);
						if( eventInstances_OtherPlayer[i] != null && eventInstances_OtherPlayer[i].eventInstance.isValid() && isNotPlaying ){
							eventInstances_OtherPlayer[i].eventInstance.set3DAttributes( RuntimeUtils.To3DAttributes(this.gameObject) );
							eventInstances_OtherPlayer[i].eventInstance.start();
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Settles a reload that was cut off: it is completed when more than four fifths of
		/// reloadTime has passed, for example 2.1 s out of 2.5 s. Without autoreload it is dropped;
		/// with autoreload, reloadStarted stays set so OnEnable can finish or restart it.
		/// </summary>
		void OnDisable(){
			if(reloadStarted == true && Time.time - reloadStartedAt > ((4*reloadTime)/5)){
				Reload();
			}

			if(autoreloadAllowed == false){
				reloadStarted = false;
			}
			started = false;

			if( reloadingIndicator ){
				reloadingIndicator.gameObject.SetActive(false);
			}

			if( swordWaveEffect ){
				swordWaveEffect.SetActive(false);
			}
			if(swordWaveEffectAdditional.Length > 0){
				foreach(GameObject g in swordWaveEffectAdditional){
					g.SetActive(false);
				}
			}

			if( laserQuad ){
				laserQuad.SetActive(false);
			}

			if( animator != null ){
				// Animator layer 1 is checked for a state tagged reloading so the reload animation
				// is stopped only when it is actually playing.
				if( animator.GetCurrentAnimatorStateInfo(1).IsTag("reloading") ){
					animator.SetTrigger("ReloadingStop");
				}
			}

			WeaponSoundsStop();

			if( laserWeaponDamageCollider ){
				laserWeaponDamageCollider.SetActive( false );
			}
			if( laserWeaponCollisionEffect ){
				laserWeaponCollisionEffect.SetActive( false );
			}
			if(_cLaserWeaponEnumerator != null){
				StopCoroutine(_cLaserWeaponEnumerator);
				_cLaserWeaponEnumerator = null;
			}

			// Ends a timed range extension at once by restoring the saved range.
			if(weaponRangeExtention > 0f)
			{
				attackRange = weaponRangeExtention;
			}
			weaponRangeExtention = 0f;
		}

		/// <summary>
		/// Shows the trail-free weapon and its wave effects again; an empty magazine on a non-melee
		/// weapon starts a reload right away.
		/// </summary>
		void OnEnable(){
			if( trailObject ){
				trailObject.SetActive(false);
			}
			if( swordWaveEffect ){
				swordWaveEffect.SetActive(true);
			}
			if(swordWaveEffectAdditional.Length > 0){
				foreach(GameObject g in swordWaveEffectAdditional){
					g.SetActive(true);
				}
			}
			// With autoreload a reload that was running while disabled completes once its full
			// time has passed, and starts again otherwise.
			if(autoreloadAllowed == false){
				reloadStarted = false;
			}else if(reloadStarted == true && Time.time - reloadStartedAt > reloadTime){
				Reload();
			}else if(reloadStarted == true){
				reloadStarted = false;
				StartReloading();
			}

			if(currentAmmoMagazine == 0 && weaponType != EBaseWeaponStatsWeaponType.melee){
				StartReloading();
			}
		}

		/// <summary>
		/// Passing null clears the target but leaves the cached state controller and stats of the
		/// previous target in place.
		/// </summary>
		public void SetTargetPosition(GameObject t){
			target = t;
			if(target != null){
				targetStateController = target.GetComponent<AI_StateController>();
			}

			if(target != null){
				targetStats = target.GetComponent<CharacterStats>();
			}
		}

		/// <summary>
		/// Plays the shooting sound and arms every melee hitbox with the current damage and owner
		/// for the length of the swing.
		/// </summary>
		public void AnimationAttackStarted(){
			if( trailObject ){
				trailObject.SetActive(true);
			}
			SoundShoot();

			foreach(Projectile meleeDmg in this.meleeProjectiles){
				meleeDmg.gameObject.SetActive(true);
				meleeDmg.fakeDamage = fakeDamage;
				meleeDmg.SetupDamage( damage, enemyTo, owner );
			}
		}

		/// <summary>
		/// Disarms the melee hitboxes and hides the trail before invoking the listeners.
		/// </summary>
		public void AnimationAttackEnded(){
			if( trailObject ){
				trailObject.SetActive(false);
			}
			foreach(Projectile meleeDmg in this.meleeProjectiles){
				meleeDmg.gameObject.SetActive(false);
			}
			animationAttackEnded.Invoke();
		}

		/// <summary>
		/// A count of 0 adds one pack and any other count adds that many packs, with the reserve
		/// capped at its maximum: 2 packs of 30 with 50 of 80 in reserve gives 80.
		/// </summary>
		public void AddAmmo(int ammo)
		{
			if(ammo == 0)
			{
				ammo = currentAmmoPerPack;
			}else{
				ammo *= currentAmmoPerPack;
			}
			currentAmmo += ammo;
			if( currentAmmo > this.currentAmmoMax ){
				currentAmmo = currentAmmoMax;	
			}
		}

		/// <summary>
		/// Only an exact match with the maximum counts as full.
		/// </summary>
		public bool DoYouNeedAmmo()
		{
			if( this.currentAmmo == this.currentAmmoMax ){
				return false;	
			}
			return true;
		}

		/// <summary>
		/// Centres the object between the two points, turns its right axis along the line and sets
		/// its x scale from the length, with y and z taken from laserScale.
		/// </summary>
		public void Strech (GameObject _sprite, Vector3 _initialPosition, Vector3 _finalPosition, bool _mirrorZ) {
			Vector3 centerPos = (_initialPosition + _finalPosition) / 2f;
			_sprite.transform.position = centerPos;
			Vector3 direction = _finalPosition - _initialPosition;
			
			direction = Vector3.Normalize(direction);
			
			_sprite.transform.right = direction;
			
			if(_mirrorZ)
				_sprite.transform.right *= -1;
			
			Vector3 sc = new Vector3(laserScale,laserScale,laserScale);
			// The length is divided by a fixed constant: endpoints 6 units apart give an x scale
			// of about 4.58.
			sc.x = Vector3.Distance(_initialPosition, _finalPosition) / 1.311277f;
			_sprite.transform.localScale = sc;
		}

		public void WeaponSound_Cock(){
			if(eventInstance_Cock.isValid()){
				eventInstance_Cock.start();
			}
		}

		public void WeaponSound_MagIn(){
			if(eventInstance_MagIn.isValid()){
				eventInstance_MagIn.start();
			}
		}

		public void WeaponSound_MagOut(){
			if(eventInstance_MagOut.isValid()){
				eventInstance_MagOut.start();
			}
		}

		/// <summary>
		/// Stops only the cock and magazine sounds; the shooting pool and the aim sound are left
		/// playing.
		/// </summary>
		public void WeaponSoundsStop(){
			if(eventInstance_Cock.isValid()){
				eventInstance_Cock.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			}
			if(eventInstance_MagIn.isValid()){
				eventInstance_MagIn.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			}
			if(eventInstance_MagOut.isValid()){
				eventInstance_MagOut.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			}
		}

		/// <summary>
		/// Takes the stats that the room inventory's cards gave the weapon (the ones Awake loads
		/// from the weapons database, with the damage's buffs and status effect), before
		/// ModifyWeaponStats scales them; like that scaling it runs once per instance.
		/// </summary>
		public void LoadStatsFromStats(WeaponStats in_weaponStats)
		{
			// Once ModifyWeaponStats has run this does nothing, so stats must be loaded first; it
			// does not set the flag itself and copies the values as given, with no buffs.
			if( statsAlreadyModified ){
				return;
			}
			damage.CopyFrom(in_weaponStats.damage);
			attackPrepare = in_weaponStats.attackPrepare;
			attackSpeed = in_weaponStats.attackSpeed;
			attackRange = in_weaponStats.attackRange;
			minrange = in_weaponStats.minrange;
			maxrange = in_weaponStats.maxrange;
			attackSpread = in_weaponStats.attackSpread;
			reloadTime = in_weaponStats.reloadTime;
			currentAmmoMagazine = in_weaponStats.currentAmmoMagazine;
			currentAmmoMagazineMax = in_weaponStats.currentAmmoMagazineMax;
			currentAmmo = in_weaponStats.currentAmmo;
			currentAmmoMax = in_weaponStats.currentAmmoMax;
			pellets = in_weaponStats.pellets;
		}

		/// <summary>
		/// Reads comma-separated pairs of two values joined by a colon; each entry's position picks
		/// a colour slot in the skin combiner, and the combiner is rebuilt whether or not there are
		/// colours.
		/// </summary>
		public void ApplyColors(){
			if( colorsString == null || colorsString.Length == 0 ){
				if( weaponSkinCombiner ){
					weaponSkinCombiner.Combine();
				}
				return;
			}
			// Empty entries still advance the slot: for "a:b,,c:d", slots 0 and 2 change and slot
			// 1 keeps its colour.
			string[] pairs = colorsString.Split(',');
			int colorId = 0;
			foreach(string pair in pairs){
				if( pair.Length > 0 ){
					string[] parts = pair.Split(':');

					// The palette database is taken from the menu's colour selection the first
					// time it is needed.
					if( UIMenuSingleton.instance != null && PhotonChatClient.instance != null && PhotonChatClient.instance.colorPalletesDatabase == null ){
						PhotonChatClient.instance.colorPalletesDatabase = UIMenuSingleton.instance.colorSelection.GetComponent<ColorPalletesDatabase>();	
					}
					Color newColor = PhotonChatClient.instance.colorPalletesDatabase.GetColorFor( parts[0], parts[1] );
					if( weaponSkinCombiner && weaponSkinCombiner.colors.Length > colorId ){
						weaponSkinCombiner.colors[colorId] = newColor;
					}

				}
				colorId ++;
			}
			if( weaponSkinCombiner ){
				weaponSkinCombiner.Combine();
			}
		}

		/// <summary>
		/// Replays a sword wave with a random tilt between -10 and 10 degrees; 0, or no extra
		/// effects, plays the main wave and any other number picks an extra effect starting at 1.
		/// </summary>
		public void ShowSwordWaveEffect(int effId = 0){
			if(swordWaveEffect == null || swordWaveEffectParticles == null){
				return;
			}

			if(effId == 0 || swordWaveEffectAdditional.Length == 0){
				swordWaveEffect.transform.localPosition = Vector3.zero;
				swordWaveEffect.transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.value*20f-10f);
				swordWaveEffectParticles.Stop();
				swordWaveEffectParticles.Play();
			}else{
				// Numbers past the end use the last extra effect: with 3 extras, effId 5 becomes
				// index 2.
				effId -= 1;
				if(swordWaveEffectAdditional.Length <= effId){
					effId = swordWaveEffectAdditional.Length-1;
				}
				swordWaveEffectAdditional[effId].transform.localPosition = Vector3.zero;
				swordWaveEffectAdditional[effId].transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.value*20f-10f);
				swordWaveEffectParticlesAdditional[effId].Stop();
				swordWaveEffectParticlesAdditional[effId].Play();
			}
		}
		
		/// <summary>
		/// Adds range for a while and restores it afterwards; a call made while an extension is
		/// running is ignored, so extensions never stack. With range 5, adding 3 gives 8 until the
		/// time is up.
		/// </summary>
		public void ExtendWeaponRangeForSomeTime(float range, float time)
		{
			if(weaponRangeExtention > 0f)
			{
				return;
			}
			weaponRangeExtention = attackRange;
			attackRange += range;
			StartCoroutine(WeaponRangeExtention(time));
		}

		/// <summary>
		/// Restores the range saved before the extension; OnDisable does the same if the weapon is
		/// disabled first.
		/// </summary>
		IEnumerator WeaponRangeExtention(float time)
		{
			yield return new WaitForSeconds(time);
			attackRange = weaponRangeExtention;
			weaponRangeExtention = 0f;
		}

	}
}
