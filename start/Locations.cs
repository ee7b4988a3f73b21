// The hub's map locations (MapInterfaceUI.locations): one for each room rule type the code offers, one
// with the random layout and one whose minimum power is far above a new player's. Each names its map
// scene, registered under that name, whose GameRoomManager lists the location's rules prefab and
// spawns its generator prefab; the generator's start room and special tiles hold what the rules need.
using System;
using System.Collections.Generic;
using dalvinia;
using UnityEngine;

namespace GameStart
{
    public static class Locations
    {
        /// <summary>A map location: its id and the hub's button for it, its scene, texts, generator and rules.</summary>
        public class Location
        {
            public string Id, Button, Scene, Title, Text, GeneratorName;
            public LevelGenerator Generator;
            public GameObject Rules;
            /// <summary>Whether its map starts as a night room (GameRoomManager.isNightRoom), its players starting in the start room's dark part.</summary>
            public bool Night;
        }

        public static readonly List<Location> All = new List<Location>();

        public static Location Get(string id) { return All.Find(l => l.Id == id); }

        /// <summary>Makes the rules, start rooms, special tiles and generators of every location; call it after LevelPrefabs.Register.</summary>
        public static void Register()
        {
            All.Clear();
            Add("location01", "Location01", MapScene.Name, "Location 01", "Kill every enemy of the level.", LevelPrefabs.GeneratorName, LevelPrefabs.Generator,
                Rules<RoomRulesKillTask>("Kill", r => { r.taskType = PartyTaskType.killall; r.additionalTileId = -1; }));

            // The boss room that the rules add past the corridor's last room: its skill users' spawner and the boss.
            LevelTile bossRoom = Host.Prefab("Level/BossRoom", go =>
            {
                LevelTile tile = LevelPrefabs.Room(go, LevelPrefabs.SkillsSpawnerName, false, true, false, false);
                tile.LevelObjects = new[] { Target(go.transform, "Boss", new Vector3(0f, 0f, 6f), 300f) };
            }).GetComponent<LevelTile>();
            Add("boss", "LocationBoss", "photon_scene_boss", "Boss", "Get through the rooms to the boss room past the last one and kill the boss.", "LevelGeneratorBoss",
                g => { g.manualPlacementForRealChunks = true; g.tileSpecialPrefabs = new[] { bossRoom }; },
                Rules<RoomRulesKillTargetTask>("KillTarget", r => { r.taskType = PartyTaskType.killall; r.additionalTileId = 0; r.targetsIds = new[] { 0 }; r.killOnlySpecialTargets = true; }));

            // These three rules pick the rooms' spawners by their spawnerSetNames: guards, blades, jumpers.
            Add("targets", "LocationTargets", "photon_scene_targets", "Targets", "Destroy the two cores in the start room.",
                LevelPrefabs.StartTile("Level/StartRoomTargets", go => Target(go.transform, "CoreA", new Vector3(-8f, 0f, 10f), 100f), go => Target(go.transform, "CoreB", new Vector3(8f, 0f, 10f), 100f)),
                Rules<RoomRulesKillTargetsTask>("KillTargets", r => { r.targetsIDs = new[] { 0, 1 }; r.manualSpawnerSelection = 0; }));

            // The second data point shows once the first one's data is taken (the rules' phases).
            // The rules drive one spawner, so the corridor holds one room past the start room.
            Add("datasteal", "LocationDataSteal", "photon_scene_datasteal", "Data steal", "Stand on the start room's data points until their data is taken.", "LevelGeneratorDataSteal", LevelPrefabs.Rooms,
                LevelPrefabs.StartTile("Level/StartRoomDataSteal", go => DataPoint(go.transform, "DataPointA", new Vector3(8f, 0f, 8f)), go => DataPoint(go.transform, "DataPointB", new Vector3(-8f, 0f, 8f))),
                g => { g.generateSpawnersManually = true; g.chunksCountMin = 2; g.chunksCountMax = 3; },
                Rules<RoomRulesDataStealTask>("DataSteal", r =>
                {
                    r.dataPointsNeeded = 2;
                    r.manualSpawnerSelection = 2;
                    r.phases = new[] { Phase(0), Phase(1) };
                }));

            Add("survive", "LocationSurvive", "photon_scene_survive", "Survive", "Kill two enemies and hold out until the time is up.", "LevelGeneratorSurvive",
                LevelPrefabs.Rooms, LevelPrefabs.StartRoom, g => g.generateSpawnersManually = true,
                Rules<RoomRulesSurviveTask>("Survive", r => { r.killCounter = 2; r.surviveTimer = 60f; r.taskType = PartyTaskType.survive; r.manualSpawnerSelection = 1; }));

            // The rooms' enemies come in waves; the core in the start room must live through them. The
            // map starts as a night room, its players in the start room's dark middle.
            LevelTile[] waveRooms = LevelPrefabs.RoomSet("Level/WaveRoom", LevelPrefabs.WavesSpawnerName, true);
            Add("waves", "LocationWaves", "photon_scene_waves", "Waves", "Survive the waves while the core in the start room stands.", "LevelGeneratorWaves",
                waveRooms, LevelPrefabs.StartTile("Level/StartRoomWaves", go => DefendedCore(go.transform, new Vector3(0f, 0f, 8f)), RoomProps.NightZone),
                Rules<RoomRulesTaskSurviveWaves>("SurviveWaves", r => r.taskType = PartyTaskType.waves));
            Get("waves").Night = true;

            Add("phases", "LocationPhases", "photon_scene_phases", "Phases", "Each wave's end moves the level on to its next phase.", "LevelGeneratorPhases",
                waveRooms, LevelPrefabs.StartTile("Level/StartRoomPhases", go => Build.Object("Barrier", go.transform, false).transform.localPosition = new Vector3(0f, 0f, 12f)),
                Rules<RoomRulesPhasesTask>("Phases", r => r.phases = new[] { Phase(0) }));

            // The random layout: rooms scattered on a small grid, every door of a cleared room open;
            // no bridges, so a layout of one lone tile (no room fits it) is made again.
            LevelTile[] randomRooms = LevelPrefabs.RoomSet("Level/RandomRoom", LevelPrefabs.SpawnerName, false);
            Add("random", "LocationRandom", "photon_scene_random", "Random", "Rooms scattered at random; kill every enemy.", "LevelGeneratorRandom",
                randomRooms, LevelPrefabs.StartRoom, g => { g.levelType = ELevelGeneratorType.random; g.levelSize = 3; g.chunksCountMin = 4; g.chunksCountMax = 7; g.tileBridgesPrefabs = new LevelTile[0]; g.avoidEmptyRealTiles = true; },
                Get("location01").Rules);

            Add("elite", "LocationElite", "photon_scene_elite", "Elite", "For players far stronger than a new one.", "LevelGeneratorElite",
                g => { g.levelPowerMin = g.levelPower = 50; g.levelPowerMax = 60; }, Get("location01").Rules);
        }

