// The enemies' kinds, each an enemy prefab (LevelPrefabs.BuildEnemy) with the AI_State assets that the
// editor's asset files held, made from the game's own decision and action classes: the rifle soldier,
// the marksman who keeps his distance, the swordsman, the alarm guard, the stalker, the jumper and
// the eight skill users of the boss room. The spawners (LevelPrefabs) list them.
// In every state the dead-target transition comes last: AI_State.CheckTransitions goes on through a
// state's transitions after one has switched, and the last switch stands.
using System;
using System.Collections.Generic;
using dalvinia;
using UnityEngine;

namespace GameStart
{
    public static class EnemyPrefabs
    {
        public static GameObject Soldier, Marksman, Swordsman, Guard, Stalker, Jumper;
        /// <summary>The boss room's skill users: blade, circle damage, push out, smash hit (which stuns), ram, vampire, bomber, grenadier.</summary>
        public static GameObject[] SkillUsers;
        /// <summary>The enemy blade, for the swordsman's AI_Weapons.meleeWeaponPrefab.</summary>
        public static Weapon Blade;

        static List<AI_State> all;

        /// <summary>Makes the kinds; the states go into the database the map scenes' AI_StatesDataBase numbers them by.</summary>
        public static void Register(Weapon rifle, AI_StatesDataBaseSO database)
        {
            all = new List<AI_State>();
            Blade = Host.Prefab("Level/EnemyBlade", EnemyBlade).GetComponent<Weapon>();
            GameObject ragdoll = Host.Prefab("Level/EnemyRagdoll", Ragdoll);

            AI_State[] soldier = SoldierStates();
            Soldier = Enemy("Level/Enemy", rifle, soldier, ragdoll, c =>
            {
                c.FMODEvent_TakeCover = "event:/enemies/soldier_take_cover";
            });
            Marksman = Enemy("Level/EnemyMarksman", rifle, MarksmanStates(), ragdoll, c =>
            {
                c.keepDistance = true;
                c.aiColors.color1 = new Color(0.2f, 0.35f, 0.6f);
            });
            Swordsman = Enemy("Level/EnemySwordsman", rifle, SwordsmanStates(), ragdoll, c =>
            {
                c.runWhileShoot = true;
                c.weapons.meleeWeaponPrefab = Blade;
                c.weapons.meleeWeaponTransform = c.weapons.mainHandWeaponTransform;
                // The attack clip's events swing the blade: AnimationMeleeWeapons hands them to AI_Weapons.
                var relay = c.animator.gameObject.AddComponent<AnimationMeleeWeapons>();
                relay.aiWeapons = c.weapons;
                c.animator.AddTriggerEvent("Shoot", 0.15f, "AttackStarted", "WeaponType", 0);
                c.animator.AddTriggerEvent("Shoot", 0.45f, "AttackEnded", "WeaponType", 0);
                c.aiColors.color1 = new Color(0.6f, 0.45f, 0.1f);
            });
            Guard = Enemy("Level/EnemyGuard", rifle, GuardStates(), ragdoll, c => c.aiColors.color1 = new Color(0.6f, 0.6f, 0.15f));
            Stalker = Enemy("Level/EnemyStalker", rifle, StalkerStates(), ragdoll, c =>
            {
                c.stealthTime = 3f;
                c.aiColors.color1 = new Color(0.3f, 0.3f, 0.3f);
            });
            AI_State jumpIn = State("JumpIn", new AI_Action[] { Asset<AI_Action_JumpInAnimated>("JumpInAnimated") });
            jumpIn.transitions = new[] { To(Asset<AI_JumpInAnimatedEndedDecision>("JumpInAnimatedEnded"), soldier[0], soldier[soldier.Length - 1]) };
            Keep(jumpIn);
            Jumper = Enemy("Level/EnemyJumper", rifle, soldier, ragdoll, c =>
            {
                c.jumpInState = jumpIn;
                c.aiColors.color1 = new Color(0.15f, 0.5f, 0.2f);
            });

            SkillUsers = new[]
            {
                SkillUser("Blade", rifle, ragdoll, null, go =>
                {
                    var s = go.AddComponent<BladeDirectionalAreaSkill>();
                    // Used on a player within its blow's reach: the blow strikes once, 1.5 about its start 2.5 ahead.
                    Reach(s, 0f, 4f);
                    s.effectTimeInitial = s.effectTimeAfterAnimation = 0.05f;
                    s.effectTime = 0.3f;
                    s.effectTimeAfter = 0.1f;
                    s.startPosition = Build.Object("Start", go.transform).transform;
                    s.startPosition.localPosition = new Vector3(0f, 0f, 2.5f);
                    s.endPosition = Build.Object("End", go.transform).transform;
                    s.endPosition.localPosition = new Vector3(0f, 0f, 8f);
                    s.damageCollider = Strike(go.transform, 25f, 1.5f);
                    // The sweep is the blast, which strikes as it shows and hides when the sweep is over.
                    s.effectObject = s.damageCollider.gameObject;
                    s.effectObject.AddComponent<AutoHide>().timer = s.effectTime;
                }),
                SkillUser("CircleDamage", rifle, ragdoll, null, go =>
                {
                    var s = go.AddComponent<CircleDamageAreaSkill>();
                    Reach(s, 0f, 5f);
                    s.damageBase = 20f;
                    s.pulses = 2;
                    s.effectTimeInitial = s.effectTimeAfterAnimation = s.effectTimeAfterParticles = s.effectTimeAfterPulseActivation = s.effectTimePulse = 0.05f;
                    s.affectRange = 5f;
                    s.affectMask = LayerMask.GetMask("Attackable");
                    s.affectGroup = EEffectAffectGroup.player;
                    s.warningObject = Part("Warning", go.transform);
                    s.effectObject = Part("Effect", go.transform);
                    s.sparksParticles = Build.Add<ParticleSystem>("Sparks", go.transform);
                }),
                SkillUser("PushOut", rifle, ragdoll, null, go =>
                {
                    var s = go.AddComponent<CirclePushOutSkill>();
                    Reach(s, 0f, 5f);
                    s.effectTimeInitial = s.effectTimeAfterAnimation = 0.02f;
                    s.forceSize = 20f;
                    s.affectRange = 5f;
                    s.affectMask = LayerMask.GetMask("Attackable");
                    s.affectGroup = EEffectAffectGroup.player;
                    s.effectObject = Part("Effect", go.transform);
                    s.effectObject2 = Part("Effect2", go.transform);
                }),
                // The smash hit carries a status effect: it stuns the players it reaches.
                SkillUser("SmashHit", rifle, ragdoll, null, go =>
                {
                    var s = go.AddComponent<SmashHitDirectionalSkill>();
                    Reach(s, 0f, 3f);
                    s.effectTimeInitial = s.effectTimeAfterAnimation = 0.02f;
                    s.statusEffect = new LivingFormStatusEffect { statusEffect = ELivingFormStatus.stun, currentEffectTime = 1f };
                    s.forceSize = 5f;
                }),
                SkillUser("Ram", rifle, ragdoll, null, go =>
                {
                    var s = go.AddComponent<DirectionalRamSkill>();
                    Reach(s, 3f, 12f);
                    s.effectTimeInitial = s.effectTimeAfterAnimation = 0.05f;
                    s.effectTimePost = 0.3f;
                    // The charge: a blast along the ram's reach ahead of the user, which strikes as it shows.
                    s.effectObject = Strike(go.transform, 20f, 6f).gameObject;
                    s.effectObject.transform.localPosition = new Vector3(0f, 0f, 6f);
                }),
                SkillUser("Vampire", rifle, ragdoll, null, go =>
                {
                    var s = go.AddComponent<VampireSkill>();
                    Reach(s, 0f, 5f);
                    s.damageBase = 20f;
                    s.effectTimeInitial = s.effectTimeAfterAnimation = s.effectTimeAfterParticles = s.effectTimeAfterPulseActivation = s.effectTimePulse = 0.05f;
                    s.affectRange = 5f;
                    s.affectMask = LayerMask.GetMask("Attackable");
                    s.warningObject = Part("Warning", go.transform);
                    s.effectObject = Part("Effect", go.transform);
                    s.sparksParticles = Build.Add<ParticleSystem>("Sparks", go.transform);
                }),
                // The bomber blows itself up: its skill's state calls out its death.
                SkillUser("Bomber", rifle, ragdoll, Asset<AI_ActionSound_Death>("SoundDeath"), go =>
                {
                    var s = go.AddComponent<ExplosionSkill>();
                    Reach(s, 0f, 4f);
                    s.damageBase = 30f;
                    s.effectTimeInitial = s.effectTimeInitialAfterAnimation = s.effectTimeAfterEffect = 0.05f;
                    s.affectRange = 5f;
                    s.affectMask = LayerMask.GetMask("Attackable", "AttackableNPC");
                    s.warningObject = Part("Warning", go.transform);
                    s.effectObject = Part("Effect", go.transform);
                    s.FMODEvent_TriggerSound = "event:/enemies/bomber_trigger";
                    s.FMODEvent_ExplosionSound = "event:/enemies/bomber_explosion";
                }, c => c.FMODEvent_Death = "event:/enemies/bomber_death"),
                SkillUser("Grenadier", rifle, ragdoll, Asset<AI_ActionSound_ThrowGrenade>("SoundThrowGrenade"), go =>
                {
                    var s = go.AddComponent<GrenadeSkill>();
                    Reach(s, 5f, 18f);
                    s.damageBase = 15f;
                    s.pulses = 2;
                    s.effectTimeInitial1 = s.effectTimeInitial2 = 0.1f;
                    s.effectTimePulse = 0.2f;
                    s.affectRange = 3f;
                    s.affectMask = LayerMask.GetMask("Attackable");
                    s.affectGroup = EEffectAffectGroup.player;
                    s.grenadeObject = Part("Grenade", go.transform);
                    s.grenadeTrail = Part("Trail", go.transform);
                    s.effectObject = Part("Effect", go.transform);
                    s.warningObject = Part("Warning", go.transform);
                    s.FMODEvent_Explode = "event:/enemies/grenade_explode";
                    s.FMODEvent_Prepare = "event:/enemies/grenade_prepare";
                }, c => c.FMODEvent_ThrowGrenade = "event:/enemies/grenadier_throw"),
            };
            database.states = all;
        }

