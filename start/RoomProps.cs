// The rooms' props (LevelPrefabs.Room): two crates with the room's cover and hideout points, two
// explosive barrels and a loot box under the tile's destructableObjectsTransform, a mine, a burning
// floor, an alarm console, the room's light and a blinking strip that follow the fight music, and the
// spawn points' effect; the blood decals that the map's pool hands to its BloodDecalSpawner.
using dalvinia;
using UnityEngine;
using UnityEngine.UI;

namespace GameStart
{
    public static class RoomProps
    {
        /// <summary>The effect a spawn point plays while a creature comes out (SpawnAnimation).</summary>
        public static GameObject SpawnEffect;
        /// <summary>The decals the BloodDecalSpawner places, for the pool's projectileBloodSplatterPrefabs: three random ones, the wave, the drop.</summary>
        public static GameObject[] Decals;

        /// <summary>The props' own prefabs; call it before the rooms are made.</summary>
        public static void Register()
        {
            SpawnEffect = Host.Prefab("Level/SpawnEffect", go =>
            {
                var effect = go.AddComponent<SpawnAnimation>();
                effect.length = 0.5f;
                effect.bounds = new Vector3(1f, 2f, 1f);
                effect.boundsShift = new Vector3(0f, 1f, 0f);
                go.AddComponent<MeshRenderer>();
            });
            Decals = new[] { Decal("Level/BloodDecal1"), Decal("Level/BloodDecal2"), Decal("Level/BloodDecal3"), Decal("Level/BloodDecalWave"), Decal("Level/BloodDecalDrop") };
        }

        static GameObject Decal(string path)
        {
            return Host.Prefab(path, go => go.AddComponent<MeshRenderer>());
        }

        /// <summary>The map's BloodDecalSpawner: it casts onto the floors (the Default layer) from where blood was spilt.</summary>
        public static BloodDecalSpawner DecalSpawner(Transform parent)
        {
            var spawner = Build.Add<BloodDecalSpawner>("BloodDecalSpawner", parent);
            spawner.decalePrefabs = new[] { Decals[0], Decals[1], Decals[2] };
            spawner.decaleWavePrefab = Decals[3];
            spawner.decaleDropPrefab = Decals[4];
            spawner.spawnMask = LayerMask.GetMask("Default");
            return spawner;
        }

        /// <summary>
        /// A room's dark part, 10 by 10 about its middle: a player walking in makes the room a night room
        /// (NoLightZoneTrigger, reaching up to the player's body) and walking out makes it day again; its
        /// night light shows only in the night (ActivateOnNight). The room's FakeLight is in the map scene.
        /// </summary>
        public static void NightZone(GameObject room)
        {
            GameObject dark = Build.Object("DarkPart", room.transform);
            dark.layer = LayerMask.NameToLayer("Ignore Raycast");
            var area = dark.AddComponent<BoxCollider>();
            area.isTrigger = true;
            area.center = new Vector3(0f, 2f, 0f);
            area.size = new Vector3(10f, 4f, 10f);
            dark.AddComponent<NoLightZoneTrigger>().enableLight = true;
            Light night = Build.Add<Light>("NightLight", dark.transform);
            night.transform.localPosition = new Vector3(0f, 3f, 0f);
            night.gameObject.AddComponent<ActivateOnNight>();
        }

