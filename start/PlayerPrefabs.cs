// The player's prefab "PlayerDefault", its skin, weapons and projectiles, and the pieces its scripts
// spawn (attack marker, status effects, stats UI, shield effect), as the editor's prefabs held them.
using dalvinia;
using UnityEngine;
using CharacterController = dalvinia.CharacterController;

namespace GameStart
{
    public static class PlayerPrefabs
    {
        /// <summary>The name PhotonGameManager.playerInstancePrefabName gives PhotonNetwork.Instantiate.</summary>
        public const string PlayerName = "PlayerDefault";
        /// <summary>WeaponsDatabase.translationFilePath: the folder of w.json and w_e.json under src/Resources.</summary>
        public const string WeaponsDataPath = "params";
        /// <summary>The ids of stubs/PlayFab/title.json and of w.json.</summary>
        public const string RifleId = "rifle_01", PistolId = "pistol_01", SwordId = "sword_01", LaserId = "laser_01";

        public static GameObject Player;
        /// <summary>PlayerInventoryRoom.weaponDatabase: weapon id to prefab.</summary>
        public static WeaponDatabase Weapons;
        public static Weapon Rifle, Pistol, Sword, Laser;
        /// <summary>For ProjectilesPoolManager.projectilePrefabs: the player's bullets, pooled by prefab name.</summary>
        public static Projectile[] Projectiles;
        /// <summary>For ProjectilesPoolManager.projectileBloodPrefabs: the splatters the player's projectiles ask the pool for.</summary>
        public static GameObject[] BloodPrefabs;
        /// <summary>CharacterFight.attackMarkerPrefab, a PlayerAttackTarget.</summary>
        public static GameObject AttackMarker;
        /// <summary>CharacterSkin.skinPrefab: the Animator and AnimationMeleeWeapons.</summary>
        public static GameObject Skin;
        /// <summary>LivingForm's statusEffectsPrefab, uiStatsPrefab and shieldDamageEffectPrefab; enemies may use them too.</summary>
        public static GameObject StatusEffectsPrefab, LivingFormUIPrefab, ShieldEffectPrefab;

        /// <summary>When the melee attack's clip raises its events after the "Shoot" trigger.</summary>
        public const float MeleeHitStart = 0.15f, MeleeHitEnd = 0.4f;

        public static void Register()
        {
            BloodPrefabs = new[] { Splatter("Effects/Splatter_Human"), Splatter("Effects/Splatter_Alien"), Splatter("Effects/Splatter_Metal") };
            Projectile bullet = Bullet("Projectiles/PlayerBullet");
            Projectiles = new[] { bullet };
            Rifle = Gun(RifleId, EBaseWeaponStatsWeaponType.rifle, 0, ECardWeaponType.primary, bullet);
            Pistol = Gun(PistolId, EBaseWeaponStatsWeaponType.pistol, 1, ECardWeaponType.secondary, bullet);
            Sword = Blade(SwordId);
            Laser = Beam(LaserId, bullet);

            Weapons = ScriptableObject.CreateInstance<WeaponDatabase>();
            Weapons.name = "WeaponDatabase";
            Weapons.weapons = new[] { Pair(RifleId, Rifle), Pair(PistolId, Pistol), Pair(SwordId, Sword), Pair(LaserId, Laser) };
            Host.RegisterAsset("Weapons/WeaponDatabase", Weapons);

            AttackMarker = Host.Prefab("Player/AttackMarker", go =>
            {
                go.AddComponent<PlayerAttackTarget>();
                Build.Object("Ring", go.transform);
            });
            Skin = Host.Prefab("Player/Skin", go =>
            {
                Animator animator = go.AddComponent<Animator>();
                go.AddComponent<AnimationMeleeWeapons>();
                // The sword's attack clip: CharacterWeapons.CurrentWeaponStartShooting sets "Shoot"
                // for the melee weapon (WeaponType 2) and its events switch the sword's
                // meleeProjectiles on and off.
                animator.AddTriggerEvent("Shoot", MeleeHitStart, "AttackStarted", "WeaponType", 2);
                animator.AddTriggerEvent("Shoot", MeleeHitEnd, "AttackEnded", "WeaponType", 2);
                // The run clip's footsteps, two a loop while the player moves.
                animator.AddRepeatingEvent("MoveSpeed", 0.1f, 0.35f, "FootStep", 0);
                go.AddComponent<FootStepSoundController>().FMODEvent_FootStep = "event:/sfx/footstep_player";
                Build.Object("Model", go.transform);
            });
            StatusEffectsPrefab = Host.Prefab("Player/StatusEffects", BuildStatusEffects);
            LivingFormUIPrefab = Host.Prefab("Player/LivingFormUI", BuildLivingFormUI);
            ShieldEffectPrefab = Host.Prefab("Player/ShieldDamageEffect", go =>
            {
                Build.Object("Shield", go.transform);
                go.SetActive(false);
            });
            Player = Host.Prefab(PlayerName, BuildPlayer);
        }