        /// <summary>An enemy of a kind: the common body with those states, then what the kind changes.</summary>
        static GameObject Enemy(string path, Weapon rifle, AI_State[] states, GameObject ragdoll, Action<AI_StateController> kind)
        {
            return Host.Prefab(path, go =>
            {
                AI_StateController controller = LevelPrefabs.BuildEnemy(go, rifle, states);
                controller.deathBodyRagdollPrefab = ragdoll;
                kind(controller);
            });
        }

        // ---- states of the kinds -------------------------------------------------------------

        /// <summary>
        /// The rifle soldier: patrols, sees, chases and shoots; while reloading (or once its bravery
        /// falls) it takes a cover, calling it out, and fights from there until the cover no longer
        /// shields it; it shoots the barrels next to its target, chases a target that got far or a
        /// nearer player, and runs away when badly hurt until its bravery is back.
        /// </summary>
        static AI_State[] SoldierStates()
        {
            AI_State patrol = State("Patrol"), chase = State("Chase"), attack = State("Attack"), cover = State("TakeCover");
            AI_State fromCover = State("AttackFromCover"), flee = State("RunAway"), remain = State("RemainInState");
            var dead = Asset<AI_TargetIsDeadDecision>("TargetIsDead");
            var inRange = Asset<AI_RangeAttackDecision>("RangeAttack");
            // Badly hurt (below a tenth of its health) it runs; cornered, it gathers courage and its
            // health comes back no further than that tenth, so the next hit after its return kills it.
            var scared = Asset<AI_RunAwayDecision>("RunAway", d => { d.minimalHealth = 10f; d.minimalBravery = 0f; });
            var barrels = Asset<AI_TryToAttackDestructable>("TryToAttackDestructable", d => d.destructablesMask = LayerMask.GetMask("AttackableNPC"));

            Hunt(patrol, chase, attack);
            patrol.transitions = new[] { To(Asset<AI_LookDecision>("Look"), chase, remain), To(scared, flee, remain) };
            chase.transitions = new[] { To(inRange, attack, remain), To(scared, flee, remain), To(dead, patrol, remain) };
            attack.transitions = new[]
            {
                To(Asset<AI_SwitchTargetDecision>("SwitchTarget"), chase, remain),
                To(inRange, remain, chase),
                To(Asset<AI_TargetIsFarAwayDecision>("TargetIsFarAway", d => d.distance = 40f), chase, remain),
                To(barrels, remain, remain),
                To(Asset<AI_TakeCoverTacticDecision>("TakeCoverTactic"), cover, remain),
                To(Asset<AI_TakeShootCoverDecision>("TakeShootCover"), cover, remain),
                To(scared, flee, remain),
                To(dead, patrol, remain),
            };
            cover.actions = new AI_Action[] { Asset<AI_Action_MoveToCover>("MoveToCover") };
            cover.transitionActions = new AI_Action[] { Asset<AI_ActionSound_TakeCover>("SoundTakeCover") };
            cover.transitions = new[] { To(Asset<AI_CoverIsTaken>("CoverIsTaken"), fromCover, remain), To(scared, flee, remain), To(dead, patrol, remain) };
            fromCover.actions = attack.actions;
            fromCover.transitions = new[] { To(Asset<AI_LostCoverDecision>("LostCover"), attack, remain), To(scared, flee, remain), To(dead, patrol, remain) };
            flee.actions = new AI_Action[] { Asset<AI_Action_RunAway>("RunAway", a => a.regenerateHealthMax = 10f) };
            flee.transitions = new[] { To(Asset<AI_HasBraveryDecision>("HasBravery"), patrol, remain) };
            return Keep(patrol, chase, attack, cover, fromCover, flee, remain);
        }