        /// <summary>Puts the props into a room, clear of its patrol round, covers, spawn points and doors.</summary>
        public static void Place(GameObject room, LevelTile tile, GameObject containerLoot)
        {
            tile.destructableObjectsTransform = Build.Object("Destructables", room.transform).transform;
            CoverCrate(tile.destructableObjectsTransform, new Vector3(-6f, 0f, 3f), ENavigationPointType.cover);
            CoverCrate(tile.destructableObjectsTransform, new Vector3(6f, 0f, 3f), ENavigationPointType.cover);
            CoverCrate(tile.destructableObjectsTransform, new Vector3(0f, 0f, 5f), ENavigationPointType.hideout);
            Barrel(tile.destructableObjectsTransform, new Vector3(12f, 0f, 6f));
            Barrel(tile.destructableObjectsTransform, new Vector3(6f, 0f, 12f));
            LootBox(tile.destructableObjectsTransform, new Vector3(12f, 0f, -5f), containerLoot);
            Mine(room.transform, new Vector3(-12f, 0f, 6f));
            BurningFloor(room.transform, new Vector3(-13f, 0f, -5f));

            AlarmConsole(room.transform, new Vector3(0f, 0f, -13f));

            Light light = Build.Add<Light>("RoomLight", room.transform);
            light.transform.localPosition = new Vector3(0f, 8f, 0f);
            light.color = Color.white;
            var lightSwitcher = light.gameObject.AddComponent<LightFightColorSwitcher>();
            lightSwitcher.defaultColor = Color.white;
            lightSwitcher.fightColor = Color.red;
            lightSwitcher.defaultIntensity = 1f;
            lightSwitcher.fightIntensity = 2f;
            lightSwitcher.colorChangeSpeed = 1f;

            MeshRenderer strip = Build.Add<MeshRenderer>("LightStrip", room.transform);
            strip.transform.localPosition = new Vector3(0f, 3f, -14f);
            strip.sharedMaterial = new Material(Shader.Find("Standard"));
            var blinker = strip.gameObject.AddComponent<Blinker>();
            blinker.colors = new[] { Color.red, Color.black };
            blinker.defaultColor = Color.black;
            blinker.timer = 0.5f;
            blinker.timerRandom = 0f;

            foreach (AI_SpawnPoint point in tile.aiSpawnPointsTransform.GetComponentsInChildren<AI_SpawnPoint>())
            {
                point.spawnAnimatorObjectPrefab = SpawnEffect;
                point.hideAnimatorObjectAfter = 1f;
            }
        }

        /// <summary>
        /// The alarm console with its alert point, where a guard runs to set it off; an alerted
        /// console rouses every enemy around it (AI_AlertConsole, listed by AI_InteractiveObjectsManager).
        /// </summary>
        static void AlarmConsole(Transform parent, Vector3 position)
        {
            var console = Build.Add<AI_AlertConsole>("AlarmConsole", parent);
            console.transform.localPosition = position;
            console.transformToShowInActiveState = Build.Object("Siren", console.transform).transform;
            var point = Build.Add<AI_NavigationPoint>("AlertPoint", console.transform);
            point.pointType = ENavigationPointType.alert;
            point.alertConsole = console;
            point.transform.localPosition = new Vector3(0f, 0f, 1.5f);
            point.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        }

        /// <summary>A blast of the given damage that strikes what stands within its range once it is switched on.</summary>
        internal static EffectDamageCollider Blast(Transform parent, float damage, float range, EEffectAffectGroup group)
        {
            EffectDamageCollider blast = Build.Add<EffectDamageCollider>("Blast", parent, false);
            blast.affectDamage = damage;
            blast.range = range;
            blast.affectGroup = group;
            blast.affectMask = LayerMask.GetMask("Attackable", "AttackableNPC");
            return blast;
        }

        /// <summary>A barrel that breaks when shot, blows up around it (twice as hard on NPCs) and leaves the simple containers' loot (through LootManager).</summary>
        static void Barrel(Transform parent, Vector3 position)
        {
            DestructableObject destructable = Destructable(parent, "ExplosiveBarrel", position, new Vector3(1f, 2f, 1f), 20f);
            GameObject barrel = destructable.gameObject;
            barrel.layer = LayerMask.NameToLayer("AttackableNPC");
            EffectDamageCollider blast = Blast(barrel.transform, 30f, 3f, EEffectAffectGroup.all);
            blast.npcDamageMultiplier = 2f;
            destructable.explosiveDamageAreaObject = blast.gameObject;
            destructable.lootSpawnShift = Vector3.back * 2f;
        }

        /// <summary>A metal body tagged Barrel, standing on the floor, that breaks when its health is shot away.</summary>
        static DestructableObject Destructable(Transform parent, string name, Vector3 position, Vector3 size, float health)
        {
            GameObject go = Build.Object(name, parent);
            go.tag = "Barrel";
            go.transform.localPosition = position;
            var body = go.AddComponent<BoxCollider>();
            body.center = new Vector3(0f, size.y / 2f, 0f);
            body.size = size;
            LivingForm shell = go.AddComponent<LivingForm>();
            shell.healthMax = shell.health = health;
            shell.shieldsMax = shell.shields = 0f;
            shell.structureMaterial = ELivingFormMaterial.metal;
            // Neutral (neither the players' 0 nor the enemies' 1): both sides' shots break it.
            shell.enemyGroup = 2;
            DestructableObject destructable = go.AddComponent<DestructableObject>();
            destructable.livingForm = shell;
            destructable.fxObject = Build.Add<ParticleSystem>("Fx", go.transform);
            destructable.graphicObject = Build.Object("Model", go.transform);
            destructable.destroyedObject = Build.Object("Wreck", go.transform, false);
            shell.takeDamage_Event.AddListener(destructable.TakenDamage);
            return destructable;
        }

