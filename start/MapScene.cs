// The map scenes that the hub's locations name: GameRoomManager with the location's rules and
// generator, and the managers of a level.
using System.Collections.Generic;
using dalvinia;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameStart
{
    public static class MapScene
    {
        /// <summary>The first location's scene.</summary>
        public const string Name = "photon_scene_location01";

        /// <summary>Scene view ids of the map's networked managers (owner 0, the master client's).</summary>
        const int DestructablesViewId = 1, InteractiveObjectsViewId = 2;

        public static void Build(Locations.Location location)
        {
            GameRoomManager room = Level();
            room.levelGeneratorInstancePrefabName = location.GeneratorName;
            room.roomRulesPrefab = new[] { location.Rules };
            room.isNightRoom = location.Night;
            if (location.Night)
            {
                // The night room's FakeLight sends its box once, as it wakes: it stands at the start room's cell.
                var fake = GameStart.Build.Add<FakeLight>("FakeLight");
                fake.transform.position = LevelPrefabs.StartCell(location.Generator);
                fake.color = Color.white;
                fake.size = new Vector3(LevelPrefabs.TileSize, 8f, LevelPrefabs.TileSize);
            }
        }

        /// <summary>A level's managers, camera and HUD, as every map scene (and the demo level) holds them.</summary>
        public static GameRoomManager Level()
        {
            // GameRoomManager first: the others' Awake and OnEnable look for its instance.
            var room = GameStart.Build.Add<GameRoomManager>("GameRoomManager");
            room.lootManager = room.gameObject.AddComponent<LootManager>();
            room.lootManager.dropTable = ScriptableObject.CreateInstance<LootManagerDropTable>();
            room.lootManager.dropTable.levelCompletionDropList = new[]
            {
                new LootManagerItem { weightChance = 60, quality = 1, itemType = ELootDropItemType.resource, itemId = "scrap_01", Catalog = "resources", count = 5, level = 1 },
                new LootManagerItem { weightChance = 25, quality = 1, itemType = ELootDropItemType.card, itemId = "card_damage_01", Catalog = "cards", count = 1, level = 1 },
                new LootManagerItem { weightChance = 15, quality = 1, itemType = ELootDropItemType.box, itemId = "weapon_box_01", Catalog = "weapons", count = 1, level = 1 }
            };
            room.lootManager.lootFromSimpleContainers = LevelPrefabs.ContainerLoot;
            room.cameraShakeProfile = ScriptableObject.CreateInstance<ShakeTransformEventData>();
            room.emotesDatabase = room.gameObject.AddComponent<EmotesDatabase>();
            room.emotesDatabase.emotes = new[] { Resources.Load<Sprite>("emotes/0"), Resources.Load<Sprite>("emotes/1"), Resources.Load<Sprite>("emotes/2") };

            room.gameRoomControlsManager = Hud(room);

            // The route from the player to the exit that LevelTaskStats.ShowPathToTarget draws.
            var route = GameStart.Build.Add<MapNavigationPointRenderer>("NavigationPath");
            route.lineRenderer = route.gameObject.AddComponent<LineRenderer>();
            route.agent = route.gameObject.AddComponent<UnityEngine.AI.NavMeshAgent>();
            route.marker = GameStart.Build.Object("NavigationArrow", route.transform, false).transform;
            route.initialWidth = 0.5f;
            route.timeBeforeFade = 2f;
            route.delay = 0.1f;
            room.gameRoomControlsManager.mapNavigationPointRenderer = route;

            // The player's camera follows the player and the enemies near it, turned 45 degrees as
            // the player's controller turns the stick, so up on the stick is up the screen.
            GameObject cameraObject = GameStart.Build.Object("PlayerCamera");
            cameraObject.tag = "MainCamera";
            Vector3 offset = Quaternion.Euler(0f, 45f, 0f) * new Vector3(0f, 20f, -12f);
            cameraObject.transform.position = offset;
            cameraObject.transform.rotation = Quaternion.Euler(55f, 45f, 0f);
            var camera = cameraObject.AddComponent<Camera>();
            var follow = cameraObject.AddComponent<MultipleTargetCamera>();
            follow.cam = camera;
            follow.updateType = MultipleTargetCamera.e_updateType.type_late;
            follow.offset1 = follow.offset2 = follow.offset3 = follow.offset4 = offset;
            follow.speed = 5f;
            var shake = cameraObject.AddComponent<ShakeTransform>();
            var glitch = cameraObject.AddComponent<UI_CamGlitch>();
            glitch.animator = cameraObject.AddComponent<Animator>();
            var mapCamera = GameStart.Build.Add<Camera>("MapCamera", cameraObject.transform);
            mapCamera.transform.localPosition = new Vector3(0f, 60f, 0f);
            var spotter = cameraObject.AddComponent<EnemySpotterCamera>();
            spotter.mtargetcam = follow;
            spotter.mainCamera = camera;
            spotter.mapNavigationCamera = mapCamera;
            spotter.cameraShake = shake;
            // The player's camera renders through the scaled target that the room's spikes (its blasts)
            // lower, down to half; the map's camera sees without fog.
            spotter.cameraTextureGrabber = cameraObject.AddComponent<SimpleTextureGrabber>();
            spotter.cameraTextureGrabber.renderingResolutionMultiplierMin = 0.5f;
            mapCamera.gameObject.AddComponent<NoFog>();
            RenderSettings.fog = true;
            room.playerCamera = camera;
            room.playerMapCamera = mapCamera;
            room.cameraSpotter = spotter;
            room.cameraShake = shake;

            var listener = GameStart.Build.Add<z_CustomListnerSimple>("AudioListener");
            listener.cameraTransform = cameraObject.transform;
            room.customAudioListener = listener;

            room.destructableObjectsManager = GameStart.Build.Add<DestructableObjectsManager>("DestructableObjectsManager");
            room.destructableObjectsManager.gameObject.AddComponent<PhotonView>().viewID = DestructablesViewId;
            room.interactiveObjectsManager = GameStart.Build.Add<AI_InteractiveObjectsManager>("AI_InteractiveObjectsManager");
            room.interactiveObjectsManager.gameObject.AddComponent<PhotonView>().viewID = InteractiveObjectsViewId;

            var pool = GameStart.Build.Add<ProjectilesPoolManager>("ProjectilesPoolManager");
            var projectiles = new List<Projectile> { LevelPrefabs.EnemyProjectile };
            projectiles.AddRange(PlayerPrefabs.Projectiles);
            pool.projectilePrefabs = projectiles.ToArray();
            pool.projectileBloodPrefabs = PlayerPrefabs.BloodPrefabs;
            pool.projectileBloodSplatterPrefabs = RoomProps.Decals;
            pool.bloodDecalSpawner = RoomProps.DecalSpawner(pool.transform);

            var audio = GameStart.Build.Add<factoryAudio>("FactoryAudio");
            audio.ambMusic = "event:/music/ambient";
            audio.battleMusic = "event:/music/battle";
            audio.bossMusic = "event:/music/boss";
            audio.explosion = "event:/sfx/explosion";
            audio.roomTone = "event:/sfx/room_tone";
            audio.musicEnable = audio.sfxEnable = true;
            audio.musicVolume = audio.sfxVolume = 1f;
            // The room's lights and blinkers follow the fight music.
            var roomAudio = GameStart.Build.Add<RoomAudioEffectsController>("RoomAudioEffects");
            audio.fightMusicStartedEvent.AddListener(roomAudio.FightStarted);
            audio.fightMusicEndedEvent.AddListener(roomAudio.FightEnded);

            GameStart.Build.Add<AI_StatesDataBase>("AI_StatesDataBase").database = LevelPrefabs.StatesDatabase;
            GameStart.Build.Add<EventSystem>("EventSystem");
            MapHud(room);
            return room;
        }

        /// <summary>The map scenes' own prefabs: the minimap's cell.</summary>
        public static void Register()
        {
            Host.Prefab(MinimapCellName, go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<Image>();
            });
        }

        const string MinimapCellName = "ui/MinimapCell";

        /// <summary>
        /// The HUD's map and messages: the minimap, whose cells MapInterface draws for the generated
        /// level once the local player stands in it and whose click cycles its size and the map
        /// camera's view (MapClickResize); the button that draws the route to the exit marker's
        /// object; the message panels the spawners show, each hiding itself after two seconds.
        /// </summary>
        static void MapHud(GameRoomManager room)
        {
            GameRoomControlsManager controls = room.gameRoomControlsManager;
            Transform hud = controls.canvasObject.transform;

            Button minimap = GameStart.Build.Button("Minimap", hud, null);
            var resize = minimap.gameObject.AddComponent<MapClickResize>();
            resize.mapRect = (RectTransform)minimap.transform;
            resize.mapCamera = room.playerMapCamera;
            (resize.sizeSmall, resize.sizeNormal, resize.sizeBig) = (new Vector2(150f, 150f), new Vector2(300f, 300f), new Vector2(600f, 600f));
            (resize.fovSmall, resize.fovNormal, resize.fovBig) = (40f, 60f, 80f);
            minimap.onClick.AddListener(resize.ResizeMap);
            var cells = minimap.gameObject.AddComponent<MapInterface>();
            cells.content = GameStart.Build.Ui("MinimapCells", minimap.transform).transform;
            cells.defaultCell = Resources.Load<GameObject>(MinimapCellName);
            room.delegateLocalPlayerChanged += () =>
            {
                if (!room.levelGenerator || room.levelGenerator.levelTiles == null) return; // a joining player's map comes later
                cells.levelGenerator = room.levelGenerator;
                cells.CreateCells();
            };

            GameStart.Build.Button("ShowPath", hud, controls.levelTaskStats.ShowPathToTarget);

            controls.uiMessageKillAll = Message("MessageKillAll", hud, "Kill them all!");
            controls.uiMessageNextLevel = Message("MessageNextLevel", hud, "Next wave");
            controls.uiMessageWaveClear = Message("MessageWaveClear", hud, "Wave clear");
            controls.uiMessageGetToNextPoint = Message("MessageGetToNextPoint", hud, "Get to the next point");
            controls.uiMessageDataCollected = Message("MessageDataCollected", hud, "Data collected");
        }

        static GameObject Message(string name, Transform hud, string text)
        {
            GameObject panel = GameStart.Build.Ui(name, hud, false);
            GameStart.Build.Text(name + "Text", panel.transform, text);
            panel.AddComponent<AutoHide>().timer = 2f;
            return panel;
        }

        /// <summary>
        /// The HUD canvas with GameRoomControlsManager: kills, ammo, health, the task line, the exit
        /// marker, the touch buttons and the loading screen that hides once the player is placed.
        /// </summary>
        static GameRoomControlsManager Hud(GameRoomManager room)
        {
            Canvas canvas = GameStart.Build.Canvas("HudCanvas");
            Transform t = canvas.transform;
            var controls = canvas.gameObject.AddComponent<GameRoomControlsManager>();
            controls.canvasObject = canvas.gameObject;
            controls.kills = GameStart.Build.Tmp("Kills", t, "0");
            controls.weaponAmmoMagazine = GameStart.Build.Tmp("AmmoMagazine", t);
            controls.weaponAmmoMax = GameStart.Build.Tmp("AmmoMax", t);

            GameObject health = GameStart.Build.Ui("PlayerHealth", t);
            controls.player1HealthBars = health.AddComponent<AI_UI_Healthbar>();
            controls.player1HealthBars.uiEnemyHealthBar = GameStart.Build.Image("HealthBar", health.transform).rectTransform;
            controls.player1HealthBars.uiEnemyHealthBar.sizeDelta = new Vector2(200f, 20f);
            controls.player1HealthBars.uiEnemyShieldsBar = GameStart.Build.Image("ShieldsBar", health.transform).rectTransform;
            controls.player1HealthBars.uiEnemyShieldsBar.sizeDelta = new Vector2(200f, 20f);
            controls.player1HealthBars.uiTextHealth = GameStart.Build.Text("HealthText", health.transform);
            controls.player1HealthBars.uiTextShields = GameStart.Build.Text("ShieldsText", health.transform);

            controls.levelTaskStats = GameStart.Build.Ui("TaskStats", t).AddComponent<LevelTaskStats>();
            controls.levelTaskStats.taskText = GameStart.Build.Tmp("TaskText", controls.levelTaskStats.transform);

            // The exit marker points at the door to the next room; the tiles switch it on once the level stands.
            GameObject marker = GameStart.Build.Ui("ExitMarker", t, false);
            controls.exitMapMarker = marker.AddComponent<MapMarker>();
            controls.exitMapMarker.mapMarkerImage = GameStart.Build.Image("ExitMarkerImage", marker.transform);
            controls.AttackLookMarkerTransform = GameStart.Build.Object("AttackLookMarker").transform;

            controls.buttonReload = GameStart.Build.Button("Reload", t, null);
            controls.buttonSlide = GameStart.Build.Button("Slide", t, null);
            controls.buttonFastSword = GameStart.Build.Button("FastSword", t, null);
            controls.buttonRevive = GameStart.Build.Button("Revive", t, null);
            // The touch stick: a drag on it writes the Horizontal and Vertical axes the player walks by, its release zeroes them.
            var stick = GameStart.Build.Ui("IOStick", t).AddComponent<IOStick>();
            stick.stickBaseTransform = GameStart.Build.Image("StickBase", stick.transform).transform;
            stick.stickTransform = GameStart.Build.Image("Stick", stick.transform).transform;
            // The camera's distance: each tap takes the next preset, the first being the camera's own.
            var distances = GameStart.Build.Ui("CameraDistances", t).AddComponent<PlayerCameraDistancesSwitcher>();
            distances.variants = new[] { CameraPreset(20f, 12f, 2f, 4f), CameraPreset(26f, 16f, 3f, 6f), CameraPreset(15f, 9f, 1.5f, 3f) };
            GameStart.Build.Button("CameraDistance", distances.transform, distances.ApplyNectVariant);

            // The weapon panel: its button swaps the gun, its animator shows the weapon's kind.
            var weapons = GameStart.Build.Ui("WeaponPanel", t).AddComponent<PlayerWeaponStats>();
            weapons.interfaceAnimator = weapons.gameObject.AddComponent<Animator>();
            weapons.imageMainHand = GameStart.Build.Image("MainHand", weapons.transform);
            weapons.imageOffHand = GameStart.Build.Image("OffHand", weapons.transform);
            weapons.imageMeleeHand = GameStart.Build.Image("MeleeHand", weapons.transform);
            GameStart.Build.Button("SwitchWeapon", weapons.transform, weapons.SwitchWeapon);

            // The emote ring and the bubbles over the party's players.
            var ring = GameStart.Build.Ui("EmoteRing", t).AddComponent<EmoteRingUI>();
            for (int i = 0; i < 3; i++)
            {
                int emote = i;
                GameStart.Build.Button("Emote" + i, ring.transform, () => ring.ShowEmote(emote));
            }
            controls.player1Emote = EmoteBubble("Player1Emote", t);
            controls.player2Emote = EmoteBubble("Player2Emote", t);
            controls.player3Emote = EmoteBubble("Player3Emote", t);

            room.uiLoadingScreen = GameStart.Build.Ui("LoadingScreen", t);
            GameStart.Build.Text("LoadingText", room.uiLoadingScreen.transform, "Loading...");
            return controls;
        }

        /// <summary>A camera preset: that high and that far behind the point it follows, turned as the camera is; how far ahead of the player that point goes.</summary>
        static SPlayerCameraDistancesSwitcherVariant CameraPreset(float height, float back, float idle, float run)
        {
            Vector3 offset = Quaternion.Euler(0f, 45f, 0f) * new Vector3(0f, height, -back);
            return new SPlayerCameraDistancesSwitcherVariant { offset1 = offset, offset2 = offset, offset3 = offset, speed = 5f, watchIdleDistance = idle, watchRunDistance = run };
        }

        static MapMarker EmoteBubble(string name, Transform hud)
        {
            var bubble = GameStart.Build.Ui(name, hud, false).AddComponent<MapMarker>();
            bubble.mapMarkerImage = GameStart.Build.Image(name + "Image", bubble.transform);
            return bubble;
        }
    }
}