        /// <summary>
        /// The marksman: keeps its distance (it steps back from a player who comes close), moves to
        /// another spot from which it still sees its target when shot at (not again for a while), and
        /// hides behind a hideout while it reloads.
        /// </summary>
        static AI_State[] MarksmanStates()
        {
            AI_State patrol = State("MarksmanPatrol"), chase = State("MarksmanChase"), attack = State("MarksmanAttack");
            AI_State move = State("Relocate"), hide = State("Hide"), remain = State("RemainInState");
            var dead = Asset<AI_TargetIsDeadDecision>("TargetIsDead");
            var inRange = Asset<AI_RangeAttackDecision>("RangeAttack");

            Hunt(patrol, chase, attack);
            patrol.transitions = new[] { To(Asset<AI_LookDecision>("Look"), chase, remain) };
            chase.transitions = new[] { To(inRange, attack, remain), To(dead, patrol, remain) };
            attack.transitions = new[]
            {
                To(inRange, remain, chase),
                To(Asset<AI_RedislocateDecision>("Redislocate", d => { d.redislocateOn_UnderAttack = true; d.randomRange_UnderAttack = 2; d.allowRedislocateMultiple = false; }), move, remain),
                To(Asset<AI_RunBackToDistanceDecision>("RunBackToDistance", d => d.minimalDistanceToRunBack = 6f), move, remain),
                To(Asset<AI_TakeProtectiveCover>("TakeProtectiveCover"), hide, remain),
                To(dead, patrol, remain),
            };
            move.actions = new AI_Action[] { Asset<AI_Action_MoveToPoint>("MoveToPoint") };
            move.transitions = new[] { To(Asset<AI_ArrivedOnPoint>("ArrivedOnPoint"), attack, remain), To(dead, patrol, remain) };
            hide.actions = new AI_Action[] { Asset<AI_Action_MoveToCover>("MoveToCover") };
            hide.transitions = new[] { To(Asset<AI_CoverIsTaken>("CoverIsTaken"), attack, remain), To(dead, patrol, remain) };
            return Keep(patrol, chase, attack, move, hide, remain);
        }