        /// <summary>
        /// A crate with the cover (or hideout) point behind it, which AI_Spawner hands the room's
        /// enemies (a crate's cover goes with it when it breaks); the shots it stops break it, leaving the
        /// simple containers' loot. It is no one's target.
        /// </summary>
        static void CoverCrate(Transform parent, Vector3 position, ENavigationPointType pointType)
        {
            DestructableObject destructable = Destructable(parent, "CoverCrate", position, new Vector3(1.5f, 1.5f, 1.5f), 60f);
            GameObject crate = destructable.gameObject;
            destructable.isExplosion = false;
            destructable.lootSpawnShift = Vector3.back * 1.5f;
            var cover = Build.Add<AI_NavigationPoint>(pointType == ENavigationPointType.cover ? "CoverPoint" : "HideoutPoint", crate.transform);
            cover.pointType = pointType;
            cover.transform.localPosition = new Vector3(0f, 0f, 1f);
            cover.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        }

        /// <summary>
        /// A loot box: a player standing by it sees its use button (UIInteractiveZone), which opens
        /// it once; its open state leaves a pick-up beside it.
        /// </summary>
        static void LootBox(Transform parent, Vector3 position, GameObject loot)
        {
            GameObject go = Build.Object("LootBox", parent);
            go.transform.localPosition = position;
            var box = go.AddComponent<LootBoxObject>();
            box.ObjectToDisable = Build.Object("Closed", go.transform);
            var open = Build.Add<PrefabSpawner>("Open", go.transform, false);
            open.prefab = loot;
            open.prefabShift = Vector3.back * 2f;
            box.ObjectToEnable = open.gameObject;
            box.activeStateTime = 1f;

            var zone = Build.Add<UIInteractiveZone>("UseZone", go.transform);
            var reach = zone.gameObject.AddComponent<BoxCollider>();
            reach.isTrigger = true;
            reach.size = new Vector3(4f, 3f, 4f);
            zone.onClickEvent.AddListener(box.OpenBox);
            zone.iconObject = Build.Button("UseLootBox", zone.transform, zone.Use).gameObject;
        }

        /// <summary>A mine: a player stepping on its fuse arms it and a second later it blows up at the player's feet.</summary>
        static void Mine(Transform parent, Vector3 position)
        {
            GameObject mine = Build.Object("Mine", parent);
            mine.transform.localPosition = position;
            mine.AddComponent<SphereCollider>().radius = 0.5f;
            LivingForm shell = mine.AddComponent<LivingForm>();
            shell.healthMax = shell.health = 1f;
            shell.shieldsMax = shell.shields = 0f;
            DestructableObject wreck = mine.AddComponent<DestructableObject>();
            wreck.livingForm = shell;
            wreck.fxObject = Build.Add<ParticleSystem>("Fx", mine.transform);
            wreck.lootQuality = 0;
            wreck.explosiveDamageAreaObject = Blast(mine.transform, 30f, 3f, EEffectAffectGroup.player).gameObject;
            shell.takeDamage_Event.AddListener(wreck.TakenDamage);
            ExplosiveMineCollider fuse = Build.Add<ExplosiveMineCollider>("Fuse", mine.transform);
            fuse.livingForm = shell;
            fuse.delay = 1f;
            // The pad reaches from the floor up to the body of a player walking over it.
            var pad = fuse.gameObject.AddComponent<BoxCollider>();
            pad.isTrigger = true;
            pad.center = new Vector3(0f, 1f, 0f);
            pad.size = new Vector3(2f, 2f, 2f);
            fuse.warningObject = Build.Object("Warning", fuse.transform, false);
        }

        /// <summary>A burning patch of floor: it burns what walks in at once, then every two seconds while it stays.</summary>
        static void BurningFloor(Transform parent, Vector3 position)
        {
            GameObject floor = Build.Object("BurningFloor", parent);
            floor.transform.localPosition = position;
            var box = floor.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(2f, 2f, 2f);
            var area = floor.AddComponent<PersistentDamageArea>();
            area.damagePerTick = 10f;
            area.damageDelay = 2f;
        }
    }
}