        /// <summary>The locations as the hub's MapInterfaceUI lists them.</summary>
        public static MapInterfaceUI.MapLocation[] MapLocations()
        {
            return All.ConvertAll(l => new MapInterfaceUI.MapLocation { mapID = l.Id, mapRealName = l.Scene, DescriptionName = l.Title, DescriptionText = l.Text, levelGeneratorFromLocation = l.Generator }).ToArray();
        }

        static void Add(string id, string button, string scene, string title, string text, string generatorName, LevelGenerator generator, GameObject rules)
        {
            All.Add(new Location { Id = id, Button = button, Scene = scene, Title = title, Text = text, GeneratorName = generatorName, Generator = generator, Rules = rules });
        }

        /// <summary>A location whose generator is the first one's with another setup.</summary>
        static void Add(string id, string button, string scene, string title, string text, string generatorName, Action<LevelGenerator> setup, GameObject rules)
        {
            Add(id, button, scene, title, text, generatorName, LevelPrefabs.Rooms, LevelPrefabs.StartRoom, setup, rules);
        }

        /// <summary>A location whose generator is the first one's with another start room, the spawners left to its rules.</summary>
        static void Add(string id, string button, string scene, string title, string text, LevelTile start, GameObject rules)
        {
            Add(id, button, scene, title, text, "LevelGenerator" + title.Replace(" ", ""), LevelPrefabs.Rooms, start, g => g.generateSpawnersManually = true, rules);
        }