        /// <summary>
        /// The swordsman: shoots its rifle from afar, takes its blade for a player who comes within
        /// six and closes in to cut; a player who gets ten away sees the rifle again, and one far
        /// off is chased.
        /// </summary>
        static AI_State[] SwordsmanStates()
        {
            AI_State patrol = State("SwordsmanPatrol"), chase = State("SwordsmanChase"), attack = State("SwordsmanAttack"), remain = State("RemainInState");
            var dead = Asset<AI_TargetIsDeadDecision>("TargetIsDead");
            var inRange = Asset<AI_RangeAttackDecision>("RangeAttack");

            Hunt(patrol, chase, attack);
            patrol.transitions = new[] { To(Asset<AI_LookDecision>("Look"), chase, remain) };
            chase.transitions = new[]
            {
                To(Asset<AI_SwitchToWeaponDecision>("SwitchToRifle", d => { d.typeToSwitch = EBaseWeaponStatsWeaponType.rifle; d.distanceMin = 10f; d.distanceMax = 60f; }), remain, remain),
                To(inRange, attack, remain),
                To(dead, patrol, remain),
            };
            attack.transitions = new[]
            {
                To(Asset<AI_SwitchToWeaponDecision>("SwitchToBlade", d => { d.typeToSwitch = EBaseWeaponStatsWeaponType.melee; d.distanceMin = 0f; d.distanceMax = 6f; }), remain, remain),
                To(inRange, remain, chase),
                To(Asset<AI_TargetDistanceCheckDecision>("TargetFarOff", d => { d.checkNear = false; d.distance = 25f; }), chase, remain),
                To(dead, patrol, remain),
            };
            return Keep(patrol, chase, attack, remain);
        }

