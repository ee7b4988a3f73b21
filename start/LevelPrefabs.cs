// The level generator's prefab, its tiles, the spawners and their enemies with their AI assets, and
// the room rules.
using System.Collections.Generic;
using dalvinia;
using UnityEngine;
using UnityEngine.AI;

namespace GameStart
{
    public static class LevelPrefabs
    {
        /// <summary>The generator prefab that GameRoomManager.levelGeneratorInstancePrefabName names.</summary>
        public const string GeneratorName = "LevelGenerator";
        /// <summary>The spawner prefab that the room tiles name (PhotonNetwork.Instantiate).</summary>
        public const string SpawnerName = "AI_Spawner_Room";
        /// <summary>The pop-up text that FloatingTextController.Initialize loads.</summary>
        public const string PopupTextName = "PopupTextParent";
        public const int TileSize = 30;
        /// <summary>The door prefab that the tiles put on their open sides.</summary>
        public const string DoorName = "Level/Door";

        /// <summary>The spawner whose enemies come one at a time in two waves: a soldier, then a swordsman.</summary>
        public const string WavesSpawnerName = "AI_Spawner_Waves";
        /// <summary>The rooms' spawnerSetNames: the guard and the stalker; the swordsman and the marksman; two jumpers.</summary>
        public static readonly string[] SpawnerSetNames = { "AI_Spawner_Guards", "AI_Spawner_Blades", "AI_Spawner_Jumpers" };
        /// <summary>The boss room's spawner of the skill users.</summary>
        public const string SkillsSpawnerName = "AI_Spawner_Skills";
        /// <summary>A room's spawn point that drops its enemy in (AI_SpawnPoint.spawnInJumpState), the third.</summary>
        public const int JumpInPointIndex = 2;

        /// <summary>The generator prefab's LevelGenerator (the first map location's levelGeneratorFromLocation).</summary>
        public static LevelGenerator Generator;
        /// <summary>The rooms of every shape with the soldiers' spawner, and the start room with nothing in it.</summary>
        public static LevelTile[] Rooms;
        public static LevelTile StartRoom;
        /// <summary>The pick-ups that LootManager.lootFromSimpleContainers leaves where a barrel broke.</summary>
        public static LootManagerItem[] ContainerLoot;
        static GameObject door, crate, placeholder, lootBoxDrop;
        static LevelTile bridge;
        /// <summary>The states the enemies use, for the scene's AI_StatesDataBase.</summary>
        public static AI_StatesDataBaseSO StatesDatabase;
        /// <summary>The enemy rifle's bullet, for the scene's ProjectilesPoolManager.</summary>
        public static Projectile EnemyProjectile;
        public static GameObject Enemy;

