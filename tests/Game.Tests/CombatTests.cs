using System.Globalization;
using System.Linq;
using dalvinia;
using GameStart;
using UnityEngine;
using Xunit;
using static Game.Tests.Play;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The player's and combat's jobs, played in the start's generated level: the player's prefab, its
    /// weapons and the spawners' enemies; the pieces the start doesn't place are made in the running
    /// map from the game's own classes, as a level prefab would hold them.
    /// </summary>
    public class CombatTests
    {
        // ---- helpers ------------------------------------------------------------------------------

        static GameObject Player { get { return GameRoomManager.instance.localPlayerObject; } }
        static CharacterWeapons Arms { get { return Player.GetComponent<CharacterWeapons>(); } }
        static LivingForm Life { get { return Player.GetComponent<LivingForm>(); } }
        static PlayerAttackTarget Marker { get { return Object.FindObjectOfType<PlayerAttackTarget>(); } }

        /// <summary>From a fresh start to the player standing in a generated level.</summary>
        static void InLevel()
        {
            ToHub();
            ToMap();
        }

        /// <summary>
        /// The player walks into the room nearest to the start, whose spawner wakes its enemies; the
        /// player then stands 5 units from the first one, where the player's pick (what stands nearest
        /// five units along the aim) finds it rather than a barrel or enemy beyond. Unless let loose,
        /// the enemies hold their ground (their agents off), so where they stand stays where a test put
        /// them. Answers the room's enemies.
        /// </summary>
        static AI_StateController[] WakeEnemies(bool loose = false)
        {
            Transform player = Player.transform;
            AI_Spawner spawner = Object.FindObjectsOfType<AI_Spawner>().OrderBy(s => Vector3.Distance(s.transform.position, player.position)).First();
            player.position = spawner.transform.position + Vector3.up;
            AI_StateController[] enemies = spawner.spawnedNPC[0].poolSpawned.ToArray();
            for (int i = 0; i < 100 && !enemies.All(e => e.gameObject.activeInHierarchy); i++) Do("wait 5");
            Assert.All(enemies, e => Assert.True(e.gameObject.activeInHierarchy));
            if (!loose) foreach (AI_StateController e in enemies) e.navMeshAgent.enabled = false;
            StandBy(enemies[0], 5f);
            return enemies;
        }

        /// <summary>Puts the player at distance from the enemy, on its side of it.</summary>
        static void StandBy(AI_StateController enemy, float distance)
        {
            Transform player = Player.transform;
            Vector3 away = player.position - enemy.transform.position;
            away.y = 0f;
            if (away.sqrMagnitude < 0.01f) away = Vector3.back;
            player.position = new Vector3(enemy.transform.position.x, player.position.y, enemy.transform.position.z) + away.normalized * distance;
        }

        /// <summary>Sends the enemies but the one kept 200 units north, out of the player's aim and reach.</summary>
        static void SendOthersAway(AI_StateController[] enemies, AI_StateController kept)
        {
            foreach (AI_StateController other in enemies.Where(e => e != kept)) other.transform.position += Vector3.forward * 200f;
        }

        static float Hitpoints(LivingForm form) { return form.shields + form.health; }

        /// <summary>
        /// A projectile from the map's pool set off as Weapon.Shooting sets it off: from a point at a
        /// target, with a damage and the group it hurts, for its owner.
        /// </summary>
        static Projectile Shot(Projectile prefab, Vector3 from, Vector3 at, Damage damage, int group, LivingForm owner, EWeaponOwner weaponOwner)
        {
            Projectile p = ProjectilesPoolManager.instance.GetProjectileInstance(prefab);
            p.transform.position = from;
            p.transform.LookAt(at);
            p.weaponOwner = weaponOwner;
            p.comboMultiplier = 0f;
            p.SetupDamage(damage, group, owner);
            p.gameObject.SetActive(true);
            return p;
        }

        /// <summary>A damage of that impact with no critical luck in it (a critical multiplies by 1).</summary>
        static Damage Impact(float impact) { return new Damage { damageImpact = impact, critMultiplier = 1f }; }

        /// <summary>An enemy's bullet that reaches the player within a few frames.</summary>
        static void EnemyShotAtPlayer(float impact)
        {
            Vector3 target = Player.transform.position + Vector3.up * 1.5f;
            Shot(LevelPrefabs.EnemyProjectile, target + Vector3.forward * 3f, target, Impact(impact), 0, LevelPrefabs.Enemy.GetComponent<LivingForm>(), EWeaponOwner.enemy);
            Do("wait 10");
        }

        /// <summary>An enemy's bullet carrying a status effect that it always passes on.</summary>
        static void EnemyShotAtPlayer(StatusEffectStats effect)
        {
            Damage damage = Impact(1f);
            effect.chance = 100f;
            damage.statusEffect = effect;
            Vector3 target = Player.transform.position + Vector3.up * 1.5f;
            Shot(LevelPrefabs.EnemyProjectile, target + Vector3.forward * 3f, target, damage, 0, LevelPrefabs.Enemy.GetComponent<LivingForm>(), EWeaponOwner.enemy);
            Do("wait 4");
        }

        /// <summary>How far the player walks up the screen in a second (or the frames given).</summary>
        static float WalkASecond(int frames = 50)
        {
            Vector3 start = Player.transform.position;
            Do("axis Vertical 1", "wait " + frames, "axis Vertical 0");
            return Vector3.Distance(start, Player.transform.position);
        }

        /// <summary>
        /// A creature of the NPCs' layer with status effects, as an enemy prefab with its
        /// statusEffectsPrefab holds them (the start's soldier has none).
        /// </summary>
        static LivingForm Creature(Vector3 at)
        {
            GameObject go = Build.Object("Creature", null, false);
            go.tag = "NPC";
            go.layer = LayerMask.NameToLayer("AttackableNPC");
            go.transform.position = at;
            go.AddComponent<CapsuleCollider>();
            LivingForm form = go.AddComponent<LivingForm>();
            form.healthMax = form.health = 100f;
            form.shieldsMax = form.shields = 0f;
            form.enemyGroup = 1;
            form.statusEffectsPrefab = PlayerPrefabs.StatusEffectsPrefab;
            go.SetActive(true);
            return form;
        }

        /// <summary>The room's enemies with empty guns, so only what a test sets off touches the player.</summary>
        static AI_StateController[] WakeUnarmedEnemies(bool loose = false)
        {
            AI_StateController[] enemies = WakeEnemies(loose);
            foreach (AI_StateController e in enemies)
            {
                Weapon gun = e.weapons.GetCurrentWeapon();
                gun.currentAmmoMagazine = gun.currentAmmo = 0;
            }
            Do("wait 25"); // a shot whose prepare had begun still goes off, and lands before the player is healed
            Life.shields = Life.shieldsMax;
            Life.health = Life.healthMax;
            return enemies;
        }

        /// <summary>The AI's "use special skill" action on an enemy that chases the player.</summary>
        static void UseSkill(AI_StateController enemy)
        {
            enemy.chaseTarget = Player.transform;
            ScriptableObject.CreateInstance<AI_Action_UseSpecialSkill>().Act(enemy);
        }

        /// <summary>An integer parameter the scripts set on an Animator (the game itself only writes them).</summary>
        static int Integer(Animator animator, string name)
        {
            var ints = (System.Collections.Generic.Dictionary<string, int>)typeof(Animator).GetField("ints", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(animator);
            int value;
            return ints.TryGetValue(name, out value) ? value : 0;
        }

        // ---- move and aim ---------------------------------------------------------------------------

        [Fact]
        public void TheAxesWalkThePlayerAndThePointerTurnsItToWhereItAims()
        {
            InLevel();
            Transform player = Player.transform;
            Vector3 start = player.position;

            Do("axis Vertical 1", "wait 50", "axis Vertical 0");
            // Up on the stick is up the screen (the camera's look on the ground); 5 units a second.
            Vector3 walked = player.position - start, up = Camera.main.transform.forward;
            up.y = 0f;
            Assert.InRange(walked.magnitude, 4.5f, 5.5f);
            Assert.InRange(Vector3.Angle(walked, up), 0f, 1f);

            Do("wait 100");
            Aim(player.position + Vector3.right * 8f);
            Do("wait 20");
            Assert.InRange(Vector3.Angle(player.forward, Vector3.right), 0f, 5f);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void WalkingSoundsThePlayersFootstepsAndAWalkingEnemysSteps()
        {
            InLevel();
            FootStepSoundController feet = Player.GetComponentInChildren<FootStepSoundController>();
            Assert.Equal(FMOD.Studio.PLAYBACK_STATE.STOPPED, Playback(feet.eventInstanceFootStep));
            Do("axis Vertical 1", "wait 20", "axis Vertical 0");
            Assert.Equal(FMOD.Studio.PLAYBACK_STATE.PLAYING, Playback(feet.eventInstanceFootStep));

            AI_StateController enemy = WakeEnemies(true)[0];
            Do("wait 50");
            Assert.True(Playing(enemy.GetComponentInChildren<EnemyStepSound>(), "eventInstance_StepSound"));
            Assert.Empty(Host.Exceptions);
        }

        static FMOD.Studio.PLAYBACK_STATE Playback(FMOD.Studio.EventInstance sound)
        {
            FMOD.Studio.PLAYBACK_STATE state;
            sound.getPlaybackState(out state);
            return state;
        }

        // ---- targets --------------------------------------------------------------------------------

        [Fact]
        public void AnEnemyInRangeAndInTheAimIsTargetedByItself()
        {
            InLevel();
            AI_StateController[] enemies = WakeEnemies();
            Aim(enemies[0].transform.position);
            Do("wait 10");
            Assert.Same(enemies[0].gameObject, Marker.targetGameObject);

            // One that walks out of reach (15) is let go.
            Player.transform.position += (Player.transform.position - enemies[0].transform.position).normalized * 40f;
            Do("wait 10");
            Assert.Null(Marker.target);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AClickedEnemyStaysTheTargetWhileTheAimMovesToAnother()
        {
            InLevel();
            AI_StateController[] enemies = WakeEnemies();
            AI_StateController clicked = enemies[1];
            SendOthersAway(enemies, clicked);
            StandBy(clicked, 5f);
            Aim(clicked.transform.position + Vector3.up * 1.3f);
            Do("key Fire1", "wait 2");
            Assert.Same(clicked.gameObject, Marker.targetGameObject);

            // Aimed at the other, the selection would follow the aim; a clicked one is kept.
            enemies[0].transform.position = Player.transform.position + (Player.transform.position - clicked.transform.position).normalized * 5f;
            Aim(enemies[0].transform.position);
            Do("wait 10");
            Assert.Same(clicked.gameObject, Marker.targetGameObject);
            Assert.Empty(Host.Exceptions);
        }

        // ---- shoot and stop ---------------------------------------------------------------------------

        [Fact]
        public void ATapOfFire1FiresOneShotAndHoldingItFiresUntilReleased()
        {
            InLevel();
            AI_StateController[] enemies = WakeEnemies();
            Aim(enemies[0].transform.position);
            Do("wait 10");
            Weapon rifle = Arms.GetCurrentWeapon();

            Do("key Fire1", "wait 30");
            Assert.Equal(29, rifle.currentAmmoMagazine);

            // Held: a shot each attackPrepare and attackSpeed (0.1 + 0.15 s) until released.
            Do("hold Fire1", "wait 50", "release Fire1", "wait 1");
            int left = rifle.currentAmmoMagazine;
            Assert.InRange(left, 29 - 5, 29 - 3);
            Do("wait 30");
            Assert.Equal(left, rifle.currentAmmoMagazine);
            Assert.Empty(Host.Exceptions);
        }

        // ---- reload -------------------------------------------------------------------------------------

        [Fact]
        public void KeyRRefillsTheMagazineFromTheReserveAfterTheReloadTime()
        {
            InLevel();
            Weapon rifle = Arms.GetCurrentWeapon();
            rifle.currentAmmoMagazine = 10;
            Do("key r", "wait 2");
            Assert.True(Arms.reloadingIndicator.gameObject.activeSelf);
            Do("wait 90");
            Assert.Equal(10, rifle.currentAmmoMagazine);

            Do("wait 20"); // reloadtime 2 s (params/w)
            Assert.Equal(30, rifle.currentAmmoMagazine);
            Assert.Equal(180 - 20, rifle.currentAmmo);
            Assert.False(Arms.reloadingIndicator.gameObject.activeSelf);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheHudsReloadButtonReloads()
        {
            InLevel();
            Weapon rifle = Arms.GetCurrentWeapon();
            rifle.currentAmmoMagazine = 0;
            Do("click Reload", "wait 110");
            Assert.Equal(30, rifle.currentAmmoMagazine);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ShootingTheMagazineEmptyReloadsByItself()
        {
            InLevel();
            AI_StateController[] enemies = WakeEnemies();
            Aim(enemies[0].transform.position);
            Do("wait 10");
            Weapon rifle = Arms.GetCurrentWeapon();
            rifle.currentAmmoMagazine = 2;
            Do("hold Fire1", "wait 20", "release Fire1");
            Assert.Equal(0, rifle.currentAmmoMagazine);
            Assert.True(rifle.reloadStarted);
            Do("wait 110");
            Assert.Equal(30, rifle.currentAmmoMagazine);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ReloadingAGunWithNoAmmoLeftTakesTheOtherGunAndThenTheSword()
        {
            InLevel();
            Weapon rifle = Arms.GetMainHandWeapon(), pistol = Arms.GetOffHandWeapon();
            rifle.currentAmmoMagazine = rifle.currentAmmo = 0;
            Do("key r", "wait 2");
            Assert.Same(pistol, Arms.GetCurrentWeapon());

            pistol.currentAmmoMagazine = pistol.currentAmmo = 0;
            Do("key r", "wait 2");
            Assert.Same(Arms.GetMeleeWeapon(), Arms.GetCurrentWeapon());
            Assert.Empty(Host.Exceptions);
        }

        // ---- switch weapons -----------------------------------------------------------------------------

        [Fact]
        public void TappingFSwapsTheGunsAndHolstersTheOther()
        {
            InLevel();
            Weapon rifle = Arms.GetMainHandWeapon(), pistol = Arms.GetOffHandWeapon();
            Assert.Same(rifle, Arms.GetCurrentWeapon());

            Do("key f", "wait 2");
            Assert.Same(pistol, Arms.GetCurrentWeapon());
            Assert.True(pistol.gameObject.activeSelf);
            Assert.False(rifle.gameObject.activeSelf);
            Assert.True(Arms.mainHandWeaponHolsterTransform.GetChild(0).gameObject.activeSelf);
            Assert.Equal(1, Integer(Player.GetComponent<CharacterSkin>().animator, "WeaponType"));

            Do("key f", "wait 2");
            Assert.Same(rifle, Arms.GetCurrentWeapon());

            // Held past 0.6 s, f takes the sword instead.
            Do("hold f", "wait 40", "release f", "wait 2");
            Assert.Same(Arms.GetMeleeWeapon(), Arms.GetCurrentWeapon());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheHudsWeaponPanelSwapsTheGunAndShowsItsKind()
        {
            InLevel();
            PlayerWeaponStats panel = Object.FindObjectOfType<PlayerWeaponStats>();
            Do("click SwitchWeapon", "wait 2");
            Assert.Same(Arms.GetOffHandWeapon(), Arms.GetCurrentWeapon());
            Assert.Equal(1, Integer(panel.interfaceAnimator, "WeaponType"));
            Assert.Same(PlayerInventoryRoom.instance.weaponParametersPrimary.weaponSprite, panel.imageMainHand.sprite);
            Assert.Empty(Host.Exceptions);
        }

        // ---- sword -----------------------------------------------------------------------------------------

        [Fact]
        public void KeyESwingsTheSwordAtTheNearestEnemyThenTheGunIsBackAndTheNextSwingIsTheComboFollowUp()
        {
            InLevel();
            AI_StateController[] enemies = WakeUnarmedEnemies();
            AI_StateController enemy = enemies[0];
            SendOthersAway(enemies, enemy);
            StandBy(enemy, 2f);
            Aim(enemy.transform.position);
            float before = Hitpoints(enemy.livingForm);
            Animator animator = Player.GetComponent<CharacterSkin>().animator;

            Do("key e", "wait 15");
            Assert.Same(Arms.GetMeleeWeapon(), Arms.GetCurrentWeapon());
            Assert.True(Hitpoints(enemy.livingForm) < before);
            Do("wait 30");
            Assert.Same(Arms.GetMainHandWeapon(), Arms.GetCurrentWeapon());
            Assert.False(Arms.GetMeleeWeapon().meleeProjectiles[0].gameObject.activeSelf);

            // The next swing plays the combo's other animation.
            Assert.Equal(0, Integer(animator, "AttackComboCounter"));
            Do("click FastSword", "wait 15");
            Assert.Equal(1, Integer(animator, "AttackComboCounter"));
            Assert.Empty(Host.Exceptions);
        }

        // ---- slide ------------------------------------------------------------------------------------------

        [Fact]
        public void Fire2SlidesOnAlongTheRunOutOfTheAttackableLayerForAMomentAndTheSlideButtonToo()
        {
            InLevel();
            Do("axis Horizontal 1", "wait 10", "axis Horizontal 0");
            Vector3 start = Player.transform.position;
            Do("key Fire2", "wait 2");
            Assert.Equal(11, Player.layer);
            Do("wait 60");
            Assert.Equal(LayerMask.NameToLayer("Attackable"), Player.layer);
            // Pushed on at 9 a second for about 1.15 s, the way the player last ran.
            Vector3 slid = Player.transform.position - start;
            Assert.InRange(slid.magnitude, 9f, 11f);
            Assert.InRange(Vector3.Angle(slid, Quaternion.Euler(0f, 45f, 0f) * Vector3.right), 0f, 1f);

            Do("click Slide", "wait 2");
            Assert.Equal(11, Player.layer);
            Assert.Empty(Host.Exceptions);
        }

        // ---- equip and power --------------------------------------------------------------------------

        [Fact]
        public void ThePlayerCarriesTheWeaponsChosenInTheHubAndNoneForAnEmptySlot()
        {
            ToHub();
            PlayerInventoryRoom choice = PlayerInventoryRoom.instance;
            choice.weaponParametersSecondary.ItemId = string.Empty; // an account with no pistol chosen
            choice.weaponParametersSecondary.weaponPrefab = null;
            ToMap();

            Weapon main = Arms.GetMainHandWeapon();
            Assert.Equal(choice.weaponParametersPrimary.ItemId, main.weaponNameInBase);
            Assert.Same(Arms.mainHandWeaponTransform, main.transform.parent);
            Assert.Equal(choice.weaponParametersMelee.ItemId, Arms.GetMeleeWeapon().weaponNameInBase);
            Assert.Null(Arms.GetOffHandWeapon());
            Assert.Same(main, Arms.GetCurrentWeapon());
            Assert.True(Arms.meleeWeaponHolsterTransform.GetChild(0).gameObject.activeSelf);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AStrongerPlayerHitsHarderAndHasMoreHealthUpToTheLevelsMaximumPower()
        {
            ToHub();
            PlayerInventoryRoom.instance.powerLevel = 15;
            PlayerInventoryRoom.instance.weaponParametersPrimary.powerLevel = 15;
            ToMap();

            // Capped at the level's maximum (10); 0.1 more for each level above 1 (the game's parameters).
            Assert.Equal(10, GameRoomManager.instance.levelGenerator.levelPowerMax);
            Assert.Equal(12f * (1f + 9 * 0.1f), Arms.GetMainHandWeapon().damage.damageImpact, 3);
            Assert.Equal(15f, Arms.GetOffHandWeapon().damage.damageImpact, 3); // its own power stays 1
            Assert.Equal(190f, Life.healthMax, 3);
            Assert.Equal(190f, Life.health, 3);
            Assert.Equal(190f, Life.shields, 3);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ACardInsertedInTheHubChangesTheWeaponInTheLevel()
        {
            // On a machine that writes decimals with a comma, the catalogue's "0.1" still reads as a tenth.
            CultureInfo machine = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            try
            {
                ToHub();
                Do("click ShowModification", "click ModifyPrimaryWeapon", "click InsertCard", "wait 2"); // Sharp rounds: +10% damage
                ToMap();
            }
            finally
            {
                CultureInfo.CurrentCulture = machine;
            }
            Assert.Equal(12f * 1.1f, Arms.GetMainHandWeapon().damage.damageImpact, 3);
            Assert.Equal(15f * 1.05f, Arms.GetMeleeWeapon().damage.critChance, 3); // the sword's own Weak spot
            Assert.Equal(0.1f, Arms.GetMainHandWeapon().attackPrepare, 3); // the rest of its stats as in the hub
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheLaserChosenInTheHubBurnsWhatItsBeamTouchesWhileFire1IsHeld()
        {
            ToHub();
            Do("click ShowModification", "click SelectPrimaryWeapon", "click PickItem#3", "click ChooseWeapon", "wait 5"); // Rifle, Rifle, Laser
            ToMap();
            Weapon laser = Arms.GetMainHandWeapon();
            Assert.Equal(PlayerPrefabs.LaserId, laser.weaponNameInBase);
            AI_StateController[] enemies = WakeUnarmedEnemies();
            AI_StateController enemy = enemies[0];
            SendOthersAway(enemies, enemy);
            Aim(enemy.transform.position);
            Do("wait 10");
            float before = Hitpoints(enemy.livingForm);

            Do("hold Fire1", "wait 50");
            Assert.True(laser.laserWeaponDamageCollider.activeSelf);
            // 5 as the beam touches, then 5 each 0.2 s; each 0.1 s spends a charge.
            Assert.InRange(before - Hitpoints(enemy.livingForm), 25f, 35f);
            Assert.InRange(laser.currentAmmoMagazine, 50 - 11, 50 - 9);
            Do("release Fire1", "wait 10");
            Assert.False(laser.laserWeaponDamageCollider.activeSelf);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ACardsFireSetsAlightWhatThePlayersBulletsHit()
        {
            ToHub();
            Do("click ShowModification", "click ModifyPrimaryWeapon", "click InsertCard#3"); // Sharp rounds, Quick hands, Hot rounds
            ToMap();
            AI_StateController[] enemies = WakeUnarmedEnemies();
            AI_StateController enemy = enemies[0];
            SendOthersAway(enemies, enemy);
            Aim(enemy.transform.position);
            Do("wait 10", "key Fire1", "wait 10");
            Assert.True(enemy.livingForm.statusEffectsManager.statusEffectsVisual.fireEffectObject.activeSelf);
            Assert.Empty(Host.Exceptions);
        }

        // ---- hits ---------------------------------------------------------------------------------------

        [Fact]
        public void AHitTakesShieldsFirstThenHealthByResistanceAndArmorWithCriticalsAndCombo()
        {
            InLevel();
            AI_StateController enemy = WakeUnarmedEnemies()[0];
            LivingForm form = enemy.livingForm;
            Collider body = enemy.GetComponent<Collider>();
            form.resistanceImpact = 2f;
            form.armor = 2f;
            form.shields = 50f;
            form.health = 100f;
            Projectile bullet = PlayerPrefabs.Projectiles[0];
            LivingForm me = Life;
            Vector3 from = Player.transform.position;

            // Shields take the impact over resistance; armour doesn't count there.
            Shot(bullet, from, enemy.transform.position, Impact(40f), 1, me, EWeaponOwner.local).CollisionWith(body);
            Assert.Equal(30f, form.shields, 3);
            // What breaks the shields goes no further.
            Shot(bullet, from, enemy.transform.position, Impact(100f), 1, me, EWeaponOwner.local).CollisionWith(body);
            Assert.Equal(0f, form.shields, 3);
            Assert.Equal(100f, form.health, 3);
            // Health takes it over resistance and armour.
            Shot(bullet, from, enemy.transform.position, Impact(40f), 1, me, EWeaponOwner.local).CollisionWith(body);
            Assert.Equal(90f, form.health, 3);
            // A critical multiplies it (critChance 100 is every time).
            Shot(bullet, from, enemy.transform.position, new Damage { damageImpact = 40f, critChance = 100f, critMultiplier = 3f }, 1, me, EWeaponOwner.local).CollisionWith(body);
            Assert.Equal(60f, form.health, 3);
            // A combo adds its multiple on top.
            Projectile combo = Shot(bullet, from, enemy.transform.position, Impact(40f), 1, me, EWeaponOwner.local);
            combo.comboMultiplier = 1f;
            combo.CollisionWith(body);
            Assert.Equal(40f, form.health, 3);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void EnemyBulletsHurtThePlayerButNotWhileItSlidesAndItsOwnBulletsPassIt()
        {
            InLevel();
            EnemyShotAtPlayer(30f);
            Assert.Equal(70f, Life.shields, 3);

            // The player's own bullets are of the other group.
            Vector3 target = Player.transform.position + Vector3.up * 1.5f;
            Shot(PlayerPrefabs.Projectiles[0], target + Vector3.forward * 3f, target, Impact(30f), 1, Life, EWeaponOwner.local);
            Do("wait 10");
            Assert.Equal(70f, Life.shields, 3);

            Do("key Fire2");
            EnemyShotAtPlayer(30f);
            Assert.Equal(70f, Life.shields, 3);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AnEnemysBulletPassesItsRoomMateUnhurtOnItsWayToThePlayer()
        {
            InLevel();
            AI_StateController[] enemies = WakeUnarmedEnemies();
            LivingForm mate = enemies[1].livingForm;
            mate.transform.position = new Vector3(Player.transform.position.x, 0f, Player.transform.position.z + 2f);
            float unhurt = Hitpoints(mate);
            Vector3 target = Player.transform.position + Vector3.up * 1.5f;
            Shot(LevelPrefabs.EnemyProjectile, target + Vector3.forward * 3.5f, target, Impact(10f), 0, enemies[0].livingForm, EWeaponOwner.enemy);
            Do("wait 10");
            Assert.Equal(unhurt, Hitpoints(mate), 3);
            Assert.Equal(90f, Life.shields, 3);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ThePlayersShotsAndSwordSpareTheWavesCoreThatItDefends()
        {
            ToHub();
            ToMap("LocationWaves");
            LivingForm core = Object.FindObjectOfType<DefenceTargetDeath>().livingForm;
            Aim(core.transform.position + Vector3.up);
            Do("hold Fire1", "wait 120", "release Fire1");
            Assert.InRange(Arms.GetMainHandWeapon().currentAmmoMagazine, 0, 25);
            WalkTo(core.transform.position, 2f);
            Aim(core.transform.position);
            Do("key e", "wait 15");
            Assert.Same(Arms.GetMeleeWeapon(), Arms.GetCurrentWeapon());
            Assert.Equal(200f, core.health);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void APlayersLethalHitLeavesItTwoHealthOnceThenKillsIt()
        {
            InLevel();
            EnemyShotAtPlayer(500f);
            Assert.Equal(0f, Life.shields);
            Assert.Equal(100f, Life.health);
            EnemyShotAtPlayer(500f);
            Assert.Equal(2f, Life.health);
            Assert.Contains("HealthText: 2\n", Show("PlayerHealth"));

            EnemyShotAtPlayer(500f);
            Assert.Equal(0f, Life.health);
            Assert.Contains("HealthText: DEAD", Show("PlayerHealth"));
            Assert.True(PhotonGameManager.instance.deathUI.activeSelf);
            Assert.True(Player.GetComponent<CharacterStats>().reviveUIObject.activeSelf);
            // The dead don't walk.
            Vector3 at = Player.transform.position;
            Do("axis Vertical 1", "wait 20", "axis Vertical 0");
            Assert.Equal(at, Player.transform.position);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ShieldsComeBackAfterAQuietSpell()
        {
            InLevel();
            EnemyShotAtPlayer(50f);
            Assert.Equal(50f, Life.shields, 3);
            Do("wait 100");
            Assert.Equal(50f, Life.shields, 3); // 3 s without damage first

            Do("wait 150");
            Assert.InRange(Life.shields, 60f, 80f); // then a tenth of the maximum each second
            Assert.Contains("ShieldsText: " + Life.shields.ToString("F0"), Show("PlayerHealth"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AnEnemysBulletStopsAtCoverAlsoAfterItHitThePlayerBefore()
        {
            InLevel();
            EnemyShotAtPlayer(10f);
            Assert.Equal(90f, Life.shields, 3);

            // Cover of the level's navigation layer 9 units out, beyond the player's fly-by trigger (7);
            // the pool hands the same bullet out again.
            Vector3 target = Player.transform.position + Vector3.up * 1.5f;
            GameObject wall = Build.Object("Cover");
            wall.layer = LayerMask.NameToLayer("Navigation");
            wall.transform.position = target + Vector3.forward * 9.5f;
            wall.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 2f);
            Projectile bullet = Shot(LevelPrefabs.EnemyProjectile, target + Vector3.forward * 13f, target, Impact(10f), 0, LevelPrefabs.Enemy.GetComponent<LivingForm>(), EWeaponOwner.enemy);
            Do("wait 20");
            Assert.False(bullet.gameObject.activeSelf);
            Assert.Equal(90f, Life.shields, 3);
            Assert.Empty(Host.Exceptions);
        }

        // ---- status effects -------------------------------------------------------------------------------

        [Fact]
        public void FireBurnsAtOnceThenEachTickUntilItsTimeIsUp()
        {
            StatusEffectStats Fire() => new StatusEffectStats { effectType = StatusEffectType.fire, initialDamage = 10f, duration = 2f, tickDuration = 0.5f, tickDamage = 5f };
            InLevel();
            EnemyShotAtPlayer(Fire());
            // The bullet's 1, the fire's 10 and its first tick of 5, all off the shields.
            Assert.Equal(100f - 1f - 10f - 5f, Life.shields, 3);
            GameObject flames = Life.statusEffectsManager.statusEffectsVisual.fireEffectObject;
            Assert.True(flames.activeSelf);

            Do("wait 110");
            Assert.Equal(100f - 1f - 10f - 4 * 5f, Life.shields, 3);
            Assert.False(flames.activeSelf);

            // Caught again in the wait after its last tick, the fire burns on from there: no second
            // start, one tick each half second, and its flames stay up to the new end.
            EnemyShotAtPlayer(Fire());
            Do("wait 80");
            float shields = Life.shields;
            EnemyShotAtPlayer(Fire());
            Do("wait 76");
            Assert.True(flames.activeSelf);
            Assert.Equal(shields - 1f - 3 * 5f, Life.shields, 3);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ColdSlowsThePlayersWalkUntilItWearsOff()
        {
            InLevel();
            EnemyShotAtPlayer(new StatusEffectStats { effectType = StatusEffectType.cold, additionalForce = 0.5f, duration = 1.5f, tickDuration = 1.5f });
            Assert.InRange(WalkASecond(), 2.3f, 2.7f);
            Do("wait 30");
            Assert.InRange(WalkASecond(), 4.5f, 5.5f);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void PairedEffectsReachTheNeighbours()
        {
            InLevel();
            Vector3 here = Player.transform.position + Vector3.forward * 20f;
            LivingForm hit = Creature(here), neighbour = Creature(here + Vector3.right * 2f);
            Vector3 from = hit.transform.position + Vector3.back * 3f + Vector3.up;

            // Fire and cold: its first burn hits the neighbours as well.
            Damage fireCold = Impact(1f);
            fireCold.statusEffect = new StatusEffectStats { effectType = StatusEffectType.fire_cold, chance = 100f, initialDamage = 10f, radius = 4f };
            Shot(PlayerPrefabs.Projectiles[0], from, hit.transform.position, fireCold, 1, Life, EWeaponOwner.local).CollisionWith(hit.GetComponent<Collider>());
            Assert.Equal(100f - 1f - 10f, hit.health, 3);
            Assert.Equal(100f - 10f, neighbour.health, 3);

            // With electro the effect itself spreads to them.
            Damage coldElectro = Impact(1f);
            coldElectro.statusEffect = new StatusEffectStats { effectType = StatusEffectType.cold_electro, chance = 100f, duration = 1f, tickDuration = 1f, radius = 4f };
            Shot(PlayerPrefabs.Projectiles[0], from, hit.transform.position, coldElectro, 1, Life, EWeaponOwner.local).CollisionWith(hit.GetComponent<Collider>());
            Assert.True(neighbour.statusEffectsManager.statusEffectsVisual.electroColdEffectObject.activeSelf);
            Do("wait 60");
            Assert.False(neighbour.statusEffectsManager.statusEffectsVisual.electroColdEffectObject.activeSelf);
            Assert.Empty(Host.Exceptions);
        }

        // ---- damage zones -----------------------------------------------------------------------------------

        [Fact]
        public void AParticleThatTouchesThePlayerHurtsItThroughItsProjectile()
        {
            InLevel();
            // A flamethrower's stream: its particles' collisions go to the projectile it operates.
            var stream = Build.Object("FlameStream", null, false);
            Projectile flame = stream.AddComponent<Projectile>();
            flame.speed = 0f;
            flame.needAutoDestroy = false;
            flame.destroyOnCollisionWithEnemy = false;
            stream.AddComponent<ParticleDamageCollider>().projectileToOperate = flame;
            stream.SetActive(true);
            flame.weaponOwner = EWeaponOwner.enemy;
            flame.comboMultiplier = 0f;
            flame.SetupDamage(Impact(8f), 0, LevelPrefabs.Enemy.GetComponent<LivingForm>());

            stream.SendMessage("OnParticleCollision", Player); // as the particle system reports a hit
            Assert.Equal(92f, Life.shields, 3);
            Assert.Empty(Host.Exceptions);
        }

        // ---- the rooms' props: burning floor, barrels, mine, loot -----------------------------------------------

        /// <summary>The corridor's first room, every spawner held back, so only what a test sets off touches the player.</summary>
        static LevelTile QuietRoom()
        {
            foreach (AI_Spawner spawner in GameRoomManager.instance.levelGenerator.spawners) spawner.LockSpawn();
            return AllTiles().Single(t => t.tileIndex == 1);
        }

        [Fact]
        public void ARoomsBurningFloorHurtsOnEntryAndWhileThePlayerStaysButNotOnceItLeaves()
        {
            InLevel();
            Transform floor = QuietRoom().transform.Find("BurningFloor");
            Player.transform.position = floor.position + Vector3.back * 4f;
            Do("wait 2");
            Assert.Equal(100f, Life.shields, 3);

            Player.transform.position = floor.position;
            Do("wait 1");
            Assert.Equal(90f, Life.shields, 3);
            Do("wait 50"); // the next tick comes two seconds after the entry's
            Assert.Equal(90f, Life.shields, 3);
            Do("wait 100");
            Assert.InRange(100f - Life.shields, 20f, 30f);
            Player.transform.position += Vector3.back * 4f;
            float left = Life.shields;
            Do("wait 100");
            Assert.Equal(left, Life.shields, 3);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ARoomsBarrelBlowsUpTakingShieldsThenHealthAndHittingNpcsDouble()
        {
            InLevel();
            AI_StateController enemy = WakeUnarmedEnemies()[0];
            LevelTile room = Object.FindObjectsOfType<AI_Spawner>().Single(s => s.spawnedNPC[0].poolSpawned.Contains(enemy)).levelTile;
            DestructableObject barrel = room.destructableObjectsTransform.GetComponentsInChildren<DestructableObject>().First(d => d.isExplosion);
            Player.transform.position = barrel.transform.position + Vector3.back * 2f + Vector3.up;
            enemy.transform.position = barrel.transform.position + Vector3.left * 2f;
            Life.shields = 20f;
            enemy.livingForm.shields = 50f;
            enemy.livingForm.health = 100f;
            barrel.livingForm.TakeDamage(barrel.livingForm.health + 1f, Life);
            Do("wait 5");

            Assert.True(barrel.destroyed && barrel.explosiveDamageAreaObject.activeSelf);
            Assert.Equal(0f, Life.shields, 3);
            Assert.Equal(90f, Life.health, 3);
            Assert.Equal(0f, enemy.livingForm.shields, 3);
            Assert.Equal(90f, enemy.livingForm.health, 3);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ARoomsMineThePlayerWalksOntoBlowsUpAfterItsDelay()
        {
            InLevel();
            Transform mine = QuietRoom().transform.Find("Mine");
            ExplosiveMineCollider fuse = mine.GetComponentInChildren<ExplosiveMineCollider>();
            WalkTo(mine.position);
            Assert.True(fuse.warningObject.activeSelf);
            Assert.Equal(100f, Life.shields, 3);
            Do("wait 50");
            Assert.False(fuse.gameObject.activeSelf);
            Assert.True(mine.GetComponent<DestructableObject>().destroyed);
            Assert.Equal(70f, Life.shields, 3);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AShotBarrelBreaksAndLeavesTheContainersLootThatThePlayerPicksUp()
        {
            InLevel();
            DestructableObject barrel = QuietRoom().destructableObjectsTransform.GetComponentsInChildren<DestructableObject>().Last(d => d.isExplosion);
            Player.transform.position = barrel.transform.position + Vector3.back * 8f + Vector3.up;
            Aim(barrel.transform.position);
            Do("wait 10");
            Assert.Same(barrel.gameObject, Marker.targetGameObject);
            Do("hold Fire1");
            for (int i = 0; i < 60 && !barrel.destroyed; i++) Do("wait 1");
            Do("release Fire1");
            Assert.True(barrel.destroyed);
            // Its blast is a spike: the camera renders at a lowered resolution for a while.
            Assert.True(GameRoomManager.instance.cameraTextureGrabber.renderingResolutionMultiplier < 1f);
            Assert.False(barrel.graphicObject.activeSelf);
            Assert.True(barrel.destroyedObject.activeSelf);
            LootDropItem loot = Object.FindObjectOfType<LootDropItem>();
            Assert.Contains(GameRoomManager.instance.lootManager.lootFromSimpleContainers, i => loot.name.StartsWith(i.prefab.name));

            // The player walks over it and it flies to the player.
            WalkTo(loot.transform.position);
            Do("wait 40");
            Assert.Null(Object.FindObjectOfType<LootDropItem>());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ARoomsLootBoxOpensOnceFromItsUseButtonAndLeavesACardThePlayerPicksUp()
        {
            InLevel();
            LootBoxObject box = QuietRoom().destructableObjectsTransform.GetComponentInChildren<LootBoxObject>();
            Player.transform.position = box.transform.position + Vector3.back * 6f;
            Do("wait 2");
            Assert.Equal("", Show("UseLootBox"));

            Player.transform.position = box.transform.position + Vector3.left * 1.8f;
            Do("wait 2", "click UseLootBox");
            Assert.True(box.ObjectToEnable.activeSelf && !box.ObjectToDisable.activeSelf);
            Do("wait 55");
            Assert.True(box.ObjectToDisable.activeSelf && !box.ObjectToEnable.activeSelf);
            LootDropItem card = box.GetComponentInChildren<LootDropItem>();
            Assert.Equal(ELootDropItemType.card, card.itemType);
            Do("click UseLootBox", "wait 5");
            Assert.False(box.ObjectToEnable.activeSelf);

            WalkTo(card.transform.position);
            Do("wait 40");
            Assert.Null(box.GetComponentInChildren<LootDropItem>());
            Player.transform.position = box.transform.position + Vector3.back * 6f;
            Do("wait 2");
            Assert.Equal("", Show("UseLootBox"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheHealthPickupHealsAQuarterOfTheMaximum()
        {
            InLevel();
            Life.health = 50f;
            Transform health = Object.Instantiate(Resources.Load<GameObject>("Level/Loot/Health")).transform;
            health.position = new Vector3(Player.transform.position.x + 4f, 0f, Player.transform.position.z);
            Do("wait 5");
            Assert.Equal(50f, Life.health, 3);
            WalkTo(health.position);
            Do("wait 40");
            Assert.Equal(75f, Life.health, 3);
            Assert.Contains("HealthText: 75", Show("PlayerHealth"));
            Assert.Empty(Host.Exceptions);
        }

        // ---- the boss room's skill users -----------------------------------------------------------------------

        /// <summary>
        /// From a fresh start: the boss room's skill users woken with empty guns, holding their ground
        /// far off each in its own spot; Near brings one to the player.
        /// </summary>
        static AI_StateController[] BossRoomSkillUsers()
        {
            ToHub();
            ToMap("LocationBoss");
            LevelTile boss = AllTiles().OrderBy(t => t.tileIndex).Last();
            Player.transform.position = boss.transform.position + Vector3.up;
            AI_StateController[] users = boss.spawner.spawnedNPC.SelectMany(i => i.poolSpawned).ToArray();
            for (int i = 0; i < 200 && !users.All(u => u.gameObject.activeInHierarchy); i++) Do("wait 5");
            Assert.Equal(EnemyPrefabs.SkillUsers.Length, users.Count(u => u.gameObject.activeInHierarchy));
            for (int i = 0; i < users.Length; i++)
            {
                users[i].navMeshAgent.enabled = false;
                Weapon gun = users[i].weapons.GetCurrentWeapon();
                gun.currentAmmoMagazine = gun.currentAmmo = 0;
                users[i].transform.position = boss.transform.position + new Vector3(200f + 30f * i, 0f, 0f);
            }
            return users;
        }

        /// <summary>The skill user of that kind put at distance from the player, which stands fresh (full shields and health).</summary>
        static AI_StateController Near(AI_StateController[] users, int kind, float distance)
        {
            AI_StateController user = users.Single(u => u.name.StartsWith(EnemyPrefabs.SkillUsers[kind].name));
            user.transform.position = Player.transform.position + Vector3.forward * distance - Vector3.up;
            user.transform.rotation = Quaternion.LookRotation(Vector3.back);
            Life.shields = Life.shieldsMax;
            Life.health = Life.healthMax;
            return user;
        }

        /// <summary>The enemy away again, far off.</summary>
        static void Away(AI_StateController user) { user.transform.position += Vector3.forward * 300f; }

        [Fact]
        public void TheBossRoomsSkillUsersStrikeThePlayerWithTheirBladeCircleVampireBombAndGrenadeCallingOutTheLastTwo()
        {
            AI_StateController[] users = BossRoomSkillUsers();

            // The blade's sweep strikes where it starts.
            AI_StateController blade = Near(users, 0, 3f);
            UseSkill(blade);
            Assert.True(blade.specialSkill.skillStarted);
            Do("wait 10");
            Assert.Equal(75f, Life.shields, 3);
            Away(blade);

            // The circle pulses twice on the shields and no further.
            AI_StateController circle = Near(users, 1, 3f);
            Life.shields = 30f;
            UseSkill(circle);
            Do("wait 12");
            Assert.Equal(10f, Life.shields, 3);
            Do("wait 12");
            Assert.Equal(0f, Life.shields, 3);
            Assert.Equal(100f, Life.health, 3);
            Away(circle);

            // The vampire drains the player's shields into its own.
            AI_StateController vampire = Near(users, 5, 3f);
            Life.shields = 50f;
            vampire.livingForm.shields = 10f;
            UseSkill(vampire);
            Do("wait 12");
            Assert.Equal(30f, Life.shields, 3);
            Assert.Equal(10f + 1.2f * 20f, vampire.livingForm.shields, 3);
            Away(vampire);

            // Left to its states, the bomber that the player has hurt calls out its death and blows up,
            // its blast breaking the shields into health (the 20 they took are not taken from health
            // again), and dies of it, counted as killed.
            AI_StateController bomber = Near(users, 6, 3f);
            Life.shields = 20f;
            bomber.livingForm.TakeDamage(1f, Life);
            for (int i = 0; i < 100 && !bomber.specialSkill.skillStarted; i++) Do("wait 1");
            Assert.Equal("BomberUseSkill", bomber.currentState.name);
            Assert.True(Playing(bomber, "eventInstance_Death"));
            for (int i = 0; i < 100 && bomber.livingForm.health > 0f; i++) Do("wait 1");
            Assert.Equal(0f, Life.shields, 3);
            Assert.Equal(90f, Life.health, 3);
            Assert.Equal(1, GameRoomManager.instance.gameRoomControlsManager.killsCount);

            // The grenade lands where the player stood and pulses there.
            AI_StateController grenadier = Near(users, 7, 8f);
            Vector3 stood = Player.transform.position;
            UseSkill(grenadier);
            Assert.Null(grenadier.specialSkill.transform.parent);
            Assert.Equal(stood, grenadier.specialSkill.transform.position);
            Do("wait 40");
            Assert.Equal(70f, Life.shields, 3);

            // Left to its states, the grenadier throws at the player in its reach again (its skill's
            // decision, action and used decision), calling out its grenade.
            grenadier.navMeshAgent.enabled = true;
            grenadier.livingForm.TakeDamage(1f, Life);
            for (int i = 0; i < 600 && grenadier.currentState.name != "GrenadierUseSkill"; i++) Do("wait 1");
            Assert.Equal("GrenadierUseSkill", grenadier.currentState.name);
            for (int i = 0; i < 100 && !grenadier.specialSkill.skillStarted; i++) Do("wait 1");
            Assert.Same(Player.transform, grenadier.specialSkill.tagetTransform);
            Assert.True(Playing(grenadier, "eventInstance_ThrowGrenade"));
            for (int i = 0; i < 300 && grenadier.currentState.name == "GrenadierUseSkill"; i++) Do("wait 1");
            Assert.Equal("GrenadierAttack", grenadier.currentState.name);
            Away(grenadier);

            // Once its cooldown is over, the blade user left to its states uses its skill again as the
            // player walking up to it comes within its blow's reach, and strikes.
            for (int i = 0; i < 300 && blade.specialSkill.skillStarted; i++) Do("wait 1");
            Near(users, 0, 7f);
            blade.navMeshAgent.enabled = true;
            blade.livingForm.TakeDamage(1f, Life);
            Do("axis Horizontal -0.7071", "axis Vertical 0.7071");
            for (int i = 0; i < 300 && !blade.specialSkill.skillStarted; i++) Do("wait 1");
            Do("axis Horizontal 0", "axis Vertical 0", "wait 10");
            Assert.Equal(75f, Life.shields, 3);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheBossRoomsSkillUsersPushStunAndRamThePlayer()
        {
            AI_StateController[] users = BossRoomSkillUsers();

            // The push out knocks the player away from the enemy: 20 a second, two thirds of it left
            // each tenth, about 4 units in all.
            AI_StateController push = Near(users, 2, 3f);
            Vector3 away = Player.transform.position - push.transform.position;
            away.y = 0f;
            UseSkill(push);
            Do("wait 60");
            Vector3 after = Player.transform.position - push.transform.position;
            after.y = 0f;
            Assert.InRange(after.magnitude - away.magnitude, 3f, 5f);
            Assert.InRange(Vector3.Angle(away, after), 0f, 5f);
            Away(push);

            // The smash hit carries a stun: the player within reach cannot walk for a while.
            AI_StateController smash = Near(users, 3, 2f);
            UseSkill(smash);
            Do("wait 4");
            Assert.True(Life.IsUnderEffect(ELivingFormStatus.stun));
            Assert.InRange(WalkASecond(30), 0f, 0.01f);
            Do("wait 20");
            Assert.False(Life.IsUnderEffect(ELivingFormStatus.stun));
            Assert.InRange(WalkASecond(), 4.5f, 5.5f);
            Away(smash);

            // The ram turns the enemy at the player and charges without its agent, striking the player.
            AI_StateController ram = Near(users, 4, 6f);
            ram.navMeshAgent.enabled = true;
            UseSkill(ram);
            Assert.False(ram.navMeshAgent.enabled);
            Do("wait 4");
            Vector3 toPlayer = Player.transform.position - ram.transform.position, facing = ram.transform.forward;
            toPlayer.y = facing.y = 0f;
            Assert.InRange(Vector3.Angle(facing, toPlayer), 0f, 2f);
            Do("wait 5");
            Assert.Equal(80f, Life.shields, 3);
            Do("wait 20");
            Assert.True(ram.navMeshAgent.enabled);
            Assert.True(ram.specialSkill.skillCompleted);
            Assert.Empty(Host.Exceptions);
        }

        // ---- emotes and camera ---------------------------------------------------------------------------------

        [Fact]
        public void AnEmoteChosenOnTheRingShowsOverThePlayer()
        {
            InLevel();
            GameRoomManager room = GameRoomManager.instance;
            MapMarker bubble = room.gameRoomControlsManager.player1Emote;
            EmotesDatabase emotes = room.emotesDatabase;
            Do("click Emote2", "wait 15");
            Assert.True(bubble.gameObject.activeSelf);
            Assert.Same(emotes.emotes[2], bubble.mapMarkerImage.sprite);
            Assert.Same(Player.GetComponent<CharacterFight>().emoteTransform.gameObject, bubble.mapMarkerObject);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheCameraFollowsThePlayerAndTakesInTheEnemiesNearItAtTheDistanceTheHudSwitches()
        {
            InLevel();
            MultipleTargetCamera follow = Object.FindObjectOfType<MultipleTargetCamera>();
            Transform look = Player.GetComponent<CharacterStats>().lookTransform;
            Do("axis Horizontal 1", "wait 50", "axis Horizontal 0", "wait 150");
            Assert.InRange(Vector3.Distance(look.position + follow.offset1, follow.transform.position), 0f, 0.5f);

            AI_StateController[] enemies = WakeUnarmedEnemies();
            AI_StateController enemy = enemies[0];
            SendOthersAway(enemies, enemy);
            StandBy(enemy, 2.5f); // the camera looks 2 ahead of the player, and takes in what is within 5 of that
            Do("wait 220"); // the spotter looks every two seconds, then the camera moves over
            Assert.Contains(enemy.transform, follow.targets);
            Vector3 between = (look.position + enemy.transform.position) / 2f;
            Assert.InRange(Vector3.Distance(between + follow.offset1, follow.transform.position), 0f, 1f);

            // The HUD's next preset: the camera higher and farther back, the look point farther ahead on a run.
            Do("click CameraDistance", "wait 120");
            between = (look.position + enemy.transform.position) / 2f;
            Assert.InRange(Vector3.Distance(between + Quaternion.Euler(0f, 45f, 0f) * new Vector3(0f, 26f, -16f), follow.transform.position), 0f, 1f);
            Assert.Equal(6f, Player.GetComponent<CharacterMovement>().watchRunDistance);
            Assert.Empty(Host.Exceptions);
        }
    }
}