        /// <summary>
        /// The alarm guard: once it has seen a player it runs to the room's alarm console, if one is
        /// within thirty, and sets it off (the console then rouses every enemy around), then fights.
        /// </summary>
        static AI_State[] GuardStates()
        {
            AI_State patrol = State("GuardPatrol"), chase = State("GuardChase"), attack = State("GuardAttack");
            AI_State run = State("RunToConsole"), use = State("UseConsole"), remain = State("RemainInState");
            var dead = Asset<AI_TargetIsDeadDecision>("TargetIsDead");
            var inRange = Asset<AI_RangeAttackDecision>("RangeAttack");

            Hunt(patrol, chase, attack);
            patrol.transitions = new[] { To(Asset<AI_LookDecision>("Look"), chase, remain) };
            chase.transitions = new[] { To(inRange, attack, remain), To(dead, patrol, remain), To(Asset<AI_RunToAlertDecision>("RunToAlert", d => d.lookRange = 30f), run, remain) };
            attack.transitions = new[] { To(inRange, remain, chase), To(dead, patrol, remain) };
            run.actions = chase.actions;
            run.transitions = new[] { To(Asset<AI_AlertIsTakenDecision>("AlertIsTaken"), use, remain) };
            use.actions = new AI_Action[] { Asset<AI_Action_UseAlert>("UseAlert") };
            use.transitions = new[] { To(Asset<AI_AlertIsStarted>("AlertIsStarted"), patrol, remain) };
            return Keep(patrol, chase, attack, run, use, remain);
        }

        /// <summary>The stalker: it turns stealthy while it patrols and chases, and shows itself again while it attacks.</summary>
        static AI_State[] StalkerStates()
        {
            AI_State patrol = State("StalkerPatrol"), chase = State("StalkerChase"), attack = State("StalkerAttack"), remain = State("RemainInState");
            var dead = Asset<AI_TargetIsDeadDecision>("TargetIsDead");
            var inRange = Asset<AI_RangeAttackDecision>("RangeAttack");
            var hide = Asset<AI_ChangeStealthModeDecision>("StealthOn", d => d.activateStealth = true);

            Hunt(patrol, chase, attack);
            patrol.transitions = new[] { To(hide, remain, remain), To(Asset<AI_LookDecision>("Look"), chase, remain) };
            chase.transitions = new[] { To(hide, remain, remain), To(inRange, attack, remain), To(dead, patrol, remain) };
            attack.transitions = new[] { To(Asset<AI_ChangeStealthModeDecision>("StealthOff", d => d.activateStealth = false), remain, remain), To(inRange, remain, chase), To(dead, patrol, remain) };
            return Keep(patrol, chase, attack, remain);
        }

        /// <summary>
        /// A skill user of the boss room: a rifle soldier that, with its target within its skill's
        /// reach, uses its skill (specialSkill1Prefab), calling out what its state's sound says.
        /// </summary>
        static GameObject SkillUser(string name, Weapon rifle, GameObject ragdoll, AI_Action sound, Action<GameObject> skill, Action<AI_StateController> more = null)
        {
            AI_State patrol = State(name + "Patrol"), chase = State(name + "Chase"), attack = State(name + "Attack");
            AI_State use = State(name + "UseSkill"), remain = State("RemainInState");
            var dead = Asset<AI_TargetIsDeadDecision>("TargetIsDead");
            var inRange = Asset<AI_RangeAttackDecision>("RangeAttack");
            Hunt(patrol, chase, attack);
            patrol.transitions = new[] { To(Asset<AI_LookDecision>("Look"), chase, remain) };
            chase.transitions = new[] { To(inRange, attack, remain), To(dead, patrol, remain) };
            attack.transitions = new[] { To(inRange, remain, chase), To(Asset<AI_UseSkillDecision>("UseSkill"), use, remain), To(dead, patrol, remain) };
            use.actions = new AI_Action[] { Asset<AI_Action_UseSpecialSkill>("UseSpecialSkill") };
            if (sound != null) use.transitionActions = new[] { sound };
            use.transitions = new[] { To(Asset<AI_SpecialSkillUsedDecision>("SpecialSkillUsed"), attack, remain) };
            GameObject skillPrefab = Host.Prefab("Level/Skills/" + name, skill);
            return Enemy("Level/SkillUser" + name, rifle, Keep(patrol, chase, attack, use, remain), ragdoll, c =>
            {
                c.specialSkill1Prefab = skillPrefab;
                c.aiColors.color1 = new Color(0.5f, 0.1f, 0.5f);
                more?.Invoke(c);
            });
        }