        public static void Register()
        {
            Host.Prefab(PopupTextName, PopupText);
            EnemyProjectile = Host.Prefab("Level/EnemyBullet", Bullet).GetComponent<Projectile>();
            GameObject rifle = Host.Prefab("Level/EnemyRifle", Rifle);
            StatesDatabase = ScriptableObject.CreateInstance<AI_StatesDataBaseSO>();
            // A health pick-up heals a quarter of the maximum (LivingForm.AddHealthPercentFloat takes a fraction).
            loot = new EnemyLoot
            {
                health = Loot("Level/Loot/Health", ELootDropItemType.health, 0, 0.25f),
                rifleAmmo = Loot("Level/Loot/RifleAmmo", ELootDropItemType.ammoRifle, 30, 0f),
                pistolAmmo = Loot("Level/Loot/PistolAmmo", ELootDropItemType.ammoPistol, 12, 0f),
                scrap = Loot("Level/Loot/Scrap", ELootDropItemType.resource, 1, 0f, "scrap_01"),
                card = Loot("Level/Loot/Card", ELootDropItemType.card, 1, 0f, "card_damage_01"),
            };
            // What a broken barrel leaves (LootManager.lootFromSimpleContainers): mostly ammo.
            ContainerLoot = new[]
            {
                new LootManagerItem { prefab = loot.rifleAmmo, weightChance = 50, quality = 1 },
                new LootManagerItem { prefab = loot.health, weightChance = 30, quality = 1 },
                new LootManagerItem { prefab = loot.scrap, weightChance = 20, quality = 1 },
            };
            RoomProps.Register();
            lootBoxDrop = loot.card;
            EnemyPrefabs.Register(rifle.GetComponent<Weapon>(), StatesDatabase);
            Enemy = EnemyPrefabs.Soldier;
            Host.Prefab(SpawnerName, go => Spawner(go, Item("soldier", Enemy, 2)));
            Host.Prefab(WavesSpawnerName, go => Spawner(go, Item("soldier", Enemy, 1), Item("swordsman", EnemyPrefabs.Swordsman, 1, 1)));
            // The spawners the rooms name in spawnerSetNames, for the rules that pick one (manualSpawnerSelection).
            Host.Prefab(SpawnerSetNames[0], go => Spawner(go, Item("guard", EnemyPrefabs.Guard, 1), Item("stalker", EnemyPrefabs.Stalker, 1)));
            Host.Prefab(SpawnerSetNames[1], go => Spawner(go, Item("swordsman", EnemyPrefabs.Swordsman, 1), Item("marksman", EnemyPrefabs.Marksman, 1)));
            // The data steal's: its jumpers come again while the data is taken, each point taken moving it to the next
            // point's wave; it passes each second, within a point's three.
            Host.Prefab(SpawnerSetNames[2], go =>
            {
                Spawner(go, Item("jumper", EnemyPrefabs.Jumper, 2, 0, JumpInPointIndex), Item("jumper", EnemyPrefabs.Jumper, 2, 1, JumpInPointIndex));
                var spawner = go.GetComponent<AI_Spawner>();
                spawner.spawnerType = AI_SpawnerType.datasteal;
                spawner.respawnWaveDelay = 1f;
            });
            // The boss room's: one of each skill user.
            Host.Prefab(SkillsSpawnerName, go => Spawner(go, System.Array.ConvertAll(EnemyPrefabs.SkillUsers, user => Item(user.name, user, 1))));
            door = Host.Prefab(DoorName, Door);
            crate = Host.Prefab("Level/LootCrate", go => go.AddComponent<MeshRenderer>());

            // Every room shape the corridor can ask for: one room per non-empty set of open sides.
            Rooms = RoomSet("Level/Room", SpawnerName, true);
            StartRoom = StartTile("Level/StartRoom");
            bridge = Host.Prefab("Level/Bridge", go => Tile(go, null, false, false, false, false)).GetComponent<LevelTile>();
            placeholder = Host.Prefab("Level/EmptyTile", go => go.AddComponent<LevelTile>().tileIndex = -1);
            Generator = GeneratorPrefab(GeneratorName, Rooms, StartRoom, null);
        }

        /// <summary>
        /// A generator prefab: a corridor of 2 to 3 rooms after the start room on a 6 by 6 grid,
        /// bridges in the cells left empty, the level's power 1 (up to 10), the floor under the
        /// grid; setup changes what a location's generator does otherwise.
        /// </summary>
        public static LevelGenerator GeneratorPrefab(string name, LevelTile[] rooms, LevelTile start, System.Action<LevelGenerator> setup)
        {
            return Host.Prefab(name, go =>
            {
                go.AddComponent<PhotonView>();
                GeneratorOn(go, rooms, start, setup);
            }).GetComponent<LevelGenerator>();
        }

        /// <summary>Where the generator puts the start room: the cell past its start, as the corridor's first step goes up the grid.</summary>
        public static Vector3 StartCell(LevelGenerator g)
        {
            return new Vector3(g.levelStartFromX * TileSize, 0f, (g.levelStartFromY + 1) * TileSize);
        }

