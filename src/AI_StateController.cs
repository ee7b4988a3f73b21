/*
 * Runs one AI-controlled character by holding its current AI_State and passing this controller to
 * it, so state decisions and actions read and write the shared fields here: targets, cover,
 * bravery, attack flags and timers. Awake wires up weapons, the special skill, stealth materials,
 * FMOD sound instances and a hidden ragdoll, and ReInit runs from both Awake and every OnEnable to
 * reset health, bravery, state and flags for a fresh spawn. Damage enters through TakenDamage,
 * which updates the UI, bravery and target, then either alerts nearby NPCs or hands off to Death
 * or DeathWithShooting, both of which finish by reporting to the spawner. DoAttack starts
 * ShootSequence when a player is in reach and in sight, and doAttack stays true until that
 * sequence ends, which blocks further attack starts. Network samples arrive in
 * SyncPositionFromNetwork and are smoothed by lerp coroutines, while AnimatorMove turns agent or
 * network movement into animator parameters.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using dalvinia;

/// <summary>
/// This object deals with game logic and declarations of AI states.
///
/// Bring this together with our other four AI classes: AI_Decision (a Scriptable Object), 
/// AI_State (a Scriptable Object), AI_Action (a Scriptable Object), and AI_StateController.
/// </summary>
/// 

public class AI_StateController : MonoBehaviour
{
    // The current state for this object, as specified in the Unity editor.
    [Header("Pointers")]
    public AI_State currentState;
    /// <summary>
    /// ReInit copies this into currentState on every spawn, so it is the first state each life
    /// begins in.
    /// </summary>
    public AI_State spawnState;
    /// <summary>
    /// TransitionToState treats a request for this state as "stay": currentState, stateTimeElapsed
    /// and transition actions are all left untouched.
    /// </summary>
    public AI_State remainState; // A state Scriptable Object that simply returns true.
    public AI_State jumpInState;

    /// <summary>
    /// Awake hands this the livingForm before calling LoadWeapons, and most attack code reads the
    /// current weapon through it.
    /// </summary>
    public AI_Weapons weapons;
    public AI_Stats enemyStats;
    public LivingForm livingForm;
    /// <summary>
    /// Awake overwrites lootDrop with the component found on this object, so an inspector value is
    /// replaced by whatever GetComponent returns.
    /// </summary>
    public StatusEffectsVisual statusEffectsVisual;
    public EnemyLootDrop lootDrop;
    /// <summary>
    /// Origin for the sphere cast, overlap sphere and line-of-sight linecasts in DoAttack.
    /// </summary>
    public Transform eyes;

    /// <summary>
    /// Must be assigned before the unit can take damage, die or attack, because those paths call
    /// into it and read its PhotonView directly; the coroutine updates only skip state updates
    /// while it is missing.
    /// </summary>
    public AI_Spawner m_AI_Spawner;

    /// <summary>
    /// Optional: cheaper body prefab (body.prefab) that does not have inside it all AI_ scripts with models, audio and so on.
    /// </summary>
    public GameObject deathBodyPrefab;

    /// <summary>
    /// Optional: Ragdoll model to spawn when AI die.
    /// </summary>
    public GameObject deathBodyRagdollPrefab;
    /// <summary>
    /// Created once in Awake under the same parent as this object, kept inactive, and moved,
    /// activated and posed on each death instead of instantiating a new ragdoll.
    /// </summary>
    private GameObject deathBodyRagdollPrefabInstance;
    private TakeDamageBlink deathBodyRagdollPrefabTakeDamageBlink;
    /// <summary>
    /// Awake points it at lookRotationObject so the ragdoll can copy the live pose; Death copies
    /// the pose again just before showing the ragdoll.
    /// </summary>
    private RagdollController ragdollController;

    public Animator animator;

    [HideInInspector]
    public NavMeshAgent navMeshAgent;
    /// <summary>
    /// Fetched in Awake and blinked on every accepted hit in TakenDamage, so this object needs a
    /// TakeDamageBlink component.
    /// </summary>
    private TakeDamageBlink blinkOnDamage;
    /// <summary>
    /// The capsule reshaped by ColliderSitState when the unit crouches into or stands up from
    /// cover.
    /// </summary>
    private CapsuleCollider damageCollider;

    /// <summary>
    /// Optional: debug text GUI.
    /// </summary>
    public Text textDebug;

    /// <summary>
    /// Optional: object for rotating, lookAt target and such. 
    /// </summary>
    public Transform lookRotationObject;

    /// <summary>
    /// When true, DoAttack's cover branch and LockOnTarget leave the facing alone, and AnimatorMove
    /// multiplies DirectionV by 10.
    /// </summary>
    public bool towerRotation = false;

    public float speedMultiplier = 1;
    [Header("Parameters")]
    public bool slowRotation = false;
    public float slowRotationSpeed = 30;
    public bool keepDistance = false;

    /// <summary>
    /// Adds this amount of debravery to all allied NPC in radius of 20 unit when this unit have been killed
    /// </summary>
    public float debraveAmountOnDeath = 0;

    
    /// <summary>
    /// ReInit sets bravery to braveryOnStart plus a random 0..randomAdditionalBravery, so the
    /// defaults give a value from 100 to 150. TakenDamage lowers it by the damage only while
    /// shields are at or below zero; a value that has fallen to zero or below is set to exactly 0
    /// on the next hit. SpreadDebraveToOthers lowers it too and clamps it at 0.
    /// </summary>
    [Tooltip("not editable actually")]
    public float bravery = 0; // 0 - no bravery, higher, the better, 100 = default. Any states should start running away if no bravery, and prefer not to shot Player.
	public float braveryOnStart = 100;
	public float randomAdditionalBravery = 50;

    /// <summary>
    /// ReInit rerolls this each spawn: an integer from 0 to 99 below chanceToBeScared makes it
    /// true, so 100 always gives true, 0 always false, and 30 gives true for 30 of the 100 rolls.
    /// </summary>
    [HideInInspector]
    public bool couldBeScared = true;

    [Range(0, 100)]
    public int chanceToBeScared = 100;

    public bool ignoreNonPlayerTargets = false;

    /// <summary>
    /// Cleared by AttackDelay for the delay it was given; ReInit sets it back to true.
    /// </summary>
    public bool attackReady = true;
    /// <summary>
    /// TakenDamage sets it on every accepted hit, and ReInit clears it for the next life.
    /// </summary>
    public bool alarmed = false; // Alarmed when damaged or killed someone

    [Header("Updates")]
    public float fastestUpdateFrequency = 0.1f;
    public float fastUpdateFrequency = 0.5f;
    public float mediumUpdateFrequency = 1f;
    public float slowUpdateFrequency = 2f;
    /// <summary>
    /// Seconds ShootSequence waits before it turns, sets the target and starts firing.
    /// </summary>
    public float shootSequencePrewait = 0.2f;

    [HideInInspector]
    public List<AI_NavigationPoint> wayPointList;
    [HideInInspector]
    public List<AI_NavigationPoint> coverPointList;

    [HideInInspector]
    public int nextWayPoint = 0;

    /// <summary>
    /// Set by TakenDamage when a Player-tagged form hits this unit and by AlertOthers from nearby
    /// NPCs; ReInit and Death clear it.
    /// </summary>
    public Transform chaseTarget;
    /// <summary>
    /// Refreshed from chaseTarget in DoAttack, where this controller registers itself as an
    /// attacker on it. The registration is removed when a reload is seen in DoAttack, at the end of
    /// ShootSequence, when the target is swapped and in OnDisable.
    /// </summary>
    public LivingForm chaseTargetLivingForm;

    /// <summary>
    /// Together with navigationSpeed this drives AnimatorMove on instances whose PhotonView is not
    /// owned here; navigationSpeed is set by SyncPositionFromNetwork and
    /// MovingTowardsDestinationEnumerated.
    /// </summary>
    public Vector3 navigationTarget;
    public float navigationSpeed = 0;

    /// <summary>
    /// Death clears the point's capturedBy before dropping the reference, which frees the point for
    /// other units.
    /// </summary>
    public AI_NavigationPoint chaseTargetPoint;

    /// <summary>
    /// When set, DoAttack faces along the cover point's rotation and scans for players in that
    /// direction before trying chaseTarget.
    /// </summary>
    public AI_NavigationPoint coverTarget;
    public Vector3 movePoint = Vector3.zero;

    [HideInInspector]
    public float stateTimeElapsed;

    /// <summary>
    /// Chooses what AnimatorAttackStanding and AnimatorAttackCover do with the TakeSitCover
    /// animator flag and the collider size.
    /// </summary>
    public EAI_AttackState attackState = EAI_AttackState.attack;

    /// <summary>
    /// Written only by ColliderSitState, so it follows the collider's crouched or standing shape.
    /// </summary>
    public bool isSitting = false;
    /// <summary>
    /// Set by SetupAI; Update and each coroutine update return early or skip state updates while it
    /// is false.
    /// </summary>
    private bool aiActive = false;
    /// <summary>
    /// Set to 0.5 by SlowLookAtTarget while turning in place and added to the speed in
    /// AnimatorMove, so a turn plays movement animation.
    /// </summary>
    private float rotationSpeedAddition = 0;

    [Header("Events")]
    // float: shield amount, float: shield maximum
    public MyTwoFloatsEvent damageShieldsTaken;   
    
    // float: health amount, float: health maximum
    public MyTwoFloatsEvent damageHealthTaken;    
    /// <summary>
    /// Update counts this down each frame and sets it back to 2 seconds once it reaches zero.
    /// </summary>
    public float timerPhotonPositionSync = 0;

    /// <summary>
    /// isUnderAttack is a countdown lowered by fastestUpdateFrequency on each fastest tick and in
    /// NonCoroutinedStateUpdate; IsThereAnyOtherAIAround treats values above 0.5 as under attack.
    /// isUnderSelection keeps the health UI shown in HealthStatsEnumerator and is cleared by ReInit
    /// and by Stealth(true).
    /// </summary>
    [Header("Additional states")]
    public float isUnderAttack = 0; // if hit by friendly or enemy
    public bool isUnderSelection = false; // selected by friendly

    /// <summary>
    /// Awake instantiates this prefab as a child of the unit and takes its SpecialSkill, then gives
    /// that skill the animator, the livingForm and this controller.
    /// </summary>
    [Header("Skills")]
    public GameObject specialSkill1Prefab;

    [HideInInspector]
    public SpecialSkill specialSkill;

    public float stealthTime = 10;  // time in which core can see player. After time out core start to move after player firstly
    [HideInInspector]
    public float stealthTimer = 0;  // time in which core can see player. After time out core start to move after player firstly
    [HideInInspector]
    public bool stealthIsActive = false;
    public Material stealthMaterial;
    /// <summary>
    /// Awake passes this list to weapons.GetRenderers and then records every material of each
    /// listed renderer, so renderers added by that call are recorded too.
    /// </summary>
    public List<Renderer> stealthObjectRenderers;
    /// <summary>
    /// Deactivated while stealth is on and activated again when it turns off.
    /// </summary>
    public List<GameObject> objectsToHideOnStealth; 
    /// <summary>
    /// One flat list of all recorded materials in renderer order; Stealth(false) walks it with a
    /// single running index, so the renderer list and each renderer's material count must stay as
    /// they were in Awake.
    /// </summary>
    private List<Material> stealthRendererDefaultMaterials;

    [HideInInspector]
    public float lastCoverTakeTime = 0;   // if != 0 if any enemy has take recently this cover than don't use it

    [HideInInspector]
    public float lastDecisionTimer_1 = 0;


    /// <summary>
    /// Handle used by StopMovingTowardsDestination.
    /// </summary>
    private Coroutine movingTowardsDestination;
    /// <summary>
    /// Latest handles of the position and rotation smoothing coroutines, kept so the next network
    /// sample can stop the previous smoothing before starting its own.
    /// </summary>
    private Coroutine lerpPositionEasy;
    private Coroutine lerpRotationEasy;
    /// <summary>
    /// True while LerpPositionEasyEnumerated runs; MovingTowardsDestinationEnumerated skips its own
    /// step then so the two do not move the object against each other.
    /// </summary>
    private bool movementLerp = false;

    [HideInInspector]
    public float animationJumpInTimer;

    /// <summary>
    /// Cached once in Awake and reused by each update coroutine pass.
    /// </summary>
    private WaitForSeconds waitFastest, waitFast, waitMedium, waitSlow;

    /// <summary>
    /// shootEnumerator is the running ShootSequence and lockOnTarget its turning coroutine; both
    /// are stopped when a new shot starts or when AnimatorMove sees the unit moving.
    /// </summary>
    private Coroutine shootEnumerator, lockOnTarget;

    /// <summary>
    /// Optional: components that changes color of model on scene. Used for setting unqie color when spawn, for example.
    /// </summary>
    public AI_Colors aiColors;

    /// <summary>
    /// Guards TakenDamage so a unit that is dying or dead ignores further hits; ReInit clears it.
    /// </summary>
    private bool dead = false;

    /// <summary>
    /// deathShootingAnimationChance is a percentage: at 0.1 or below death is immediate, otherwise
    /// an integer roll from 0 to 99 above it means immediate death. With 30, rolls 31 to 99 (69 of
    /// 100) die at once and rolls 0 to 30 (31 of 100) play DeathWithShooting.
    /// </summary>
    [Range(0, 100)]
    public float deathShootingAnimationChance = 0; // it could just shoot the air right on death, deadly explode

    /// <summary>
    /// Each FMOD event path below gets an instance in Awake only if it is longer than one
    /// character; otherwise its handle stays invalid and the isValid checks skip that sound.
    /// </summary>
    [Header("Action Sounds")]
    [FMODUnity.EventRef]
    public string FMODEvent_ThrowGrenade = "";
    FMOD.Studio.EventInstance eventInstance_ThrowGrenade;

    [FMODUnity.EventRef]
    public string FMODEvent_TakeCover = "";
    FMOD.Studio.EventInstance eventInstance_TakeCover;

    [FMODUnity.EventRef]
    public string FMODEvent_Death = "";
    FMOD.Studio.EventInstance eventInstance_Death;

    [FMODUnity.EventRef]
    public string FMODEvent_Spawn = "";
    FMOD.Studio.EventInstance eventInstance_Spawn;

    [FMODUnity.EventRef]
    public string FMODEvent_Reloading = "";
    FMOD.Studio.EventInstance eventInstance_Reloading;

    /// <summary>
    /// lerpPosPoint1 holds the raw position from the last network sample and lerpPosPoint2 the
    /// adjusted point actually used as the target.
    /// </summary>
    public Vector3 lerpPosPoint1;
    public Vector3 lerpPosPoint2;

    /// <summary>
    /// Set by DeathWithShooting and cleared by ReInit.
    /// </summary>
    public bool aiUpdateLocked = false;

    /// <summary>
    /// Cleared by Death.
    /// </summary>
    public bool spawnLocked = false;
    /// <summary>
    /// OnDrawGizmosSelected logs only when currentState differs from this, then stores the new
    /// state here.
    /// </summary>
    private AI_State lastState_debug = null;
    /// <summary>
    /// When true, DoAttack leaves the agent moving and AnimatorMove does not cancel an active shot
    /// because the unit moves.
    /// </summary>
    public bool runWhileShoot = false;

    /// <summary>
    /// Only picks the log colour in OnDrawGizmosSelected and is reset there after each log.
    /// </summary>
    [HideInInspector]
    public bool stateChangedByNetwork_debug = false;

    /// <summary>
    /// Lets call it AI blackboard. This variable unblocks shooting routines.
    /// </summary>
    public bool doAttack = false;

    // Layer for AI which have to attack. Player layer, for example.
    private LayerMask attackableMask;
    #region gizmos_vars
    /// <summary>
    /// Last network sample, kept only so OnDrawGizmosSelected can draw it.
    /// </summary>
    Vector3 last_SyncPositionFromNetwork_pos;
    Quaternion last_SyncPositionFromNetwork_rotation;
    Vector3 last_SyncPositionFromNetwork_desiredVelocity;
    #endregion

    /// <summary>
    /// Smoothed animator values: each AnimatorMove call moves them 10% toward their target and
    /// snaps them to 0 inside plus or minus 0.01.
    /// </summary>
    private float _vv;
    private float _hh;
    private float _movespeed = 0;

    /// <summary>
    /// RedislocateLock sets this and a coroutine clears it after the given seconds.
    /// </summary>
    public bool redislocateDone = false;  // for AI it means: if true than they won't trying to redislocate to other place if blocked
    public float redislocateNormalLock = 1; // if zero or less - there are no lock, otherwise it will be locked as many time in seconds says there, when somebody redislocate
    public float redislocateLongLock = 4; // if zero or less - there are no lock, otherwise it will be locked as many time in seconds says there, when somebody redislocate

    /// <summary>
    /// Set by the LerpPositionEasy functions; AnimatorMove treats a navMeshAgentVelocity above 0.1
    /// as movement that ends sitting.
    /// </summary>
    public bool navMeshAgentMovementEnabled = true;
    public Vector3 navMeshAgentVelocity = Vector3.zero;

    /// <summary>
    /// Recorded in OnDisable; SetupAI rescans navigation points when this is still zero or the unit
    /// is now more than 20 units away from it.
    /// </summary>
    private Vector3 lastDisablePosition = Vector3.zero;
    /// <summary>
    /// Shared result buffers for the non-allocating casts in DoAttack: at most 20 sphere-cast hits
    /// and 50 overlap colliders are seen, and any beyond that are dropped.
    /// </summary>
    private RaycastHit[] hits = new RaycastHit[20];
    private Collider[] cols = new Collider[50];

    private void Awake()
    {
        // Fetched first because SetupAI, called a few lines below, enables or disables this agent.
        navMeshAgent = GetComponent<NavMeshAgent>();
        aiColors = GetComponent<AI_Colors>();

        // The weapons need the livingForm before LoadWeapons runs.
        weapons.livingForm = livingForm;
        weapons.LoadWeapons();

        SetupAI(true);

        damageCollider = GetComponent<CapsuleCollider>();

        blinkOnDamage = GetComponent<TakeDamageBlink>();
        lootDrop = GetComponent<EnemyLootDrop>();

        // Built once here; the update coroutines reuse these objects on every pass.
        waitFastest = new WaitForSeconds(fastestUpdateFrequency);
        waitFast = new WaitForSeconds(fastUpdateFrequency);
        waitMedium = new WaitForSeconds(mediumUpdateFrequency);
        waitSlow = new WaitForSeconds(slowUpdateFrequency);

        // The skill clone is parented to this unit, so it is enabled, disabled and moved along
        // with it.
        if (specialSkill1Prefab)
        {
            GameObject clone = Instantiate(specialSkill1Prefab, transform);
            specialSkill = clone.GetComponent<SpecialSkill>();
        }

        if (specialSkill)
        {
            specialSkill.animator = animator;
            specialSkill.livingForm = livingForm;
            specialSkill.statesController = this;
        }

        // Reading renderer.materials gives each renderer its own material instances, and those
        // instances are what Stealth(false) later puts back.
        stealthRendererDefaultMaterials = new List<Material>();

        weapons.GetRenderers(stealthObjectRenderers);
        foreach (Renderer renderer in stealthObjectRenderers)
        {
            Material[] mats = renderer.materials;
            foreach (Material mat in mats)
            {
                stealthRendererDefaultMaterials.Add(mat);
            }
        }

        // Falls back to this transform so all rotation code has an object to turn.
        if (!lookRotationObject)
        {
            lookRotationObject = transform;
        }

        // The debug text shares the unit's speech text box, so DebugText overwrites what that box
        // shows.
        if (livingForm && livingForm.uiStats)
        {
            textDebug = livingForm.uiStats.speechText;
        }

        // Gives the status effects manager a back reference to this controller.
        if(livingForm && livingForm.statusEffectsManager)
        {
            livingForm.statusEffectsManager.aiStateController = this;
        }

        // Sound instances are created once here and reused for every play; the one-character
        // length test leaves empty paths without an instance.
        if (FMODEvent_ThrowGrenade.Length > 1)
        {
            eventInstance_ThrowGrenade = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_ThrowGrenade);
        }

        if (FMODEvent_Death.Length > 1)
        {
            eventInstance_Death = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_Death);
        }

        if (FMODEvent_TakeCover.Length > 1)
        {
            eventInstance_TakeCover = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_TakeCover);
        }

        if (FMODEvent_Spawn.Length > 1)
        {
            eventInstance_Spawn = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_Spawn);
        }

        if (FMODEvent_Reloading.Length > 1)
        {
            eventInstance_Reloading = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_Reloading);
        }

        if (deathBodyRagdollPrefab)
        {
            // Parented to this object's parent, so the ragdoll stays in the scene when Death moves
            // this object away and deactivates it.
            deathBodyRagdollPrefabInstance = Instantiate(deathBodyRagdollPrefab, transform.parent);
            deathBodyRagdollPrefabInstance.SetActive(false);

            ragdollController = deathBodyRagdollPrefabInstance.GetComponent<RagdollController>();
            deathBodyRagdollPrefabTakeDamageBlink = deathBodyRagdollPrefabInstance.GetComponent<TakeDamageBlink>();

            // The base pose is loaded and then copied from lookRotationObject now, so the hidden
            // ragdoll already matches the live model before its first use.
            if (ragdollController)
            {
                ragdollController.clonePoseFrom = lookRotationObject.transform;
                ragdollController.LoadBasePose();
                ragdollController.ClonePose();
            }

            AI_Colors ragDollAiColors = deathBodyRagdollPrefabInstance.GetComponent<AI_Colors>();
            // Copies the four colours so the ragdoll looks like the living unit.
            if (ragDollAiColors && aiColors)
            {
                ragDollAiColors.color1 = aiColors.color1;
                ragDollAiColors.color2 = aiColors.color2;
                ragDollAiColors.color3 = aiColors.color3;
                ragDollAiColors.color4 = aiColors.color4;
            }
        }

        ReInit(); // Always start with initialization

        // Built after ReInit and read only by DoAttack's player scans.
        attackableMask = LayerMask.GetMask("Attackable", "AttackableNPC");
    }

    /// <summary>
    /// Re-initialize AI controller.
    /// </summary>
    public void ReInit()
    {
        // Reverses the NonSelectable tag that DeathWithShooting set in the previous life.
        gameObject.tag = "NPC";

        aiUpdateLocked = false;

        SetupAI(true);

        // Reverses the forward-only firing that DeathWithShooting turned on.
        weapons.GetCurrentWeapon().shootForward = false;
        ShowOutline(false);

        dead = false;

        redislocateDone = false;

        // Health and shields start full from enemyStats, and their maxima are set to the same
        // values, so the bars read 100%.
        livingForm.health = enemyStats.health;
        livingForm.shields = enemyStats.shields;
        livingForm.shieldsMax = enemyStats.shields;
        livingForm.healthMax = enemyStats.health;
        livingForm.UpdateHealthAndShields(EWeaponOwner.enemy);

        // Worked example: braveryOnStart 100 and randomAdditionalBravery 50 give a bravery
        // somewhere from 100 to 150.
        bravery = braveryOnStart + UnityEngine.Random.Range(0f, randomAdditionalBravery);

        currentState = spawnState; // Reset state to initial
        chaseTarget = null; // Reset target from previous time as spawned.
        coverTarget = null;
        attackReady = true;

        alarmed = false;
        isSitting = false;

        // Integer roll from 0 to 99: below chanceToBeScared means this unit can be scared in this
        // life.
        if (UnityEngine.Random.Range(0, 100) < chanceToBeScared)
        {
            couldBeScared = true;
        }
        else
        {
            couldBeScared = false;
        }

        // Both events report the current value with enemyStats as the maximum, so listeners see
        // full bars after a respawn.
        damageShieldsTaken.Invoke(livingForm.shields, enemyStats.shields);
        damageHealthTaken.Invoke(livingForm.health, enemyStats.health);

        if (livingForm.uiStats)
        {
            livingForm.uiStats.healthShieldsBar.SetShields(livingForm.shields, livingForm.shieldsMax);
            livingForm.uiStats.healthShieldsBar.SetHealth(livingForm.health, livingForm.healthMax);
        }

        if (weapons.startWithMeleeWeapon)
        {
            weapons.TakeMeleeWeapon();
        }

        // Turning stealth off here restores the default materials, shows hidden objects and
        // holstered weapons, and sets the layer back to 9 at every spawn.
        Stealth(false);

        // The health UI starts hidden; ShowHealthStats shows it again on the first hit.
        if (livingForm && livingForm.uiStats)
        {
            livingForm.uiStats.gameObject.SetActive(false);
        }

        isUnderSelection = false;
        doAttack = false;

        Sound_Spawn();
    }

    private void OnEnable()
    {
        ReInit();
        StartCoroutinedUpdates();
    }

    private void OnDisable()
    {
        // Removes this controller from its target's attacker list so a disabled unit is not
        // counted as attacking.
        if (chaseTargetLivingForm)
        {
            chaseTargetLivingForm.AIAttackerRemove(this);
        }

        // Saved so the next SetupAI can tell whether the unit has moved far enough to need a fresh
        // scan of navigation points.
        lastDisablePosition = transform.position;

        // Each looping or long sound is stopped with a fade-out on disable; the death sound is not
        // stopped here, so it keeps playing after Death deactivates the object.
        if (eventInstance_ThrowGrenade.isValid())
        {
            eventInstance_ThrowGrenade.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }

        if (eventInstance_TakeCover.isValid())
        {
            eventInstance_TakeCover.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }

        if (eventInstance_Spawn.isValid())
        {
            eventInstance_Spawn.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }

        if (eventInstance_Reloading.isValid())
        {
            eventInstance_Reloading.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
    }

    /// <summary>
    /// Enables or disables the NavMeshAgent, rescans nearby navigation points when needed, and
    /// nudges the agent with FixInitialPosition on every call.
    /// </summary>
    public void SetupAI(bool active)
    {
        aiActive = active;
        if (aiActive)
        {
            navMeshAgent.enabled = true;
        }
        else // Turn off everything, and run no updates.
        {
            navMeshAgent.enabled = false;
        }

        // Update scenario points
        if (lastDisablePosition == Vector3.zero || Vector3.Distance(transform.position, lastDisablePosition) > 20)
        {
            // Scans colliders on the ScriptEvents layer within 100 units: patrol points go to
            // wayPointList, cover and hideout points to coverPointList, and other types are
            // ignored. Both lists are cleared first, so a rescan replaces them instead of adding
            // duplicates.
            LayerMask mask = LayerMask.GetMask("ScriptEvents");
            wayPointList.Clear();
            coverPointList.Clear();
            Collider[] cols = Physics.OverlapSphere(transform.position, 100, mask);
            foreach (Collider col in cols)
            {
                AI_NavigationPoint aiNavigationPoint = col.GetComponent<AI_NavigationPoint>();
                if (aiNavigationPoint)
                {
                    if (aiNavigationPoint.pointType == ENavigationPointType.patrol)
                    {
                        wayPointList.Add(aiNavigationPoint);
                    }
                    else if (aiNavigationPoint.pointType == ENavigationPointType.cover || aiNavigationPoint.pointType == ENavigationPointType.hideout)
                    {
                        coverPointList.Add(aiNavigationPoint);
                    }
                }
            }
        }

        // Runs on every SetupAI call, including calls that disable the agent.
        StartCoroutine(FixInitialPosition());
    }

    /// <summary>
    /// Waits one frame, gives the agent a destination 2.1 units along world forward for one frame,
    /// then stops it again. The agent must be enabled and on a NavMesh at each of those frames for
    /// these calls to work.
    /// </summary>
    IEnumerator FixInitialPosition()
    {
        yield return null;
        navMeshAgent.isStopped = false;
        navMeshAgent.SetDestination(navMeshAgent.transform.position + Vector3.forward * 2.1f);
        yield return null;
        navMeshAgent.isStopped = true;
    }

    /// <summary>
    /// Does nothing while the AI is inactive; otherwise it only runs the countdown of
    /// timerPhotonPositionSync, which restarts at 2 seconds.
    /// </summary>
    private void Update()
    {
        if (!aiActive)
        {
            return;
        }

        timerPhotonPositionSync -= Time.deltaTime;
        if (timerPhotonPositionSync <= 0)
        {
            timerPhotonPositionSync = 2;
        }
    }

    private void StartCoroutinedUpdates()
    {
    }

    /// <summary>
    /// Each pass runs the state's fastest-tier decisions when the AI is active and has a spawner
    /// and a state, counts isUnderAttack down, waits, then starts a new copy of itself. Because
    /// every pass is a separate coroutine, stopping the first handle does not end the chain;
    /// disabling the object or StopAllCoroutines does.
    /// </summary>
    IEnumerator UpdateFastest()
    {
        if (aiActive && m_AI_Spawner && currentState)
        {
            currentState.UpdateState(this, AI_DecisionFrequency.fastest);
        }

        if (isUnderAttack > 0)
        {
            isUnderAttack -= fastestUpdateFrequency;
        }

        yield return waitFastest;
        StartCoroutine(UpdateFastest());
    }

    /// <summary>
    /// Same self-restarting pattern as UpdateFastest for the fast tier, without the isUnderAttack
    /// countdown.
    /// </summary>
    IEnumerator UpdateFast()
    {
        if (aiActive && m_AI_Spawner && currentState)
        {
            currentState.UpdateState(this, AI_DecisionFrequency.fast);
        }

        yield return waitFast;
        StartCoroutine(UpdateFast());
    }

    /// <summary>
    /// Self-restarting medium-tier update with the same checks.
    /// </summary>
    IEnumerator UpdateMedium()
    {
        if (aiActive && m_AI_Spawner && currentState)
        {
            currentState.UpdateState(this, AI_DecisionFrequency.medium);
        }

        yield return waitMedium;
        StartCoroutine(UpdateMedium());
    }

    /// <summary>
    /// Self-restarting slow-tier update with the same checks.
    /// </summary>
    IEnumerator UpdateSlow()
    {
        if (aiActive && m_AI_Spawner && currentState)
        {
            currentState.UpdateState(this, AI_DecisionFrequency.slow);
        }

        yield return waitSlow;
        StartCoroutine(UpdateSlow());
    }

    /// <summary>
    /// Runs the tiers on one timer: with fastUpdateFrequency 0.5, fastest runs at 0 s, fastest and
    /// fast at 0.5 s, those plus medium at 1.0 s, all four at 1.5 s, then waits twice more and
    /// restarts at 2.5 s. The active, spawner and state checks happen only at the start of each
    /// cycle, while currentState is read again on every call.
    /// </summary>
    IEnumerator UpdateCombined()
    {
        if (aiActive && m_AI_Spawner && currentState)
        {
            currentState.UpdateState(this, AI_DecisionFrequency.fastest);
            yield return waitFast;

            currentState.UpdateState(this, AI_DecisionFrequency.fastest);
            currentState.UpdateState(this, AI_DecisionFrequency.fast);
            yield return waitFast;

            currentState.UpdateState(this, AI_DecisionFrequency.fastest);
            currentState.UpdateState(this, AI_DecisionFrequency.fast);
            currentState.UpdateState(this, AI_DecisionFrequency.medium);
            yield return waitFast;

            currentState.UpdateState(this, AI_DecisionFrequency.fastest);
            currentState.UpdateState(this, AI_DecisionFrequency.fast);
            currentState.UpdateState(this, AI_DecisionFrequency.medium);
            currentState.UpdateState(this, AI_DecisionFrequency.slow);
            yield return waitFast;
        }
        yield return waitFast;
        StartCoroutine(UpdateCombined());
    }

    // Update called by external script, AI_SpawnPoint
    public void NonCoroutinedStateUpdate()
    {
        // Runs all four tiers once, in order from fastest to slow. currentState is read again
        // before each call, so a transition made by an earlier tier means later tiers run on the
        // new state. There are no active or null checks here, so currentState must be set before
        // this is called.
        if (isUnderAttack > 0)
        {
            isUnderAttack -= fastestUpdateFrequency;
        }

        currentState.UpdateState(this, AI_DecisionFrequency.fastest);
        currentState.UpdateState(this, AI_DecisionFrequency.fast);
        currentState.UpdateState(this, AI_DecisionFrequency.medium);
        currentState.UpdateState(this, AI_DecisionFrequency.slow);
    }

    /// <summary>
    /// Player should call it, because player has direct relationship with thia script.
    /// </summary>
    /// <param name="damageAverage">Damage.</param>
    public void TakenDamage(float damageAverage, LivingForm from)
    {
        // Hits during DeathWithShooting or after Death are ignored.
        if (dead)
        {
            return;
        }

        blinkOnDamage.Blink();
        ShowHealthStats();
        alarmed = true;

        // Plays the hit reaction only for damage above a tenth of the current health, and only
        // while the model is active: at 200 health a hit must exceed 20, and at 0 health any
        // positive damage does.
        if (damageAverage > (livingForm.health / 10) && animator.gameObject.activeSelf)
        {
            animator.SetTrigger("TakeDamage");
        }

        // Listeners get the current values with enemyStats as the maximum, the same pair ReInit
        // sends.
        damageShieldsTaken.Invoke(livingForm.shields, enemyStats.shields);
        damageHealthTaken.Invoke(livingForm.health, enemyStats.health);

        if (livingForm.uiStats)
        {
            livingForm.uiStats.healthShieldsBar.SetShields(livingForm.shields, livingForm.shieldsMax);
            livingForm.uiStats.healthShieldsBar.SetHealth(livingForm.health, livingForm.healthMax);
        }

        // Bravery drops only once shields are gone: with shields 0 and bravery 30, a 40-damage hit
        // leaves -10, and the next hit sets it to 0.
        if (bravery > 0)
        {
            if (livingForm.shields <= 0)
            {
                bravery -= damageAverage;
            }
        }
        else
        {
            bravery = 0;
        }

        // Only a Player-tagged form other than this unit itself switches the chase target.
        if (from && from != livingForm)
        {
            if (from.CompareTag("Player"))
            {
                chaseTarget = from.transform;
            }
        }

        if (livingForm.health <= 0 && !dead) // On kill
        {
            // Same chance rule as deathShootingAnimationChance: at 0.1 or below, or when the 0..99
            // roll is above it, death is immediate.
            if (deathShootingAnimationChance <= 0.1f || UnityEngine.Random.Range(0, 100) > deathShootingAnimationChance)
            {
                // Death runs first so the unit is already marked dead, its points freed and the
                // object hidden before the spawner is told.
                Death();
                m_AI_Spawner.Death(this);
            }
            else
            {
                StartCoroutine(DeathWithShooting());
            }
        }
        else // On damage
        {
            // A hit that does not kill flags the spawner and pulls nearby NPCs onto the attacker.
            m_AI_Spawner.healthIsChangedSomewhere = true;
            AlertOthers(from);
        }
    }

    /// <summary>
    /// Refreshes only the health and shield bars from livingForm, without events, blinking or
    /// bravery changes.
    /// </summary>
    public void HeathShieldUpdated()
    {

        if (livingForm.uiStats)
        {
            livingForm.uiStats.healthShieldsBar.SetShields(livingForm.shields, livingForm.shieldsMax);
            livingForm.uiStats.healthShieldsBar.SetHealth(livingForm.health, livingForm.healthMax);
        }
    }

    /// <summary>
    /// Handles death of this AI: frees its targets, spawns a body and hides the object.
    /// </summary>
    /// <param name="despawn">If set to <c>true</c>, it will not perform LootDrop</param>
    public void Death(bool despawn = false)
    {
        // Set first so any TakenDamage call made during the rest of this method returns at once.
        dead = true;

        // Frees the captured cover point and chase point so other units can take them.
        if (coverTarget)
        {
            coverTarget.capturedBy = null;
            coverTarget = null;
        }

        if (chaseTargetPoint)
        {
            chaseTargetPoint.capturedBy = null;
            chaseTargetPoint = null;
        }

        if (chaseTarget)
        {
            chaseTarget = null;
        }

        // Loot, the death sound and a body appear only on a real death; a despawn skips them.
        if (lootDrop && !despawn)
        {
            lootDrop.DropLoot();
        }

        // Bravery loss spreads only from the instance that owns the spawner's PhotonView, and only
        // within 20 units.
        if (m_AI_Spawner.m_PhotonView.isMine)
        {
            if (debraveAmountOnDeath > 0 && !despawn)
            {
                SpreadDebraveToOthers(20);
            }
        }

        // The room's kill count is updated on despawns as well as on real deaths.
        GameRoomManager.instance.Killed();

        if (!despawn)
        {
            Sound_Death();
        }

        if (!despawn)
        {
            // A cheap body prefab takes priority; the ragdoll is used only when no body prefab is
            // set.
            if (deathBodyPrefab)
            {
                // spawn body
                GameObject bodyClone = Instantiate(deathBodyPrefab);
                bodyClone.transform.position = transform.position;
                bodyClone.transform.rotation = transform.rotation;
            }
            else
            if (deathBodyRagdollPrefab && deathBodyRagdollPrefabInstance)
            {
                if (deathBodyRagdollPrefabTakeDamageBlink)
                {
                    deathBodyRagdollPrefabTakeDamageBlink.Blink();
                }

                // The ragdoll takes the unit's position and rotation, is activated, and then
                // copies the current pose.
                deathBodyRagdollPrefabInstance.transform.position = transform.position;
                deathBodyRagdollPrefabInstance.transform.rotation = transform.rotation;
                deathBodyRagdollPrefabInstance.SetActive(true);
                
                if (ragdollController)
                {
                    ragdollController.ClonePose();
                }

                // The last impulse from ApplyImpulse is applied only if it is non-zero;
                // DeathWithShooting zeroes it, so that death gets no push.
                if (ragdollController && _lastKnownImpulseRotation.magnitude > 0)
                {
                    ragdollController.AddImpulse(_lastKnownImpulsePosition, _lastKnownImpulseRotation);
                }
            }
        }

        // Hide parent object
        gameObject.transform.position = -Vector3.up * 100;
        // The object is moved 100 units below the origin and then deactivated, which runs
        // OnDisable, so lastDisablePosition becomes that hidden point.
        spawnLocked = false;
        gameObject.SetActive(false);

        // The agent is disabled after the object is deactivated.
        navMeshAgent.enabled = false;
    }

    /// <summary>
    /// Marks the unit dead and unselectable, locks updates and plays the death animation, then
    /// after 0.8 s fires straight ahead about every 0.1 s for roughly 0.7 s, refilling the magazine
    /// to 4 before each burst. It then zeroes the impulse and ragdoll force so the body drops
    /// without a push, turns IK back on and calls Death and the spawner's Death. ReInit undoes the
    /// tag, lock and forward firing on the next spawn.
    /// </summary>
    IEnumerator DeathWithShooting()
    {
        gameObject.tag = "NonSelectable";
        dead = true;
        aiUpdateLocked = true;
        animator.SetBool("Death", true);

        weapons.ikIsEnabled = false;
        weapons.GetCurrentWeapon().shootForward = true;
        yield return new WaitForSeconds(0.8f);
        float sh = 0.7f;
        while (sh > 0) 
        {
            weapons.GetCurrentWeapon().currentAmmoMagazine = 4;
            weapons.GetCurrentWeapon().StartShooting();
            sh -= 0.1f;
            yield return new WaitForSeconds(0.1f);
        }
        _lastKnownImpulseRotation = Vector3.zero;
        if (ragdollController)
        {
            ragdollController.forceStrength = 0;
        }
        weapons.ikIsEnabled = true;
        Death();
        m_AI_Spawner.Death(this);
    }

    /// <summary>
    /// Does nothing without an attacker. Unless the spawner ignores such fights it marks the fight
    /// as started, then gives every AI_StateController on the AttackableNPC layer within 1.5 times
    /// lookRange the attacker as chase target: a lookRange of 20 covers 30 units. The attacker's
    /// tag is not checked here.
    /// </summary>
    private void AlertOthers(LivingForm from)
    {
        if (!from)
        {
            return;
        }

        if (!m_AI_Spawner.ignoreFightStartsOnEnemyDamage)
        {
            m_AI_Spawner.isFightStarted = true;
        }

        LayerMask mask = LayerMask.GetMask("AttackableNPC");
        Collider[] cols = Physics.OverlapSphere(transform.position, enemyStats.lookRange * 1.5f, mask);
        foreach (Collider col in cols)
        {
            AI_StateController aiStateController = col.GetComponent<AI_StateController>();
            if (aiStateController)
            {
                aiStateController.chaseTarget = from.transform;
            }
        }
    }

    /// <summary>
    /// Lowers the bravery of every AI_StateController on the AttackableNPC layer within range by
    /// debraveAmountOnDeath and clamps it at 0: bravery 40 with a loss of 50 becomes 0.
    /// </summary>
    private void SpreadDebraveToOthers(float in_range)
    {
        LayerMask mask = LayerMask.GetMask("AttackableNPC");
        Collider[] cols = Physics.OverlapSphere(transform.position, in_range, mask);
        foreach (Collider col in cols)
        {
            AI_StateController aiStateController = col.GetComponent<AI_StateController>();
            if (aiStateController)
            {
                aiStateController.bravery -= debraveAmountOnDeath;
                if (aiStateController.bravery < 0)
                {
                    aiStateController.bravery = 0;
                }
            }
        }
    }

    /// <summary>
    /// Runs only while the object is selected in the editor: it logs a state change once per
    /// change, in yellow when the change came from the network and in blue otherwise, then draws
    /// the last network sample.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (lastState_debug != currentState)
        {
            lastState_debug = currentState;
            string targetName = string.Empty;
            if (chaseTarget)
            {
                targetName = chaseTarget.name;
            }

            if (stateChangedByNetwork_debug)
            {
                Debug.Log("<color=yellow>STATE CHANGED TO: </color>" + currentState.name + "  target:" + targetName
                    + " isSitting:" + isSitting + " isReloading:" + weapons.GetCurrentWeapon().reloadStarted);
            }
            else
            {
                Debug.Log("<color=blue>STATE CHANGED TO: </color>" + currentState.name + "  target:" + targetName
                    + " isSitting:" + isSitting + " isReloading:" + weapons.GetCurrentWeapon().reloadStarted);
            }
            stateChangedByNetwork_debug = false;
        }


        // White sphere at the synced position, a blue ray scaled from the rotation's Euler angles,
        // and a red ray for three times the desired velocity.
        Gizmos.color = Color.white;
        Gizmos.DrawSphere(last_SyncPositionFromNetwork_pos, 1);
        Gizmos.color = Color.blue;
        Gizmos.DrawRay(last_SyncPositionFromNetwork_pos, last_SyncPositionFromNetwork_rotation.eulerAngles * 3);
        Gizmos.color = Color.red;
        Gizmos.DrawRay(last_SyncPositionFromNetwork_pos, last_SyncPositionFromNetwork_desiredVelocity * 3);
    }

    /// <summary>
    /// Stored by ApplyImpulse and read in Death to push the ragdoll; OnDrawGizmos draws the same
    /// ray.
    /// </summary>
    private Vector3 _lastKnownImpulsePosition;
    private Vector3 _lastKnownImpulseRotation;
    void OnDrawGizmos()
    {
        Gizmos.DrawRay(_lastKnownImpulsePosition, _lastKnownImpulseRotation);
    }

    /// <summary>
    /// Changes state of the Decision tree right inside this object, by declaration above in public variable.
    /// </summary>
    /// <param name="nextState">Next state.</param>
    public void TransitionToState(AI_State nextState)
    {
        // Asking for remainState keeps the current state and its elapsed time.
        if (nextState != remainState)
        {
            // currentState is assigned before OnExitState and the transition actions, so the
            // elapsed-time reset and the actions both apply to the new state.
            currentState = nextState;
            OnExitState();

            currentState.DoTransitionActions(this);
            // Only the owner of the spawner's PhotonView sends the change.
            if (m_AI_Spawner.m_PhotonView.isMine)
            {
                SyncChangedState();
            }
        }
    }

    private void OnExitState()
    {
        stateTimeElapsed = 0;
    }

    /// <summary>
    /// Optional: shows some text in debug GUI object.
    /// </summary>
    /// <param name="text">Text.</param>
    public void DebugText(string text)
    {
        if (textDebug)
        {
            textDebug.text = text;
        }
    }

    /// <summary>
    /// Returns playersList when a room manager exists and its players collection is not empty,
    /// otherwise null, so callers must handle null.
    /// </summary>
    public List<GameObject> GetPlayers()
    {
        if (GameRoomManager.instance && GameRoomManager.instance.players.Count > 0)
        {
            return GameRoomManager.instance.playersList;
        }

        return null;
    }

    /// <summary>
    /// Returns the room manager's cover points, or null when there is no manager or the list is
    /// empty.
    /// </summary>
    public List<AI_NavigationPoint> GetCovers()
    {
        if (GameRoomManager.instance && GameRoomManager.instance.aiNavCoverPoints.Count > 0)
        {
            return GameRoomManager.instance.aiNavCoverPoints;
        }

        return null;
    }

    /// <summary>
    /// Stopping and starting by method name restarts the timer on each call: DelayAttack(2) at 0 s
    /// followed by DelayAttack(1) at 0.5 s leaves attacks blocked until 1.5 s.
    /// </summary>
    public void DelayAttack(float delay)
    {
        StopCoroutine("AttackDelay");
        attackReady = true;
        StartCoroutine("AttackDelay", delay);
    }

    private IEnumerator AttackDelay(float delay)
    {
        attackReady = false;
        yield return new WaitForSeconds(delay);
        attackReady = true;
    }

    Vector3 shootingStandVelocity;

    /// <summary>
    /// Returns true only when this call starts a new ShootSequence; while a sequence is running it
    /// returns false at once. It tries the cover direction first and then chaseTarget.
    /// </summary>
    public bool DoAttack()
    {
        // During a reload the unit drops its attacker registration but still goes on to try an
        // attack.
        if (IsCurrentWeaponReloading())
        {
            if (chaseTargetLivingForm)
            {
                chaseTargetLivingForm.AIAttackerRemove(this);
            }
        }

        if (doAttack)
        {
            return false;
        }

        bool started = false;
        // The Navigation layer holds the obstacles that block line of sight in the linecasts
        // below.
        LayerMask mask = LayerMask.GetMask("Navigation");

        // Attack cover, if any?
        if (coverTarget)
        {
            // Faces along the cover point, then casts a sphere from the eyes with radius attack
            // range plus 5 over a distance of 1: an attack range of 15 gives radius 20.
            lookRotationObject.rotation = coverTarget.transform.rotation;
            int count = Physics.SphereCastNonAlloc(eyes.position, GetCurrentWeaponAttackRange() + 5, eyes.forward.normalized, hits, 1, attackableMask);

            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    RaycastHit hit = hits[i];
                    if (hit.collider != null && hit.collider.CompareTag("Player"))
                    {
                        Debug.DrawLine(eyes.position, hit.transform.position + Vector3.up * eyes.position.y, Color.green);
                        RaycastHit hit1;

                        // The linecast ends at the hit's position raised by the eyes' world
                        // height; only a path with no Navigation hit counts as a clear shot, and
                        // the first such Player starts the attack.
                        if (Physics.Linecast(eyes.position, hit.transform.position + Vector3.up * eyes.position.y, out hit1, mask) == false)
                        {
                            if (!towerRotation)
                            {
                                Vector3 lookat = hit.collider.transform.position;
                                lookat.y = transform.position.y;

                                // With slowRotation the turn is restarted in SlowLookAtTarget;
                                // otherwise the object snaps to face the player at its own height.
                                if (slowRotation)
                                {
                                    StopCoroutine("SlowLookAtTarget");
                                    StartCoroutine("SlowLookAtTarget");
                                }
                                else
                                {
                                    lookRotationObject.LookAt(lookat);
                                }
                            }

                            if (livingForm && livingForm.uiStats)
                            {
                                livingForm.uiStats.BillboardRoatation();
                            }

                            // doAttack blocks further DoAttack calls until ShootSequence clears
                            // it, and any previous sequence is stopped before a new one starts.
                            doAttack = true;
                            rotationSpeedAddition = 0;

                            if (shootEnumerator != null)
                            {
                                StopCoroutine(shootEnumerator);
                            }
                            shootEnumerator = StartCoroutine(ShootSequence());

                            started = true;
                            break;
                        }
                    }
                }
            }
        }

        // Chase the player instead?
        if (started == false && chaseTarget)
        {
            Vector3 lookat = chaseTarget.transform.position;
            lookat.y = 0;


            // Each pass drops the registration on the previous target form, reads the form from
            // chaseTarget and registers again, so this unit is listed once on its current target.
            if (chaseTarget)
            {
                if (chaseTargetLivingForm)
                {
                    chaseTargetLivingForm.AIAttackerRemove(this);
                }
                chaseTargetLivingForm = chaseTarget.GetComponent<LivingForm>();
                if (chaseTargetLivingForm)
                {
                    chaseTargetLivingForm.AIAttackerAdd(this);
                }
            }

            if (slowRotation)
            {
                StopCoroutine("SlowLookAtTarget");
                StartCoroutine("SlowLookAtTarget");
            }

            // Uses the shared 50-slot cols buffer. The loop below walks the slots this cast filled
            // and checks each entry for null and the Player tag.
            int colsCount = Physics.OverlapSphereNonAlloc(eyes.position, GetCurrentWeaponAttackRange(), cols, attackableMask);
            if (colsCount > 0)
            {
                for (int i = 0; i < colsCount; i++)
                {
                    Collider col = cols[i];
                    if (col != null && col.CompareTag("Player"))
                    {
                        if (Physics.Linecast(eyes.position, col.transform.position + Vector3.up * eyes.position.y, mask) == false)
                        {
                            // The agent stops to shoot unless runWhileShoot is set; it must be
                            // active, enabled and on a NavMesh for that.
                            if (navMeshAgent.isActiveAndEnabled && navMeshAgent.isOnNavMesh && !runWhileShoot)
                            {
                                navMeshAgent.isStopped = true;
                            }

                            Vector3 lookAtVector3 = col.transform.position;
                            lookAtVector3.y = transform.position.y;
                            if (livingForm && livingForm.uiStats)
                            {
                                livingForm.uiStats.BillboardRoatation();
                            }

                            // The slow turn started above is cancelled once a target is in sight;
                            // ShootSequence starts it again after the pre-wait when slowRotation
                            // is on.
                            StopCoroutine("SlowLookAtTarget");

                            rotationSpeedAddition = 0;
                            doAttack = true;

                            if (shootEnumerator != null)
                            {
                                StopCoroutine(shootEnumerator);
                            }
                            shootEnumerator = StartCoroutine(ShootSequence());
                            started = true;
                            break;
                        }
                    }
                }
            }

            // When no player was found the unit goes back to facing along its cover point.
            if (started == false && coverTarget)
            {
                lookRotationObject.rotation = coverTarget.transform.rotation;
            }
        }

        if (started == false)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// After the pre-wait it needs both chaseTarget and its form; if either is missing it only
    /// clears doAttack, so DoAttack can start again at once. Otherwise it turns, aims, starts the
    /// weapon, sets hit and spread rules, keeps turning with LockOnTarget and stops everything
    /// after the weapon's timing.
    /// </summary>
    private IEnumerator ShootSequence()
    {
        yield return new WaitForSeconds(shootSequencePrewait);

        if (chaseTarget && chaseTargetLivingForm != null)
        {
            Vector3 lookat = chaseTarget.transform.position;
            lookat.y = transform.position.y;

            if (slowRotation && !towerRotation)
            {
                StopCoroutine("SlowLookAtTarget");
                StartCoroutine("SlowLookAtTarget");
            }

            if (livingForm && livingForm.uiStats)
            {
                livingForm.uiStats.BillboardRoatation();
            }

            weapons.SetTargetPosition(chaseTarget.gameObject);
            weapons.CurrentWeaponStartShooting();
            Weapon weap = weapons.GetCurrentWeapon();

            // Shots are forced to miss while the target's attacker check rejects this unit, so
            // only units that pass that check can land hits.
            if (!chaseTargetLivingForm.AIAttackerCheck(this))
            {
                weap.forceMiss = true;
            }
            else
            {
                weap.forceMiss = false;
            }

            // Spread grows as the target gets weaker: health under 20 gives 2.2, under 40 gives
            // 1.7, under 80 gives 1.3, and 80 or more gives 1; a target at 35 gets 1.7.
            if (chaseTargetLivingForm.health < 20)
            {
                weap.aiSpreadModificator = 2.2f;
            }
            else
            if (chaseTargetLivingForm.health < 40)
            {
                weap.aiSpreadModificator = 1.7f;
            }
            else
            if (chaseTargetLivingForm.health < 80)
            {
                weap.aiSpreadModificator = 1.3f;
            }
            else
            {
                weap.aiSpreadModificator = 1f;
            }

            if (lockOnTarget != null) StopCoroutine(lockOnTarget);
            lockOnTarget = StartCoroutine(LockOnTarget());

            // Firing lasts the weapon's attack speed plus prepare time plus 0.2 s: 0.5 + 0.3 + 0.2
            // gives 1 s before shooting stops and the registration is dropped.
            yield return new WaitForSeconds(weap.attackSpeed + weap.attackPrepare + 0.2f);
            doAttack = false;
            weapons.CurrentWeaponStopShooting();
            if (chaseTargetLivingForm)
            {
                chaseTargetLivingForm.AIAttackerRemove(this);
            }
            if (lockOnTarget != null) StopCoroutine(lockOnTarget);
        }

        doAttack = false;
    }

    private IEnumerator LockOnTarget() // just turn on lock animation, when weapon is turn
    {
        // Turns the root transform 20% of the way toward the target each pass, which runs about
        // once per frame, so roughly 80% of the remaining angle is left after each step. It ends
        // only when slowRotation or towerRotation is on, the target is lost, or the coroutine is
        // stopped.
        while (!slowRotation && chaseTarget && !towerRotation)
        {
            Vector3 lookat = chaseTarget.transform.position;
            lookat.y = transform.position.y;
            Vector3 direction = lookat - transform.position;
            Quaternion toRotation = Quaternion.LookRotation(direction);
            transform.rotation = Quaternion.Lerp(transform.rotation, toRotation, 0.2f);

            yield return new WaitForSeconds(0.01f);
        }
    }

    /// <summary>
    /// Only the attack state stands the unit up and restores the full-height collider.
    /// </summary>
    public void AnimatorAttackStanding()
    {
        if (attackState == EAI_AttackState.attack)
        {
            if (animator.gameObject.activeSelf)
            {
                animator.SetBool("TakeSitCover", false);
            }
            ColliderSitState(false);
        }
        else if (attackState == EAI_AttackState.cover)
        {

        }
        else if (attackState == EAI_AttackState.search)
        {

        }
    }

    /// <summary>
    /// In the attack state the unit stands; in cover and search states it crouches and the collider
    /// shrinks.
    /// </summary>
    public void AnimatorAttackCover()
    {
        if (attackState == EAI_AttackState.attack)
        {
            animator.SetBool("TakeSitCover", false);
            ColliderSitState(false);
        }
        else if (attackState == EAI_AttackState.cover)
        {
            animator.SetBool("TakeSitCover", true);
            ColliderSitState(true);
        }
        else if (attackState == EAI_AttackState.search)
        {
            animator.SetBool("TakeSitCover", true);
            ColliderSitState(true);
        }
    }

    /// <summary>
    /// isSitting is updated even without a collider. Both shapes keep the capsule's bottom at the
    /// pivot: crouching gives center 0.6 and height 1.2, so 0 to 1.2 above the pivot, and standing
    /// gives center 1.3 and height 2.6, so 0 to 2.6.
    /// </summary>
    public void ColliderSitState(bool sit)
    {
        isSitting = sit;

        if (!damageCollider)
        {
            return;
        }

        if (sit)
        {
            damageCollider.center = Vector3.up * 0.6f;
            damageCollider.height = 1.2f;
        }
        else
        {
            damageCollider.center = Vector3.up * 1.3f;
            damageCollider.height = 2.6f;
        }
    }

    public void AnimatorMove()
    {
        // Moving faster than 0.2 while a shot sequence exists cancels the shot, unless
        // runWhileShoot is set; the weapon is stopped only if the unit is not dead.
        if (navMeshAgent.velocity.magnitude > 0.2f && shootEnumerator != null && !runWhileShoot)
        {
            if (lockOnTarget != null) StopCoroutine(lockOnTarget);
            StopCoroutine(shootEnumerator);

            if (!dead)
            {
                weapons.CurrentWeaponStopShooting();
            }

            doAttack = false;
        }

        // The owner of the spawner's PhotonView animates from the NavMeshAgent velocity; other
        // instances use navigationTarget and navigationSpeed from network samples.
        if (m_AI_Spawner.m_PhotonView.isMine && animator.gameObject.activeSelf)
        {
            if (animator.gameObject.activeSelf)
            {
                // Speed is velocity plus the turning bonus over agent speed, capped at 1: velocity
                // 2 with agent speed 4 gives 0.5, or 0.625 while turning in place. Values of 0.05
                // or less ease toward 0.
                float velocityCalculatedSpeed = (navMeshAgent.velocity.magnitude + rotationSpeedAddition) / navMeshAgent.speed;
                if (velocityCalculatedSpeed > 1)
                {
                    velocityCalculatedSpeed = 1;
                }
                if (velocityCalculatedSpeed > 0.05f)
                {
                    _movespeed = Mathf.Lerp(_movespeed, velocityCalculatedSpeed, 0.1f);
                }
                else
                {
                    _movespeed = Mathf.Lerp(_movespeed, 0, 0.1f);
                }
                if (_movespeed < 0.01f && _movespeed > -0.01f)
                {
                    _movespeed = 0;
                }
                animator.SetFloat("MoveSpeed", _movespeed);
            }

            // Either real agent movement or lerp movement from a network sample stands the unit
            // up.
            if (navMeshAgent.velocity.magnitude > 0.1f || navMeshAgentVelocity.magnitude > 0.1f)
            {
                if (animator.gameObject.activeSelf)
                {
                    animator.SetBool("TakeSitCover", false);
                }
                ColliderSitState(false);
            }

            //Horizontal/Vertical
            Vector3 directionOfTravel = navMeshAgent.velocity;

            Vector3 currentDirection = transform.forward * directionOfTravel.magnitude;
            float dotHor = directionOfTravel.normalized.magnitude;
            // Compares travel direction with facing: above 0.2 counts as forward (1), below -0.2
            // as backward (-1), anything else as sideways or standing (0), and the result is eased
            // into DirectionH.
            dotHor = Vector3.Dot(directionOfTravel.normalized, currentDirection.normalized);
            if (dotHor > 0.2)
            {
                dotHor = 1f;
            }
            else if (dotHor < -0.2)
            {
                dotHor = -1f;
            }
            else
            {
                dotHor = 0;
            }
            _hh = Mathf.Lerp(_hh, dotHor, 0.1f);
            if (_hh < 0.01f && _hh > -0.01f)
            {
                _hh = 0;
            }
            animator.SetFloat("DirectionH", _hh);
            Vector3 destinationDirection = transform.rotation * directionOfTravel.normalized;
            destinationDirection.Normalize();

            // The side vector (z, y, -x) of the facing points to the unit's right and keeps the
            // current speed as its length, so the 0.4 threshold scales with speed: a sideways move
            // at speed 2 gives 2, at 0.3 it gives 0.3 and counts as none. The value eased into
            // DirectionV is the distance between the unit facing and travel directions, about 1.41
            // for a pure sideways move.
            float dotVer = Vector3.Dot(directionOfTravel.normalized,
                                   new Vector3(currentDirection.z, currentDirection.y, -currentDirection.x));

            if (Mathf.Abs(dotVer) > 0.4f)
            {
                if (dotVer > 0)
                {
                    _vv = Mathf.Lerp(_vv, Vector3.Distance(currentDirection.normalized, directionOfTravel.normalized), 0.1f);
                }
                else
                {
                    _vv = Mathf.Lerp(_vv, -Vector3.Distance(currentDirection.normalized, directionOfTravel.normalized), 0.1f);
                }
            }
            else
            {
                _vv = Mathf.Lerp(_vv, 0, 0.1f);
            }

            if (_vv < 0.01f && _vv > -0.01f)
            {
                _vv = 0;
            }

            if (towerRotation)
            {
                animator.SetFloat("DirectionV", _vv * 10);
            }
            else
            {
                animator.SetFloat("DirectionV", _vv);
            }
        }
        else if (animator.gameObject.activeSelf)
        {
            // Non-owner instances use a fixed MoveSpeed of 1 plus the turning bonus while moving
            // faster than 0.1, and 0 otherwise.
            if (navigationSpeed > 0.1f)
            {
                animator.SetBool("IsMoving", true);
                animator.SetFloat("MoveSpeed", 1 + rotationSpeedAddition);
            }
            else
            {
                animator.SetBool("IsMoving", false);
                animator.SetFloat("MoveSpeed", 0);
            }
            if (navigationSpeed > 0.1f)
            {
                animator.SetBool("TakeSitCover", false);
                ColliderSitState(false);
            }

            // Direction toward the network target scaled by navigationSpeed; the normalised length
            // below is 1 whenever the unit is moving toward a different point and 0 otherwise, so
            // DirectionH is 1 or 0 here.
            Vector3 directionOfTravel = (navigationTarget - transform.position).normalized * navigationSpeed;

            Vector3 currentDirection = transform.forward * directionOfTravel.magnitude;
            float dotHor = directionOfTravel.normalized.magnitude;
            if (dotHor > 0.1)
            {
                dotHor = 1f;
            }
            else if (dotHor < -0.1)
            {
                dotHor = -1f;
            }
            animator.SetFloat("DirectionH", dotHor);
            Vector3 destinationDirection = transform.rotation * directionOfTravel.normalized;
            destinationDirection.Normalize();

            // Same side test as the owner branch, but the value goes straight to DirectionV
            // without easing.
            float dotVer = Vector3.Dot(directionOfTravel.normalized,
                                   new Vector3(currentDirection.z, currentDirection.y, -currentDirection.x));

            if (Mathf.Abs(dotVer) > 0.4f)
            {
                if (dotVer > 0)
                {
                    animator.SetFloat("DirectionV", Vector3.Distance(currentDirection.normalized, directionOfTravel.normalized));
                }
                else
                {
                    animator.SetFloat("DirectionV", -Vector3.Distance(currentDirection.normalized, directionOfTravel.normalized));
                }
            }
            else
            {
                animator.SetFloat("DirectionV", 0);
            }
        }
    }

    public void UseConsoleAnimation()
    {
        animator.SetTrigger("UseConsole");
    }

    public void DoLookAtTarget()
    {
        StartCoroutine("SlowLookAtTarget");
    }

    /// <summary>
    /// Without a target it logs an error and ends after one frame. Otherwise it fixes the flat
    /// direction to the target once, so a moving target is not followed, and flags IsRotating only
    /// when more than 5 degrees off. It turns slowRotationSpeed degrees per second: at 30 a
    /// 90-degree turn takes about 3 s. The speed bonus and animator values are reset once the turn
    /// ends.
    /// </summary>
    private IEnumerator SlowLookAtTarget()
    {
        if (chaseTarget == null)
        {
            Debug.LogError("NOT TARGED WHEN NEED IT");
            yield return null;
            yield break;
        }

        Vector3 hitPoint = chaseTarget.transform.position;
        hitPoint.y = transform.position.y;

        Vector3 dir = (hitPoint - transform.position).normalized;
        Quaternion rotTo = Quaternion.LookRotation(dir);

        if (Quaternion.Angle(lookRotationObject.rotation, rotTo) > 5)
        {
            animator.SetBool("IsRotating", true);
        }
        while (true)
        {
            // MoveSpeed is set each frame to ten times the agent speed during the turn.
            animator.SetFloat("MoveSpeed", navMeshAgent.speed * 10);
            rotationSpeedAddition = 0.5f;
            lookRotationObject.rotation = Quaternion.RotateTowards(lookRotationObject.rotation, rotTo, Time.deltaTime * slowRotationSpeed);

            // The turn ends once the rotated object faces within 1° of the target direction.
            if (Vector3.Angle(lookRotationObject.forward, dir) < 1)
                break;

            yield return null;
        }
        animator.SetFloat("MoveSpeed", 0);
        animator.SetBool("IsRotating", false);
        rotationSpeedAddition = 0;
    }

    /// <summary>
    /// Call it on receive new position from network
    /// </summary>
    /// <param name="pos">Position from network</param>
    public void SyncPositionFromNetwork(Vector3 pos)
    {
    }

    /// <summary>
    /// Stores the sample for gizmos. While the sender is moving, the target becomes whichever is
    /// closer to this unit: a point half the expected travel ahead along this unit's forward, or
    /// navigationTarget. With runSpeed 6 and a 0.2 s lag the point is 0.6 units ahead. Targets over
    /// 4 units away are jumped to; nearer ones are lerped at run speed, and the rotation always
    /// lerps over 0.1 s.
    /// </summary>
    public void SyncPositionFromNetwork(Vector3 pos, Quaternion rotation, Vector3 desiredVelocity, double timeDifference)
    {
        last_SyncPositionFromNetwork_pos = pos;
        last_SyncPositionFromNetwork_rotation = rotation;
        last_SyncPositionFromNetwork_desiredVelocity = desiredVelocity;
        lerpPosPoint1 = pos;

        if (desiredVelocity.magnitude > 0.1f)
        {
            Vector3 pointInMiddleVertical = pos + 0.5f * enemyStats.runSpeed * (float)timeDifference * transform.forward;
            if (Vector3.Distance(transform.position, pointInMiddleVertical) < Vector3.Distance(transform.position, navigationTarget))
            {
                pos = pointInMiddleVertical;
            }
            else
            {
                pos = navigationTarget;
            }
        }

        lerpPosPoint2 = pos;
        
        if (Vector3.Distance(transform.position, pos) > 4)
        {
            transform.position = pos;
        }
        else
        {
            if (desiredVelocity.magnitude > 0.1f || Vector3.Distance(transform.position, pos) > 0.5f)
            {
                navigationSpeed = enemyStats.runSpeed;
            }
            else
            {
                navigationSpeed = 0;
            }
            
            // Transition time is distance over run speed: 3 units at runSpeed 6 takes 0.5 s.
            // runSpeed must be above zero, since zero gives an infinite or NaN time.
            float transitionTime = Vector3.Distance(transform.position, pos) / enemyStats.runSpeed;
            LerpPositionEasyStop();
            LerpPositionEasy(transitionTime, pos);
        }

        LerpRotationEasyStop();
        LerpRotationEasy(0.1f, rotation);
    }

    /// <summary>
    /// Lerps only when the object is active and the agent is on a NavMesh; otherwise the object is
    /// placed at the target at once.
    /// </summary>
    public void LerpPosition(float time, Vector3 pos)
    {
        if (gameObject.activeInHierarchy && navMeshAgent.isOnNavMesh)
        {
            StartCoroutine(LerpPositionEnumerated(time, pos));
        }
        else
        {
            transform.position = pos;
        }
    }

    /// <summary>
    /// The agent is stopped and disabled during the lerp so it does not pull the object back, then
    /// re-enabled with its earlier stopped state. While crouched in cover the time is divided by 3,
    /// so 0.9 s becomes 0.3 s.
    /// </summary>
    private IEnumerator LerpPositionEnumerated(float time, Vector3 pos)
    {
        float elapsedTime = 0;
        Vector3 startingPos = transform.position;

        bool wasStopped = navMeshAgent.isStopped;
        navMeshAgent.isStopped = true;
        navMeshAgent.enabled = false;

        if (animator.GetBool("TakeSitCover"))
        {
            time /= 3;
        }

        while (elapsedTime < time)
        {
            AnimatorMove();
            transform.position = Vector3.Lerp(startingPos, pos, (elapsedTime / time));
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        navMeshAgent.enabled = true;
        navMeshAgent.isStopped = wasStopped;

        if (!wasStopped)
        {
        }
    }

    /// <summary>
    /// Only the latest handle is kept, so a caller should call LerpPositionEasyStop first, as
    /// SyncPositionFromNetwork does, or an earlier lerp keeps running unreachable.
    /// </summary>
    public void LerpPositionEasy(float time, Vector3 pos, bool animate = true)
    {
        lerpPositionEasy = StartCoroutine(LerpPositionEasyEnumerated(time, pos, animate));
    }

    /// <summary>
    /// Clears the lerp velocity and flags before stopping, so MovingTowardsDestinationEnumerated
    /// resumes its own steps.
    /// </summary>
    public void LerpPositionEasyStop()
    {
        navMeshAgentMovementEnabled = true;
        navMeshAgentVelocity = Vector3.zero;
        if (lerpPositionEasy != null) StopCoroutine(lerpPositionEasy);
        movementLerp = false;
    }

    /// <summary>
    /// Steps once per FixedUpdate using fixedDeltaTime, so the duration is in physics time: 0.5 s
    /// at a 0.02 s fixed step takes 25 steps. navMeshAgentVelocity is set to run speed toward the
    /// target so AnimatorMove sees movement.
    /// </summary>
    private IEnumerator LerpPositionEasyEnumerated(float time, Vector3 pos, bool animate = true)
    {
        movementLerp = true;
        float elapsedTime = 0;
        Vector3 startingPos = transform.position;

        navMeshAgentMovementEnabled = true;
        navMeshAgentVelocity = (pos - startingPos).normalized * enemyStats.runSpeed;

        while (elapsedTime < time)
        {
            if (animate)
            {
                AnimatorMove();
            }

            transform.position = Vector3.Lerp(startingPos, pos, (elapsedTime / time));
            elapsedTime += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        movementLerp = false;
    }

    /// <summary>
    /// Stores the handle so LerpRotationEasyStop can cancel it before the next sample starts a new
    /// one.
    /// </summary>
    public void LerpRotationEasy(float time, Quaternion rotation)
    {
        lerpRotationEasy = StartCoroutine(LerpRotationEasyEnumerated(time, rotation));
    }

    public void LerpRotationEasyStop()
    {
        if (lerpRotationEasy != null) StopCoroutine(lerpRotationEasy);
    }

    /// <summary>
    /// Rotates from the starting rotation toward the target in FixedUpdate steps over the given
    /// time.
    /// </summary>
    private IEnumerator LerpRotationEasyEnumerated(float time, Quaternion rotation)
    {
        float elapsedTime = 0;
        Quaternion startingRotation = transform.rotation;

        while (elapsedTime < time)
        {

            transform.rotation = Quaternion.Lerp(startingRotation, rotation, (elapsedTime / time));
            elapsedTime += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
    }

    public void StartMovingTowardsDestination(Vector3 destination)
    {
    }

    public void StartMovingTowardsDestination(float speed, Vector3 destination)
    {
    }

    /// <summary>
    /// Cancels the destination coroutine if one was started.
    /// </summary>
    public void StopMovingTowardsDestination()
    {
        if (movingTowardsDestination != null)
            StopCoroutine(movingTowardsDestination);
    }

    /// <summary>
    /// Moves at the given speed per fixed step until within 1 unit of the destination and keeps
    /// navigationSpeed set so non-owner animation plays; steps are skipped while a position lerp
    /// runs.
    /// </summary>
    private IEnumerator MovingTowardsDestinationEnumerated(float speed, Vector3 destination)
    {
        while ((Vector3.Distance(transform.position, destination) > 1))
        {
            navigationSpeed = speed;

            if (!movementLerp)
            {
                transform.position += (destination - transform.position).normalized * speed * Time.fixedDeltaTime;
            }

            yield return new WaitForFixedUpdate();
        }
    }

    public void SyncMovePoint()
    {
    }

    public void SyncChaseTarget()
    {
    }

    public void SyncCoverTarget()
    {
    }

    public void SyncChangedState()
    {
    }

    public void SyncCoverAndChaseTargets()
    {
    }

    public void SyncStoppedAgent(bool isIt)
    {
    }

    public void ExtendWeaponRangeForSomeTime(float range, float time)
    {
        weapons.GetCurrentWeapon().ExtendWeaponRangeForSomeTime(range, time);
    }

    /// <summary>
    /// DoAttack uses this range as the overlap radius and, plus 5, as the cover sphere-cast radius.
    /// </summary>
    public float GetCurrentWeaponAttackRange()
    {
        return weapons.GetCurrentWeapon().attackRange;
    }

    public bool IsCurrentWeaponReloading()
    {
        return weapons.GetCurrentWeapon().reloadStarted;
    }

    public EBaseWeaponStatsWeaponType GetCurrentWeaponType()
    {
        return weapons.GetCurrentWeapon().weaponType;
    }

    /// <summary>
    /// invoked by sync action on RPC_LivingFormUseSpecialSkill
    /// </summary>
    /// <param name="index"> 0 - stealth skill 1 - strong effect depends upon an NPC type</param>
    public void UseSpecialSkill(int index)
    {
        // Only index 1 is handled here and needs specialSkill, which exists only when
        // specialSkill1Prefab was set; stealth goes through Stealth.
        if (index == 1)
        {
            specialSkill.UseEffect();
        }
    }

    /// <summary>
    /// invoked by sync action on RPC_LivingFormStealth
    /// </summary>
    /// <param name="activateStealth">If set to <c>true</c> activate stealth.</param>
    public void Stealth(bool activateStealth)
    {
        // Turning stealth on replaces every material slot with stealthMaterial, hides listed
        // objects and holstered weapons, clears selection and moves the object to layer 11.
        // Turning it off copies the recorded materials back in order and sets layer 9.
        stealthIsActive = activateStealth;
        if (stealthIsActive)
        {
            isUnderSelection = false;
            foreach (Renderer renderer in stealthObjectRenderers)
            {
                Material[] mats = new Material[renderer.materials.Length];
                for (int i = 0; i < renderer.materials.Length; i++)
                {
                    mats[i] = stealthMaterial;
                }
                renderer.materials = mats;
            }

            foreach (var item in objectsToHideOnStealth)
            {
                item.SetActive(false);
            }

            weapons.HideHolsterWeapons();
            gameObject.layer = 11;
        }
        else
        {
            // One running index walks the flat list across all renderers: renderers with 2 and 3
            // material slots take entries 0 to 1 and 2 to 4.
            int defaultMaterialIndex = 0;
            for (int i = 0; i < stealthObjectRenderers.Count; i++)
            {
                if (!stealthObjectRenderers[i]) continue;

                Material[] mats = new Material[stealthObjectRenderers[i].materials.Length];
                for (int j = 0; j < mats.Length; j++)
                {
                    mats[j] = stealthRendererDefaultMaterials[defaultMaterialIndex];
                    defaultMaterialIndex++;
                }
                stealthObjectRenderers[i].materials = mats;
            }

            foreach (var item in objectsToHideOnStealth)
            {
                item.SetActive(true);
            }

            weapons.ShowHolsterWeapons();
            gameObject.layer = 9;
        }
    }

    /// <summary>
    /// Each call starts its own timer, and whichever timer ends first clears the flag:
    /// RedislocateLock(4) at 0 s and RedislocateLock(1) at 0.5 s clear it at 1.5 s.
    /// </summary>
    public void RedislocateLock(float t)
    {
        redislocateDone = true;
        StartCoroutine(RedislocateLockEnumerator(t));
    }

    private IEnumerator RedislocateLockEnumerator(float t)
    {
        yield return new WaitForSeconds(t);
        redislocateDone = false;
    }

    public void StatusEffectsChanged(StatusEffectStats in_stats, LivingForm in_LivingForm)
    {
        // Only non-owner instances pass status effect changes to the spawner.
        if (!m_AI_Spawner.m_PhotonView.isMine)
        {
            m_AI_Spawner.ChangedEffects(this, in_stats, in_LivingForm);
        }
    }

    public void ShowOutline(bool show)
    {
        if (aiColors)
        {
            aiColors.ShowOutline(show);
        }
    }

    public void ShowHealthStats()
    {
        // Coroutines cannot start on an inactive object, so nothing is shown while the unit is
        // inactive.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // Only a hidden UI is shown and timed; hits while it is visible do not extend the timer.
        if (livingForm && livingForm.uiStats && !livingForm.uiStats.gameObject.activeInHierarchy)
        {
            livingForm.uiStats.gameObject.SetActive(true);
            StartCoroutine(HealthStatsEnumerator());
        }
    }

    /// <summary>
    /// Hides the UI 1.2 s later unless the unit is selected, in which case it checks again every
    /// 1.2 s.
    /// </summary>
    private IEnumerator HealthStatsEnumerator()
    {
        yield return new WaitForSeconds(1.2f);
        if (!isUnderSelection)
        {
            if (livingForm && livingForm.uiStats)
            {
                livingForm.uiStats.gameObject.SetActive(false);
            }
        }
        else
        {
            StartCoroutine(HealthStatsEnumerator());
        }
    }

    public Coroutine cJumpFrom;
    public void JumpFromAnimation(float distance, float time)
    {
        // This method will make graphicAndCollidingObject to appear at the distance with decreasing speed.
        cJumpFrom = StartCoroutine(JumpFrom(distance, time));
    }

    public void StopJumpingAnimation()
    {
        if (cJumpFrom != null) StopCoroutine(cJumpFrom);
    }

    /// <summary>
    /// Moves the model from distance above the pivot down to zero, linearly in fixed steps:
    /// distance 3 over 1 s is 1.5 units up after 0.5 s. It ends at zero, but StopJumpingAnimation
    /// leaves the model wherever it was.
    /// </summary>
    private IEnumerator JumpFrom(float distance, float time)
    {
        Transform graphicObjectT = animator.gameObject.transform;

        float animationJumpInTimer = time;

        while (animationJumpInTimer > 0)
        {
            graphicObjectT.localPosition = Vector3.Lerp(Vector3.up * distance, Vector3.zero, 1f - animationJumpInTimer / time);

            yield return new WaitForFixedUpdate();
            animationJumpInTimer -= Time.fixedDeltaTime;
        }
        graphicObjectT.localPosition = Vector3.zero;
    }

    /// <summary>
    /// The argument goes straight to SetActive: true activates the model and the default false
    /// deactivates it.
    /// </summary>
    public void HideGraphicObject(bool hide = false)
    {
        animator.gameObject.SetActive(hide);
    }

    /// <summary>
    /// Each sound method moves its instance to the unit's current position before starting;
    /// starting an instance that is already playing restarts it, so one event does not overlap with
    /// itself.
    /// </summary>
    public void Sound_ThrowGrenade()
    {
        if (eventInstance_ThrowGrenade.isValid())
        {
            eventInstance_ThrowGrenade.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
            eventInstance_ThrowGrenade.start();
        }
    }

    public void Sound_TakeCover()
    {
        if (eventInstance_TakeCover.isValid())
        {
            eventInstance_TakeCover.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
            eventInstance_TakeCover.start();
        }
    }

    /// <summary>
    /// Unlike the other sound methods, this one has no validity check before using the instance.
    /// </summary>
    public void Sound_Death()
    {
        eventInstance_Death.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
        eventInstance_Death.start();
    }

    public void Sound_Spawn()
    {
        if (eventInstance_Spawn.isValid())
        {
            eventInstance_Spawn.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
            eventInstance_Spawn.start();
        }
    }

    public void Sound_Reloading()
    {
        if (eventInstance_Reloading.isValid())
        {
            eventInstance_Reloading.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
            eventInstance_Reloading.start();
        }
    }

    public void ReloadingStarted()
    {
        Sound_Reloading();
    }

    /// <summary>
    /// Walks every pool of the spawner and returns true for the first active AI with enemyStats
    /// health above 0 within the distance that also meets the selection and attack filters
    /// (isUnderAttack above 0.5). Nothing excludes this controller, so if it is listed in a pool it
    /// can match itself.
    /// </summary>
    public bool IsThereAnyOtherAIAround(float distance, bool shoudBeUnderSelection = false, bool shoudBeUnderAttack = false)
    {
        foreach (var item in m_AI_Spawner.spawnedNPC)
        {
            foreach (var AIitem in item.poolSpawned)
            {
                if (AIitem.gameObject.activeInHierarchy)
                {
                    if (AIitem.enemyStats.health > 0)
                    {
                        if (Vector3.Distance(AIitem.transform.position, transform.position) < distance)
                        {
                            if (!shoudBeUnderSelection || AIitem.isUnderSelection)
                            {
                                if (!shoudBeUnderAttack || AIitem.isUnderAttack > 0.5f)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Stores the last hit's direction and position; Death pushes the ragdoll with them if the
    /// direction is non-zero.
    /// </summary>
    public void ApplyImpulse(Vector3 rot, Vector3 pos)
    {
        _lastKnownImpulseRotation = rot;
        _lastKnownImpulsePosition = pos;
    }
}
