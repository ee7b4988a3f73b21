using System.Linq;
using dalvinia;
using GameStart;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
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
        /// player then stands 6 units from the first one. Answers the room's enemies.
        /// </summary>
        static AI_StateController[] WakeEnemies()
        {
            Transform player = Player.transform;
            AI_Spawner spawner = Object.FindObjectsOfType<AI_Spawner>().OrderBy(s => Vector3.Distance(s.transform.position, player.position)).First();
            player.position = spawner.transform.position + Vector3.up;
            AI_StateController[] enemies = spawner.spawnedNPC[0].poolSpawned.ToArray();
            for (int i = 0; i < 100 && !enemies.All(e => e.gameObject.activeInHierarchy); i++) Do("wait 5");
            Assert.All(enemies, e => Assert.True(e.gameObject.activeInHierarchy));
            StandBy(enemies[0], 6f);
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
            // Up on the stick is up the screen: the camera looks along +z turned 45 degrees; 5 units a second.
            Vector3 walked = player.position - start;
            Assert.InRange(walked.magnitude, 4.5f, 5.5f);
            Assert.InRange(Vector3.Angle(walked, Quaternion.Euler(0f, 45f, 0f) * Vector3.forward), 0f, 1f);

            Do("wait 100");
            Aim(player.position + Vector3.right * 8f);
            Do("wait 20");
            Assert.InRange(Vector3.Angle(player.forward, Vector3.right), 0f, 5f);
            Assert.Empty(Host.Exceptions);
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
            StandBy(clicked, 6f);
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
            float before = Hitpoints(enemies[0].livingForm);

            Do("key Fire1", "wait 30");
            Assert.Equal(29, rifle.currentAmmoMagazine);
            Assert.True(Hitpoints(enemies[0].livingForm) < before);

            // The fire stick holds the virtual button: a shot each attackSpeed (0.15 s) while held.
            CrossPlatformInputManager.SetButtonDown("Fire1");
            Do("wait 50");
            CrossPlatformInputManager.SetButtonUp("Fire1");
            Do("wait 2");
            int left = rifle.currentAmmoMagazine;
            Assert.InRange(left, 29 - 8, 29 - 5);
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
            CrossPlatformInputManager.SetButtonDown("Fire1");
            Do("wait 20");
            CrossPlatformInputManager.SetButtonUp("Fire1");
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
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheHudsWeaponPanelSwapsTheGunAndShowsItsKind()
        {
            InLevel();
            // The HUD's weapon panel, as the map's canvas holds it.
            var panel = Build.Object("WeaponPanel", GameRoomManager.instance.gameRoomControlsManager.canvasObject.transform, false).AddComponent<PlayerWeaponStats>();
            panel.interfaceAnimator = panel.gameObject.AddComponent<Animator>();
            panel.imageMainHand = Build.Image("MainHand", panel.transform);
            panel.gameObject.SetActive(true);
            Do("wait 2");

            panel.SwitchWeapon();
            Do("wait 2");
            Assert.Same(Arms.GetOffHandWeapon(), Arms.GetCurrentWeapon());
            Assert.Equal(1, Integer(panel.interfaceAnimator, "WeaponType"));
            Assert.Same(PlayerInventoryRoom.instance.weaponParametersPrimary.weaponSprite, panel.imageMainHand.sprite);
            Assert.Empty(Host.Exceptions);
        }

        // ---- sword -----------------------------------------------------------------------------------------

        [Fact]
        public void KeyESwingsTheSwordAtTheNearestEnemyAndTakesTheGunBack()
        {
            InLevel();
            AI_StateController[] enemies = WakeEnemies();
            AI_StateController enemy = enemies[0];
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
        public void Fire2SlidesOutOfTheAttackableLayerForAMomentAndTheSlideButtonToo()
        {
            InLevel();
            Do("key Fire2", "wait 2");
            Assert.Equal(11, Player.layer);
            Do("wait 60");
            Assert.Equal(LayerMask.NameToLayer("Attackable"), Player.layer);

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
            choice.weaponParametersSecondary.weaponPrefab = null; // an account with no pistol chosen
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

        // ---- hits ---------------------------------------------------------------------------------------

        [Fact]
        public void AHitTakesShieldsFirstThenHealthByResistanceAndArmorWithCriticalsAndCombo()
        {
            InLevel();
            AI_StateController enemy = WakeEnemies()[0];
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
    }
}