        /// <summary>The generator itself; without a PhotonView on its object it builds its level offline, at once.</summary>
        public static void GeneratorOn(GameObject go, LevelTile[] rooms, LevelTile start, System.Action<LevelGenerator> setup)
        {
            var g = go.AddComponent<LevelGenerator>();
            g.levelType = ELevelGeneratorType.coridor;
            g.levelSize = 6;
            g.levelStartFromX = 2;
            g.levelStartFromY = 0;
            g.tileSize = TileSize;
            g.chunksCountMin = 3;
            g.chunksCountMax = 5;
            g.forwardsCountAllowed = 1;
            g.tilePrefabEmpty = placeholder;
            g.tilePrefabs = rooms;
            g.tileBridgesPrefabs = new[] { bridge };
            g.playerStartPrefab = start;
            g.levelPowerMin = 1;
            g.levelPower = 1;
            g.levelPowerMax = 10;
            setup?.Invoke(g);
            // The level's floor under the whole grid, its top just below the ground (the tiles stand at x and z multiples of TileSize);
            // on the generator itself, as a layout made again destroys the generator's children.
            var floor = go.AddComponent<BoxCollider>();
            float side = g.levelSize * TileSize;
            floor.center = new Vector3((side - TileSize) / 2f, -0.55f, (side - TileSize) / 2f);
            floor.size = new Vector3(side, 1f, side);
        }

        /// <summary>The rooms of every shape, each with the named spawner.</summary>
        public static LevelTile[] RoomSet(string path, string spawnerName, bool openDoorForOnlyConnectedTile)
        {
            var rooms = new List<LevelTile>();
            for (int sides = 1; sides < 16; sides++)
                rooms.Add(Host.Prefab(path + sides, go =>
                {
                    LevelTile tile = Room(go, spawnerName, (sides & 1) != 0, (sides & 2) != 0, (sides & 4) != 0, (sides & 8) != 0);
                    tile.openDoorForOnlyConnectedTile = openDoorForOnlyConnectedTile;
                }).GetComponent<LevelTile>());
            return rooms.ToArray();
        }

        /// <summary>The start room: the players' spawn and a door on its top side; its LevelObjects are what each builder makes under it, in order.</summary>
        public static LevelTile StartTile(string path, params System.Action<GameObject>[] levelObjects)
        {
            return Host.Prefab(path, go =>
            {
                LevelTile tile = Tile(go, door, true, false, false, false);
                tile.playerSpawnTransform = Build.Object("PlayerSpawn", go.transform).transform;
                tile.LevelObjects = new GameObject[levelObjects.Length];
                for (int i = 0; i < levelObjects.Length; i++)
                {
                    int before = go.transform.childCount;
                    levelObjects[i](go);
                    tile.LevelObjects[i] = go.transform.GetChild(before).gameObject;
                }
            }).GetComponent<LevelTile>();
        }

        // ---- tiles -----------------------------------------------------------------------------

        /// <summary>A tile with its open sides (both door slots of a side), the door positions on its edges and its minimap picture.</summary>
        public static LevelTile Tile(GameObject go, GameObject door, bool top, bool bottom, bool left, bool right)
        {
            var tile = go.AddComponent<LevelTile>();
            float h = TileSize / 2f;
            tile.tileIndex = -1;
            tile.tileSize = TileSize;
            tile.levelDoorPrefab = door;
            tile.miniMapSprite = Resources.Load<Sprite>("minimap/" + go.name);
            tile.isSlotEnabled_top1 = tile.isSlotEnabled_top2 = top;
            tile.isSlotEnabled_bottom1 = tile.isSlotEnabled_bottom2 = bottom;
            tile.isSlotEnabled_left1 = tile.isSlotEnabled_left2 = left;
            tile.isSlotEnabled_right1 = tile.isSlotEnabled_right2 = right;
            tile.slotPosition_top1 = new Vector3(-3f, 0f, h);
            tile.slotPosition_top2 = new Vector3(3f, 0f, h);
            tile.slotPosition_bottom1 = new Vector3(-3f, 0f, -h);
            tile.slotPosition_bottom2 = new Vector3(3f, 0f, -h);
            tile.slotPosition_left1 = new Vector3(-h, 0f, -3f);
            tile.slotPosition_left2 = new Vector3(-h, 0f, 3f);
            tile.slotPosition_right1 = new Vector3(h, 0f, -3f);
            tile.slotPosition_right2 = new Vector3(h, 0f, 3f);
            return tile;
        }