        static WeaponNamePair Pair(string id, Weapon prefab)
        {
            return new WeaponNamePair { weaponID = id, weaponPrefab = prefab };
        }

        // ---- the player ------------------------------------------------------------------------

        static void BuildPlayer(GameObject go)
        {
            go.tag = "Player";
            go.layer = LayerMask.NameToLayer("Attackable");

            Rigidbody body = go.AddComponent<Rigidbody>();
            body.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;
            CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
            capsule.center = new Vector3(0f, 1.5f, 0f);
            capsule.radius = 0.5f;
            capsule.height = 3f;
            go.AddComponent<PhotonView>();
            go.AddComponent<PhotonTransformView>();

            CharacterSkin skin = go.AddComponent<CharacterSkin>();
            skin.skinPrefab = Skin;

            LivingForm living = go.AddComponent<LivingForm>();
            living.isPlayer = true;
            living.structureMaterial = ELivingFormMaterial.skin;
            living.healthMax = living.health = 100f;
            living.shieldsMax = living.shields = 100f;
            living.shieldRecoveryRate = 0.1f;
            living.statusEffectsPrefab = StatusEffectsPrefab;
            living.uiStatsPrefab = LivingFormUIPrefab;
            living.shieldDamageEffectPrefab = ShieldEffectPrefab;
            living.effectTypes.Add(new LivingFormStatusEffectType { statusEffect = ELivingFormStatus.stun });

            CharacterController controller = go.AddComponent<CharacterController>();
            controller.moveSpeed = controller.moveSpeedNormal = controller.moveSpeedShooting = 5f;
            controller.graphicModel = go;
            CharacterAnimation animation = go.AddComponent<CharacterAnimation>();

            CharacterMovement movement = go.AddComponent<CharacterMovement>();
            CharacterFight fight = go.AddComponent<CharacterFight>();
            CharacterSoundManager sounds = go.AddComponent<CharacterSoundManager>();
            sounds.evade_local_ref = "event:/player/evade";
            sounds.evade_net_ref = "event:/player/evade_net";
            sounds.fStep_local_ref = "event:/player/footstep";
            sounds.fStep_net_ref = "event:/player/footstep_net";
            sounds.shield_break_local_ref = "event:/player/shield_break";
            sounds.shield_damage_local_ref = "event:/player/shield_damage";
            sounds.wswitch_local_ref = "event:/player/weapon_switch";
            sounds.takenDamage_local_ref = "event:/player/taken_damage";

            CharacterStats stats = go.AddComponent<CharacterStats>();
            // After CharacterStats and CharacterFight, whose Start loads the weapons: its own Start
            // applies the room inventory's stats once the level generator is there and then
            // marks them loaded, after which LoadWeapons does nothing.
            CharacterWeapons weapons = go.AddComponent<CharacterWeapons>();
            weapons.livingForm = living;
            weapons.mainHandWeaponTransform = Point("MainHand", go, 0.3f, 1.5f, 0.4f);
            weapons.mainHandWeaponHolsterTransform = Point("MainHandHolster", go, 0f, 1.8f, -0.4f);
            weapons.offHandWeaponTransform = Point("OffHand", go, 0.3f, 1.5f, 0.4f);
            weapons.offHandWeaponHolsterTransform = Point("OffHandHolster", go, 0.4f, 1f, 0f);
            weapons.meleeWeaponTransform = Point("Melee", go, 0.3f, 1.5f, 0.4f);
            weapons.meleeWeaponHolsterTransform = Point("MeleeHolster", go, -0.2f, 1.8f, -0.4f);
            weapons.mainHandWeaponPrefab = Rifle;
            weapons.offHandWeaponPrefab = Pistol;
            weapons.meleeWeaponPrefab = Sword;
            weapons.reloadingIndicator = ReloadBar(go);
            // The armour: CharacterColors.Start puts the room inventory's head, body and legs
            // meshes in its three sources and combines them with their nine colours.
            CharacterSkinnedMeshItem armour = Build.Add<CharacterSkinnedMeshItem>("Armour", go.transform);
            armour.workOnEnable = false;
            armour.rootBone = Build.Object("Root", armour.transform).transform;
            // The plain suit it wears when there is no room inventory to dress it.
            armour.meshSources = new[] { Armour("Player/Suit_Head"), Armour("Player/Suit_Body"), Armour("Player/Suit_Legs") };
            armour.NewColors(9);
            go.AddComponent<CharacterColors>().characterSkinnedMeshItem = armour;
            go.AddComponent<CharacterShowStats>();

            movement.characterAnimation = animation;
            movement.characterController = controller;
            movement.characterWeapons = weapons;
            movement.characterFight = fight;

            fight.attackMarkerPrefab = AttackMarker;
            fight.playerTransform = go.transform;
            fight.characterWeapons = weapons;
            fight.characterStats = stats;
            fight.emoteTransform = Point("Emote", go, 0f, 4f, 0f);

            stats.livingForm = living;
            stats.characterWeapons = weapons;
            stats.characterSoundManager = sounds;
            stats.characterMovement = movement;
            stats.characterFight = fight;
            stats.lookTransform = Point("Look", go, 0f, 2f, 0f);
            // The point the camera follows: the movement keeps it ahead of the player, along the run
            // that the slide then pushes on.
            movement.watchObjectTransform = stats.lookTransform;
            Canvas canvas = Build.Canvas("PlayerCanvas", go.transform);
            canvas.transform.localPosition = new Vector3(0f, 3.5f, 0f);
            stats.nameUIText = Build.Text("PlayerName", canvas.transform);
            stats.reviveUIObject = Build.Ui("Revive", canvas.transform, false);
            stats.reviveUIText = Build.Text("ReviveText", stats.reviveUIObject.transform, "REVIVE ME");
            GameObject flyBy = Build.Object("FlyBySoundTrigger", go.transform, false);
            flyBy.tag = "FlyBySoundTrigger";
            flyBy.layer = LayerMask.NameToLayer("Ignore Raycast");
            SphereCollider flyBySphere = flyBy.AddComponent<SphereCollider>();
            flyBySphere.isTrigger = true;
            flyBySphere.radius = 7f;
            stats.flyBySoundTrigger = flyBy;
            // The trigger that picks up the loot the player walks over (LootDropItem): round the
            // player's root, which stands one above the floor, it reaches down to the loot there.
            LootCollector collector = Build.Add<LootCollector>("LootCollector", go.transform);
            collector.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            SphereCollider reach = collector.gameObject.AddComponent<SphereCollider>();
            reach.isTrigger = true;
            reach.radius = 1.5f;
            collector.player = stats;

            // The inspector's persistent listeners (notes §1 "Inspector-only links").
            living.takeDamage_Event.AddListener(stats.TakenDamage);
            living.takeDamage_Event.AddListener(sounds.TakenDamage);
            living.updateStatusEffect_Event.AddListener(fight.TakenStatusEffect);
            living.statusEffectsUpdate.AddListener(fight.StatusEffectsUpdated);
            living.shieldsValueChanged.AddListener(stats.UpdateShieldsUI);
        }