        static void Add(string id, string button, string scene, string title, string text, string generatorName, LevelTile[] rooms, LevelTile start, GameObject rules)
        {
            Add(id, button, scene, title, text, generatorName, rooms, start, null, rules);
        }

        static void Add(string id, string button, string scene, string title, string text, string generatorName, LevelTile[] rooms, LevelTile start, Action<LevelGenerator> setup, GameObject rules)
        {
            Add(id, button, scene, title, text, generatorName, LevelPrefabs.GeneratorPrefab(generatorName, rooms, start, setup), rules);
        }

        /// <summary>A room rules prefab of the given task, checked every second from the start.</summary>
        static GameObject Rules<T>(string name, Action<T> setup) where T : RoomRules
        {
            return Host.Prefab("Level/Rules/" + name, go =>
            {
                T rules = go.AddComponent<T>();
                rules.waitForCompletionFromStart = true;
                rules.completionCheckDelay = 1f;
                setup(rules);
            });
        }

        /// <summary>A phase of one wave that switches on the start room's level objects of those ids.</summary>
        static RoomRulesPhasesTaskPhase Phase(params int[] activate)
        {
            return new RoomRulesPhasesTaskPhase { wavesCount = 1, objectsToActivateCPY = Array.ConvertAll(activate, i => new RoomRulesPhasesTaskPhaseObjects { objectId = i }) };
        }

        /// <summary>A thing to destroy or defend: a body the players' shots hit, with that much health and no shields, and its animator.</summary>
        static GameObject Target(Transform parent, string name, Vector3 position, float health)
        {
            GameObject go = Build.Object(name, parent);
            go.tag = "NPC";
            go.layer = LayerMask.NameToLayer("AttackableNPC");
            go.transform.localPosition = position;
            var body = go.AddComponent<BoxCollider>();
            body.center = new Vector3(0f, 1f, 0f);
            body.size = new Vector3(2f, 2f, 2f);
            LivingForm form = go.AddComponent<LivingForm>();
            form.health = form.healthMax = health;
            form.shields = form.shieldsMax = 0f;
            form.structureMaterial = ELivingFormMaterial.metal;
            form.enemyGroup = 1;
            go.AddComponent<Animator>();
            return go;
        }

        /// <summary>The core the waves' rules defend: its death loses the level (DefenceTargetDeath).</summary>
        static void DefendedCore(Transform parent, Vector3 position)
        {
            LivingForm core = Target(parent, "DefendedCore", position, 200f).GetComponent<LivingForm>();
            // On the players' side: the enemies' shots hurt it.
            core.enemyGroup = 0;
            var defence = core.gameObject.AddComponent<DefenceTargetDeath>();
            defence.livingForm = core;
            core.healthIsZero.AddListener(defence.TookDamage);
        }

        /// <summary>A data point, switched off until the rules' phase shows it: three seconds of standing on it take its data.</summary>
        static void DataPoint(Transform parent, string name, Vector3 position)
        {
            GameObject go = Build.Object(name, parent, false);
            go.transform.localPosition = position;
            var trigger = go.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = new Vector3(3f, 3f, 3f);
            var point = go.AddComponent<DataCollectionPoint>();
            point.dataNeeded = 3f;
            point.dataCollectionTimer = 1f;
            point.objectWhileStealing = Build.Object("Stealing", go.transform, false);
            point.objectWhileNotStealing = Build.Object("Idle", go.transform);
        }
    }
}