        /// <summary>
        /// A room with a spawner (and the spawners of the rules that pick one): spawn points, one of
        /// them a jump-in point, a patrol round, two places for its loot crate (the generator keeps
        /// one), two furnishings, one of which the generator shows, and its props.
        /// </summary>
        public static LevelTile Room(GameObject go, string spawnerName, bool top, bool bottom, bool left, bool right)
        {
            LevelTile tile = Tile(go, door, top, bottom, left, right);
            tile.spawnerName = spawnerName;
            tile.spawnerSetNames = SpawnerSetNames;
            tile.spawnerPosition = Build.Object("SpawnerPosition", go.transform).transform;
            tile.aiSpawnPointsTransform = Build.Object("SpawnPoints", go.transform).transform;
            foreach (float x in new[] { -8f, 8f })
                Build.Add<AI_SpawnPoint>("SpawnPoint", tile.aiSpawnPointsTransform).transform.localPosition = new Vector3(x, 0f, 8f);
            var jumpIn = Build.Add<AI_SpawnPoint>("JumpInPoint", tile.aiSpawnPointsTransform);
            jumpIn.transform.localPosition = new Vector3(0f, 0f, 10f);
            jumpIn.spawnInJumpState = true;
            tile.wayPointsTransform = Build.Object("WayPoints", go.transform).transform;
            foreach (Vector3 p in new[] { new Vector3(-10f, 0f, 10f), new Vector3(10f, 0f, 10f), new Vector3(10f, 0f, -10f), new Vector3(-10f, 0f, -10f) })
                Build.Add<AI_NavigationPoint>("WayPoint", tile.wayPointsTransform).transform.localPosition = p;
            // The room's cover points stand behind its crates (RoomProps), where the spawner looks for them.
            tile.coverPointsTransform = Build.Object("CoverPoints", go.transform).transform;
            tile.lootOnLevel = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                var spot = Build.Add<PrefabSpawner>("LootSpot" + i, go.transform);
                spot.prefab = crate;
                spot.transform.localPosition = new Vector3(i == 0 ? -12f : 12f, 0f, -12f);
                tile.lootOnLevel[i] = spot.gameObject;
            }
            tile.LevelVariations = new[] { Build.Object("FurnishingA", go.transform), Build.Object("FurnishingB", go.transform) };
            RoomProps.Place(go, tile, lootBoxDrop);
            return tile;
        }

        static void Door(GameObject go)
        {
            var door = go.AddComponent<LevelDoor>();
            door.closedState = Build.Object("Closed", go.transform).transform;
            door.openedState = Build.Object("Opened", go.transform).transform;
        }

        // ---- spawner and enemy -----------------------------------------------------------------

        /// <summary>A room's spawner of the waves type: its enemies in their groups, started when a player walks into the room or near it; its trigger volumes are not in the way of rays.</summary>
        static void Spawner(GameObject go, params AI_SpawnerItem[] enemies)
        {
            go.AddComponent<PhotonView>();
            go.layer = LayerMask.NameToLayer("Ignore Raycast");
            var spawner = go.AddComponent<AI_Spawner>();
            spawner.spawnerType = AI_SpawnerType.waves;
            spawner.startSpawnOnTrigger = true;
            spawner.respawnDelay = 0.5f;
            spawner.spawnedNPC = enemies;
            var trigger = go.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.center = new Vector3(0f, 2f, 0f);
            trigger.size = new Vector3(TileSize - 4f, 4f, TileSize - 4f);
            // The prewarm zone reaches five units past the room's sides: a player coming near wakes the room.
            var prewarm = Build.Add<BoxCollider>("PrewarmZone", go.transform);
            prewarm.isTrigger = true;
            prewarm.center = new Vector3(0f, 2f, 0f);
            prewarm.size = new Vector3(TileSize + 10f, 4f, TileSize + 10f);
            prewarm.gameObject.AddComponent<Ai_Spawner_PrewarmTrigger>();
            prewarm.gameObject.layer = go.layer;
        }

        /// <summary>A spawner's entry: so many enemies of a kind, in that wave, at a preferred spawn point if one is given.</summary>
        static AI_SpawnerItem Item(string description, GameObject enemy, int count, int group = 0, int preferredSpawnPoint = -1)
        {
            return new AI_SpawnerItem { description = description, spawnGroup = group, prefabToSpawn = enemy, countMax = count, countToKill = count, preferredSpawnPoint = preferredSpawnPoint };
        }