        static Transform Point(string name, GameObject parent, float x, float y, float z)
        {
            Transform t = Build.Object(name, parent.transform).transform;
            t.localPosition = new Vector3(x, y, z);
            return t;
        }

        static SkinnedMeshRenderer Armour(string path)
        {
            SkinnedMeshRenderer renderer = null;
            Host.Prefab(path, go =>
            {
                renderer = go.AddComponent<SkinnedMeshRenderer>();
                var mesh = new Mesh();
                mesh.name = go.name;
                mesh.vertices = new[] { Vector3.zero, Vector3.up, Vector3.right };
                mesh.triangles = new[] { 0, 1, 2 };
                renderer.sharedMesh = mesh;
            });
            return renderer;
        }

        static ReloadingIndicator ReloadBar(GameObject player)
        {
            ReloadingIndicator indicator = Build.Add<ReloadingIndicator>("ReloadingIndicator", player.transform);
            indicator.transform.localPosition = new Vector3(0f, 3.2f, 0f);
            indicator.progressBar = Build.Object("Progress", indicator.transform).transform;
            return indicator;
        }

        // ---- what LivingForm spawns ------------------------------------------------------------

        static void BuildStatusEffects(GameObject go)
        {
            StatusEffects effects = go.AddComponent<StatusEffects>();
            StatusEffectsVisual visual = go.AddComponent<StatusEffectsVisual>();
            effects.statusEffectsVisual = visual;
            var types = new[] { StatusEffectType.fire, StatusEffectType.cold, StatusEffectType.electro, StatusEffectType.fire_cold, StatusEffectType.fire_electro, StatusEffectType.cold_electro };
            effects.effectsStats = new StatusEffectStats[types.Length];
            for (int i = 0; i < types.Length; i++) effects.effectsStats[i] = new StatusEffectStats { effectType = types[i] };
            visual.fireEffectObject = Build.Object("Fire", go.transform, false);
            visual.coldEffectObject = Build.Object("Cold", go.transform, false);
            visual.electroEffectObject = Build.Object("Electro", go.transform, false);
            visual.fireColdEffectObject = Build.Object("FireCold", go.transform, false);
            visual.electroFireEffectObject = Build.Object("ElectroFire", go.transform, false);
            visual.electroColdEffectObject = Build.Object("ElectroCold", go.transform, false);
        }