        static void Reach(SpecialSkill skill, float min, float max)
        {
            skill.distanceMin = min;
            skill.distanceMax = max;
        }

        static GameObject Part(string name, Transform parent) { return Build.Object(name, parent, false); }

        /// <summary>A skill's blast: it strikes the players (their layer), not the enemies around its user.</summary>
        static EffectDamageCollider Strike(Transform parent, float damage, float range)
        {
            EffectDamageCollider blast = RoomProps.Blast(parent, damage, range, EEffectAffectGroup.player);
            blast.affectMask = LayerMask.GetMask("Attackable");
            return blast;
        }

        // ---- blade and ragdoll -----------------------------------------------------------------

        /// <summary>The enemy blade ("enemy_sword" of params/w_e): its edge hurts while the attack clip's events hold it out.</summary>
        static void EnemyBlade(GameObject go)
        {
            var w = go.AddComponent<Weapon>();
            w.weaponType = EBaseWeaponStatsWeaponType.melee;
            w.weaponOwner = EWeaponOwner.enemy;
            w.weaponNameInBase = "enemy_sword";
            w.attackRange = 2f;
            w.attackSpeed = 1f;
            w.objectGraphicModel = Build.Object("Model", go.transform);
            w.shootingPoint = go.transform;
            Projectile edge = PlayerPrefabs.MeleeEdge(go.transform, new Vector3(0f, 0f, 0.9f));
            PlayerPrefabs.SetHitEffects(edge, "enemy_sword");
            w.meleeProjectiles = new[] { edge };
        }

        /// <summary>
        /// The body that falls when an enemy dies: its bones take the pose of the living enemy's
        /// (RagdollController), the hit pushes it, and the first fall spills blood on the floor
        /// around (the pool's BloodDecalSpawner).
        /// </summary>
        static void Ragdoll(GameObject go)
        {
            go.AddComponent<RagdollController>().forceStrength = 0.2f;
            Transform hips = Build.Object("Hips", go.transform).transform;
            hips.localPosition = new Vector3(0f, 1f, 0f);
            hips.gameObject.AddComponent<Rigidbody>().drag = 5f;
            hips.gameObject.AddComponent<MeshRenderer>();
            Transform head = Build.Object("Head", hips).transform;
            head.localPosition = new Vector3(0f, 0.7f, 0f);
            head.gameObject.AddComponent<Rigidbody>().drag = 5f;
            var blood = go.AddComponent<BloodSpawnerOnDeathBody>();
            blood.spawnPointTransform = hips;
            blood.spawnBloodDropsRate = 15;
        }

        // ---- asset helpers ---------------------------------------------------------------------

        static AI_State[] Keep(params AI_State[] states)
        {
            foreach (AI_State s in states) if (!all.Contains(s)) all.Add(s);
            return states;
        }

        static AI_State State(string name, AI_Action[] actions = null)
        {
            AI_State s = Asset<AI_State>(name);
            s.actions = actions ?? new AI_Action[0];
            s.transitions = new AI_Transition[0];
            s.transitionActions = new AI_Action[0];
            return s;
        }

        static AI_Transition To(AI_Decision decision, AI_State trueState, AI_State falseState)
        {
            return new AI_Transition { decision = decision, trueState = trueState, falseState = falseState, frequency = AI_DecisionFrequency.fast };
        }

        /// <summary>The actions of the three states every kind has: it patrols, chases what it saw and attacks it.</summary>
        static void Hunt(AI_State patrol, AI_State chase, AI_State attack)
        {
            patrol.actions = new AI_Action[] { Asset<AI_Action_Patrol>("Patrol") };
            chase.actions = new AI_Action[] { Asset<AI_Action_MoveToTarget>("MoveToTarget") };
            attack.actions = new AI_Action[] { Asset<AI_Action_AttackTarget>("AttackTarget") };
        }

        static T Asset<T>(string name, Action<T> setup = null) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            setup?.Invoke(asset);
            return asset;
        }
    }
}