        /// <summary>The pick-ups an enemy may leave behind.</summary>
        class EnemyLoot { public GameObject health, rifleAmmo, pistolAmmo, scrap, card; }

        /// <summary>A pick-up that the player's loot collector takes when it walks over it.</summary>
        static GameObject Loot(string path, ELootDropItemType type, int count, float percent, string itemId = "")
        {
            return Host.Prefab(path, go =>
            {
                var item = go.AddComponent<LootDropItem>();
                item.itemType = type;
                item.itemId = itemId;
                item.count = count;
                item.percent = percent;
                var sphere = go.AddComponent<SphereCollider>();
                sphere.isTrigger = true;
                sphere.radius = 0.5f;
            });
        }

        static EnemyLoot loot;

        /// <summary>
        /// An enemy's body: its model (with the bones a ragdoll takes the pose of), eyes, hand,
        /// agent, body, living form with its health bar (shown once hurt), colours, rifle, controller
        /// with the states given (the first the spawn state, the last the remain state), stats and loot.
        /// </summary>
        public static AI_StateController BuildEnemy(GameObject go, Weapon rifle, AI_State[] states)
        {
            go.tag = "NPC";
            go.layer = LayerMask.NameToLayer("AttackableNPC");
            GameObject model = Build.Object("Model", go.transform);
            Transform hips = Build.Object("Hips", model.transform).transform;
            hips.localPosition = new Vector3(0f, 1f, 0f);
            Build.Object("Head", hips).transform.localPosition = new Vector3(0f, 0.7f, 0f);
            var animator = model.AddComponent<Animator>();
            // The walk clip's steps, while the enemy moves.
            animator.AddRepeatingEvent("MoveSpeed", 0.1f, 0.4f, "StepSound", 0);
            model.AddComponent<EnemyStepSound>().FMODEvent_StepSound = "event:/sfx/footstep_enemy";
            var skin = model.AddComponent<MeshRenderer>();
            skin.sharedMaterial = new Material(Shader.Find("Standard"));
            Transform eyes = Build.Object("Eyes", go.transform).transform;
            eyes.localPosition = new Vector3(0f, 1.6f, 0.3f);
            Transform hand = Build.Object("Hand", go.transform).transform;
            hand.localPosition = new Vector3(0.3f, 1.3f, 0.4f);

            go.AddComponent<NavMeshAgent>();
            var body = go.AddComponent<CapsuleCollider>();
            body.center = new Vector3(0f, 1.3f, 0f);
            body.height = 2.6f;
            go.AddComponent<Rigidbody>().isKinematic = true;
            var livingForm = go.AddComponent<LivingForm>();
            livingForm.structureMaterial = ELivingFormMaterial.skin;
            livingForm.enemyGroup = 1;
            livingForm.enemyToGroup = 0;
            var colors = go.AddComponent<AI_Colors>();
            colors.rend = new List<Renderer> { skin };
            colors.color1 = new Color(0.55f, 0.1f, 0.1f);
            colors.outlineWidth = 0.1f;
            var blink = go.AddComponent<TakeDamageBlink>();
            blink.objectToBlink = model;
            blink.blinkTime = 0.1f;
            var weapons = go.AddComponent<AI_Weapons>();
            var controller = go.AddComponent<AI_StateController>();
            weapons.livingForm = livingForm;
            weapons.animator = animator;
            weapons.aiStateController = controller;
            weapons.mainHandWeaponTransform = hand;
            weapons.mainHandWeaponPrefab = rifle;
            controller.weapons = weapons;
            controller.livingForm = livingForm;
            controller.animator = animator;
            controller.eyes = eyes;
            controller.spawnState = states[0];
            controller.remainState = states[states.Length - 1];
            controller.stealthObjectRenderers = new List<Renderer> { skin };
            controller.stealthMaterial = new Material(Shader.Find("Stealth")) { name = "Stealth" };
            var stats = ScriptableObject.CreateInstance<AI_Stats>();
            stats.name = "SoldierStats";
            stats.health = 100f;
            stats.shields = 50f;
            stats.viewDistance = 30f;
            stats.lookSphereCastRadius = 2f;
            stats.lookRange = 30f;
            controller.enemyStats = stats;
            livingForm.takeDamage_Event.AddListener(controller.TakenDamage);
            livingForm.statusEffectsPrefab = PlayerPrefabs.StatusEffectsPrefab;
            livingForm.uiStatsPrefab = PlayerPrefabs.LivingFormUIPrefab;
            controller.aiColors = colors;

            var drop = go.AddComponent<EnemyLootDrop>();
            drop.dropTable = new[]
            {
                new EnemyLootDropItem { prefab = loot.scrap, chance = 30f, count = 1 },
                new EnemyLootDropItem { prefab = loot.card, chance = 5f, count = 1 },
            };
            drop.healthDrop = new EnemyLootDropItem { prefab = loot.health, chance = 30f };
            drop.ammoMainHandDrop = new EnemyLootDropItem { prefab = loot.rifleAmmo, chance = 30f, count = 30 };
            drop.ammoOffHandDrop = new EnemyLootDropItem { prefab = loot.pistolAmmo, chance = 30f, count = 12 };
            return controller;
        }