        static void BuildLivingFormUI(GameObject go)
        {
            go.AddComponent<RectTransform>();
            go.AddComponent<Canvas>();
            go.transform.localPosition = new Vector3(0f, 4f, 0f);
            LivingFormUI ui = go.AddComponent<LivingFormUI>();
            ui.billboard = go.AddComponent<Billboard>();
            GameObject bar = Build.Ui("HealthShieldsBar", go.transform);
            AI_UI_Healthbar healthbar = bar.AddComponent<AI_UI_Healthbar>();
            healthbar.uiEnemyShieldsBar = (RectTransform)Build.Image("Shields", bar.transform).transform;
            healthbar.uiEnemyHealthBar = (RectTransform)Build.Image("Health", bar.transform).transform;
            healthbar.uiEnemyShieldsBar.sizeDelta = new Vector2(100f, 8f);
            healthbar.uiEnemyHealthBar.sizeDelta = new Vector2(100f, 8f);
            healthbar.uiTextShields = Build.Text("ShieldsText", bar.transform);
            healthbar.uiTextHealth = Build.Text("HealthText", bar.transform);
            ui.healthShieldsBar = healthbar;
            ui.speechText = Build.Text("SpeechText", go.transform);
            ui.nameText = Build.Text("NameText", go.transform);
        }

        // ---- weapons and projectiles -----------------------------------------------------------

        static Weapon Gun(string id, EBaseWeaponStatsWeaponType type, int animationType, ECardWeaponType cardType, Projectile bullet)
        {
            GameObject holster = Holster(id);
            Weapon weapon = null;
            Host.Prefab("Weapons/" + id, go =>
            {
                weapon = NewWeapon(go, id, type, animationType, cardType, holster);
                weapon.prefabProjectile = bullet;
                weapon.shootingPoint = Point("ShootingPoint", go, 0f, 0.7f, 0.6f);
            });
            return weapon;
        }

        static Weapon Blade(string id)
        {
            GameObject holster = Holster(id);
            Weapon weapon = null;
            Host.Prefab("Weapons/" + id, go =>
            {
                weapon = NewWeapon(go, id, EBaseWeaponStatsWeaponType.melee, 2, ECardWeaponType.melee, holster);
                Projectile hit = MeleeEdge(go.transform, new Vector3(-0.3f, 0f, 0.9f));
                hit.impactForce = 6f;
                SetHitEffects(hit, "sword");
                weapon.meleeProjectiles = new[] { hit };
                weapon.shootingPoint = go.transform;
            });
            return weapon;
        }

        /// <summary>A blade's edge: a trigger in front of it, off until the attack clip's events hold it out.</summary>
        internal static Projectile MeleeEdge(Transform blade, Vector3 localPosition)
        {
            GameObject edge = Build.Object("MeleeDamage", blade, false);
            edge.transform.localPosition = localPosition;
            BoxCollider box = edge.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(2.6f, 3f, 2.6f);
            Projectile hit = edge.AddComponent<Projectile>();
            // It stays on the blade: it neither flies, nor expires, nor goes when it hits.
            hit.speed = 0f;
            hit.speedRndAdd = 0f;
            hit.needAutoDestroy = false;
            hit.destroyOnCollisionWithEnemy = false;
            // The weapon gives its comboMultiplier (0) to the bullets it fires, not to these.
            hit.comboMultiplier = 0f;
            // It cuts the other side, and not its wielder's own.
            hit.allowSameGroupDamage = false;
            return hit;
        }