        /// <summary>The enemy rifle; WeaponsDatabase's "enemy_rifle" (params/w_e) overrides these values when it is loaded.</summary>
        static void Rifle(GameObject go)
        {
            var w = go.AddComponent<Weapon>();
            w.weaponType = EBaseWeaponStatsWeaponType.rifle;
            w.weaponOwner = EWeaponOwner.enemy;
            w.weaponNameInBase = "enemy_rifle";
            w.prefabProjectile = EnemyProjectile;
            w.attackPrepare = 0.3f;
            w.attackSpeed = 0.3f;
            w.attackRange = 20f;
            w.minrange = 3f;
            w.maxrange = 16f;
            w.attackSpread = 6f;
            w.reloadTime = 2.5f;
            w.pellets = 1;
            w.currentAmmoMagazine = w.currentAmmoMagazineMax = 20;
            w.currentAmmo = w.currentAmmoMax = 9999;
            w.FMODEvent_Shoot_Enemy = "event:/weapons/enemy_rifle_shot_enemy";
            w.shootingPoint = Build.Object("ShootingPoint", go.transform).transform;
            w.shootingPoint.localPosition = new Vector3(0f, 0f, 0.8f);
            // The aiming laser, drawn from the muzzle toward the target while each shot is prepared, and its sound.
            w.laserPoint = w.shootingPoint;
            w.laserQuad = Build.Object("Laser", go.transform, false);
            w.laserQuad.AddComponent<MeshRenderer>();
            w.FMODEvent_SniperAim = "event:/weapons/enemy_rifle_aim";
        }

        static void Bullet(GameObject go)
        {
            var p = go.AddComponent<Projectile>();
            p.speed = 40f;
            p.destroyAfter = 1.5f;
            p.spherecastPrecision = true;
            // It hurts the players, and not the shooter's own side.
            p.allowSameGroupDamage = false;
            p.projectileSplatter_Human = PlayerPrefabs.BloodPrefabs[0];
            p.projectileSplatter_Alien = PlayerPrefabs.BloodPrefabs[1];
            p.projectileSplatter_Metal = PlayerPrefabs.BloodPrefabs[2];
            go.AddComponent<SphereCollider>().isTrigger = true;
            go.AddComponent<Rigidbody>().isKinematic = true;
        }

        /// <summary>The pooled damage number: its animator plays a one-second clip, then the text hides itself.</summary>
        static void PopupText(GameObject go)
        {
            go.AddComponent<RectTransform>();
            go.SetActive(false);
            var text = go.AddComponent<FloatingText>();
            TMPro.TextMeshProUGUI label = Build.Tmp("Text", go.transform);
            text.animator = label.gameObject.AddComponent<Animator>();
            text.animator.SetCurrentState(0, "Popup", "", 1f);
            text.damageText = label;
            text.typeIcon = Build.Image("Icon", go.transform);
            text.icons = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite() };
            text.colorWhite = Color.white;
            text.colorCrit = Color.yellow;
            text.colorCryo = Color.cyan;
            text.colorFire = Color.red;
            text.colorToxin = Color.green;
        }
    }
}