        /// <summary>
        /// A laser: while it holds a target, its beam (stretched from the shooting point to the target)
        /// burns what it touches every damageDelay; its shots only spend the charge.
        /// </summary>
        static Weapon Beam(string id, Projectile bullet)
        {
            GameObject holster = Holster(id);
            Weapon weapon = null;
            Host.Prefab("Weapons/" + id, go =>
            {
                weapon = NewWeapon(go, id, EBaseWeaponStatsWeaponType.rifle, 0, ECardWeaponType.primary, holster);
                // Weapon.Shooting shoots only with a projectile to pool, though the beam takes its place.
                weapon.prefabProjectile = bullet;
                // The beam leaves the barrel at the height of an enemy's chest.
                weapon.shootingPoint = Point("ShootingPoint", go, 0f, -0.3f, 0.6f);
                weapon.useAsLaserWeapon = true;
                weapon.laserWeaponPoint = weapon.shootingPoint;
                GameObject beam = Build.Object("Beam", go.transform, false);
                beam.layer = LayerMask.NameToLayer("Ignore Raycast");
                // Weapon.Strech scales the beam's x by the distance over 1.311277, its y and z to laserScale.
                weapon.laserScale = 0.5f;
                BoxCollider box = beam.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(1.311277f, 1f, 1f);
                PersistentDamageArea burn = beam.AddComponent<PersistentDamageArea>();
                burn.damagePerTick = 5f;
                burn.damageDelay = 0.2f;
                burn.showDamageNumbers = true;
                weapon.laserWeaponDamageCollider = beam;
                weapon.laserWeaponCollisionEffect = Build.Object("BeamHit", go.transform, false);
            });
            return weapon;
        }

        static Weapon NewWeapon(GameObject go, string id, EBaseWeaponStatsWeaponType type, int animationType, ECardWeaponType cardType, GameObject holster)
        {
            Weapon weapon = go.AddComponent<Weapon>();
            weapon.weaponNameInBase = id;
            weapon.weaponType = type;
            weapon.weaponCardType = cardType;
            weapon.weaponAnimationType = animationType;
            // The player's weapons hit group 1, the NPCs (enemy weapons take their group 0 from
            // AI_Weapons).
            weapon.enemyTo = 1;
            weapon.prefabHolsterModel = holster;
            weapon.objectGraphicModel = Build.Object("Model", go.transform);
            // The lamp that Weapon.Awake shows when the weapon wakes in a night room.
            weapon.nightLamp = Build.Add<Light>("NightLamp", go.transform).gameObject;
            string kind = id.Split('_')[0];
            weapon.FMODEvent_Shoot_Local = "event:/weapons/" + kind + "_shot";
            weapon.FMODEvent_Shoot_Enemy = "event:/weapons/" + kind + "_shot_enemy";
            weapon.FMODEvent_Shoot_OtherPlayer = "event:/weapons/" + kind + "_shot_other";
            weapon.FMODEvent_Cock = "event:/weapons/" + kind + "_cock";
            weapon.FMODEvent_MagIn = "event:/weapons/" + kind + "_mag_in";
            weapon.FMODEvent_MagOut = "event:/weapons/" + kind + "_mag_out";
            return weapon;
        }

        static GameObject Holster(string id)
        {
            return Host.Prefab("Weapons/" + id + "_holster", go => Build.Object("Model", go.transform));
        }

        static Projectile Bullet(string path)
        {
            Projectile projectile = null;
            Host.Prefab(path, go =>
            {
                Rigidbody body = go.AddComponent<Rigidbody>();
                body.isKinematic = true;
                body.useGravity = false;
                SphereCollider sphere = go.AddComponent<SphereCollider>();
                sphere.isTrigger = true;
                sphere.radius = 0.25f;
                projectile = go.AddComponent<Projectile>();
                projectile.speed = 40f;
                projectile.destroyAfter = 1f;
                projectile.impactForce = 3f;
                // It hurts the enemies, and not the players' side (the players, the waves' core).
                projectile.allowSameGroupDamage = false;
                SetHitEffects(projectile, "bullet");
            });
            return projectile;
        }

        internal static void SetHitEffects(Projectile projectile, string kind)
        {
            projectile.projectileSplatter_Human = BloodPrefabs[0];
            projectile.projectileSplatter_Alien = BloodPrefabs[1];
            projectile.projectileSplatter_Metal = BloodPrefabs[2];
            projectile.FMODEvent_HitNormal = "event:/weapons/" + kind + "_hit";
            projectile.FMODEvent_HitCritical = "event:/weapons/" + kind + "_hit_critical";
        }

        /// <summary>A splatter the pool hands out; it hides itself, so the pool gets it back.</summary>
        static GameObject Splatter(string path)
        {
            return Host.Prefab(path, go => go.AddComponent<AutoHide>().timer = 2f);
        }
    }
}
