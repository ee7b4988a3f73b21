/*
 * Plays generated levels from start to finish. Each test goes to the hub and into a map scene,
 * then checks the LevelGenerator's tile grid, the spawners, doors, map UI, room rules and the
 * enemies' state machines. The helpers at the bottom read the GameRoomManager singleton and its
 * generator, controls and local player afresh on each access, so they see whatever scene is
 * current. Time moves only through Do("wait n") and Seconds. Most waits are loops with an upper
 * bound that stop once their condition holds, so the assertion after a loop reports a failure
 * instead of hanging. The tests treat tileIndex as the corridor order: 0 for the start tile, 1 and
 * up for rooms, and negative for bridges.
 */
using System;
using System.Collections.Generic;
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
    /// The generated level, its map and objectives and the enemies' AI, played in the start's map
    /// scene (its generator, rooms, spawners and pooled enemies with their real AI assets).
    /// </summary>
    public class LevelAndAiTests
    {
        // ---- the generated level -------------------------------------------------------------------

        [Fact]
        public void TheCorridorWalksOnwardFromTheStartTileAndEveryRoomIsReachedFromIt()
        {
            // Assert.InRange includes both ends, so chunksCountMax itself is excluded here. With a
            // minimum of 4 and a maximum of 8, corridors of 4 to 7 tiles pass.
            ToHub(); ToMap();
            List<LevelTile> corridor = Corridor();
            Assert.InRange(corridor.Count, Generator.chunksCountMin, Generator.chunksCountMax - 1);
            // Corridor orders tiles by tileIndex, so comparing with 0..Count-1 requires the
            // indices to have no gaps and no duplicates.
            Assert.Equal(Enumerable.Range(0, corridor.Count), corridor.Select(t => t.tileIndex));
            for (int i = 1; i < corridor.Count; i++)
            {
                // Each step goes to a side neighbour or up the grid, never back down it, and the chain links both ways
                // (to the places the walk made, where the rooms now stand).
                var (dx, dy) = (Cell(corridor[i]).x - Cell(corridor[i - 1]).x, Cell(corridor[i]).y - Cell(corridor[i - 1]).y);
                // Manhattan distance 1 with dy >= 0. From cell (2,3), a step to (2,4) or (1,3)
                // passes, while (2,2) (down) and (3,4) (diagonal) fail.
                Assert.True(Math.Abs(dx) + Math.Abs(dy) == 1 && dy >= 0);
                // The links are compared through Cell, the tiles' grid positions, rather than by
                // object identity.
                Assert.Equal(Cell(corridor[i - 1]), Cell(corridor[i].previousLevelTile));
                Assert.Equal(Cell(corridor[i]), Cell(corridor[i - 1].nextLevelTile));
            }
            // Depth-first flood fill from the start tile over its four connectors, collecting the
            // grid cells it reaches.
            var reached = new HashSet<(int, int)>();
            var open = new Stack<LevelTile>(new[] { corridor[0] });
            while (open.Count > 0)
            {
                LevelTile t = open.Pop();
                // Null connectors are skipped. HashSet.Add returns false for a cell already
                // reached, which stops the walk going round in loops.
                if (t == null || !reached.Add(Cell(t))) continue;
                foreach (LevelTile n in new[] { t.connectedToTile_top1, t.connectedToTile_bottom1, t.connectedToTile_left1, t.connectedToTile_right1 }) open.Push(n);
            }
            // Both sides are sorted before comparing. A connector leading to a bridge, or a
            // missing link that cuts off part of the corridor, makes the sets differ.
            Assert.Equal(corridor.Select(Cell).OrderBy(c => c), reached.OrderBy(c => c));
        }

        [Fact]
        public void TheConnectionCheckFailsALayoutWithATileOffTheCorridor()
        {
            ToHub(); ToMap();
            LevelGenerator g = Generator;
            // The generator's grid is rebuilt by hand here, and placeholder tiles are put into the
            // scene that ToMap produced.
            g.GenerateTilesArray();
            // (3,0) is separated from (1,0) by the empty cell (2,0), so it touches no other
            // placeholder and CheckConnections is expected to fail.
            Placeholder(g, 0, 0); Placeholder(g, 1, 0); Placeholder(g, 3, 0);
            g.CorrectConnectors();
            Assert.False(g.CheckConnections());

            g.GenerateTilesArray();
            // An L shape, (0,0) to (1,0) and up to (1,1), where each tile touches the next. This
            // layout must pass the same steps.
            Placeholder(g, 0, 0); Placeholder(g, 1, 0); Placeholder(g, 1, 1);
            g.CorrectConnectors();
            Assert.True(g.CheckConnections());
        }

        [Fact]
        public void EveryRoomIsARealPrefabWithDoorsOnTheSidesThatMeetItsNeighbours()
        {
            ToHub(); ToMap();
            foreach (LevelTile tile in Corridor())
            {
                // InCorridor checks the grid bounds first, so tiles on the edge of the grid expect
                // no door toward the outside.
                bool top = InCorridor(Cell(tile).x, Cell(tile).y + 1), bottom = InCorridor(Cell(tile).x, Cell(tile).y - 1);
                bool left = InCorridor(Cell(tile).x - 1, Cell(tile).y), right = InCorridor(Cell(tile).x + 1, Cell(tile).y);
                // All four slot flags must match the neighbours exactly. A door toward a bridge or
                // toward the outside fails, as does a missing door toward a corridor neighbour.
                Assert.Equal((top, bottom, left, right), (tile.isSlotEnabled_top1, tile.isSlotEnabled_bottom1, tile.isSlotEnabled_left1, tile.isSlotEnabled_right1));
                // The start tile (tileIndex 0) comes from playerStartPrefab. Rooms index
                // tilePrefabs by idInArrays.
                LevelTile prefab = tile.tileIndex == 0 ? Generator.playerStartPrefab : Generator.tilePrefabs[tile.idInArrays];
                // xUnit's StartsWith takes the expected prefix first, so the instance's name must
                // begin with its prefab's name.
                Assert.StartsWith(prefab.name, tile.name);
                // Two LevelDoor components per enabled side, inactive ones included (true). A room
                // with neighbours above and to the left therefore needs 4.
                Assert.Equal(2 * new[] { top, bottom, left, right }.Count(b => b), tile.GetComponentsInChildren<LevelDoor>(true).Length);
            }
        }

        [Fact]
        public void EveryCellOffTheCorridorHoldsABridge()
        {
            ToHub(); ToMap();
            LevelGenerator g = Generator;
            for (int x = 0; x < g.levelSize; x++)
                for (int y = 0; y < g.levelSize; y++)
                {
                    // Corridor tiles are skipped; only cells with a negative tileIndex are checked
                    // as bridges.
                    if (g.levelTiles[x][y].tileIndex >= 0) continue;
                    // A bridge's idInArrays is one past the last room prefab index. With 6 room
                    // prefabs it is 6.
                    Assert.Equal(g.tilePrefabs.Length, g.levelTiles[x][y].idInArrays);
                    Assert.StartsWith("Bridge", g.levelTiles[x][y].name);
                    // Each bridge stands at its cell times tileSize on x and z, with y at 0. With
                    // tileSize 30, cell (2,1) is at (60, 0, 30).
                    Assert.Equal(new Vector3(x * g.tileSize, 0f, y * g.tileSize), g.levelTiles[x][y].transform.position);
                }
        }

        [Fact]
        public void ThePlayerStartsOnTheSpawnOfTheCorridorsFirstTile()
        {
            ToHub(); ToMap();
            LevelTile start = Corridor()[0];
            // The start tile is recognised by idInArrays 777 instead of an index into tilePrefabs.
            Assert.Equal(777, start.idInArrays);
            Assert.StartsWith(Generator.playerStartPrefab.name, start.name);
            // FindSpotWithAnyTile returns the start tile's spawn transform when a tile with
            // tileIndex 0 exists, and the local player is expected within 2 units of it.
            Assert.Equal(start.playerSpawnTransform.position, Generator.FindSpotWithAnyTile());
            Assert.True(Vector3.Distance(start.playerSpawnTransform.position, Player.position) < 2f);
            // The start tile gets no spawner. At first the exit marker points at the start tile's
            // door toward the next tile.
            Assert.Null(start.spawner);
            Assert.Same(DoorToward(start, start.nextLevelTile).gameObject, Controls.exitMapMarker.mapMarkerObject);
        }

        [Fact]
        public void WithoutAStartTileTheSpotIsOnSomeTileAndWithoutAGridItIsTheOrigin()
        {
            ToHub(); ToMap();
            LevelGenerator g = Generator;
            // Shifting every corridor index by 10 leaves no tile with tileIndex 0 while keeping
            // them all non-negative. The spot must then be some tile's spawner transform.
            foreach (LevelTile tile in Corridor()) tile.tileIndex += 10;
            Vector3 spot = g.FindSpotWithAnyTile();
            Assert.Contains(AllTiles(), t => t.GetPlayerSpawnerTransform().position == spot);

            // With no grid at all, the spot falls back to the origin.
            g.levelTiles = null;
            Assert.Equal(Vector3.zero, g.FindSpotWithAnyTile());
        }

        [Fact]
        public void EachRoomGetsASpawnerWithItsSpawnPointsAndAPoolOfSleepingEnemies()
        {
            ToHub(); ToMap();
            // Rooms are the corridor without its start tile. Ordering the generator's spawners by
            // their tile's index must give exactly that list: one spawner per room, in corridor
            // order.
            List<LevelTile> rooms = Corridor().Skip(1).ToList();
            Assert.Equal(rooms, Generator.spawners.Select(s => s.levelTile).OrderBy(t => t.tileIndex));
            foreach (LevelTile room in rooms)
            {
                AI_Spawner spawner = room.spawner;
                Assert.Same(room, spawner.levelTile);
                Assert.Equal(room.transform.position, spawner.transform.position);
                // The spawner's points are the AI_SpawnPoint children of the room's
                // aiSpawnPointsTransform, in the same order.
                Assert.Equal(room.aiSpawnPointsTransform.GetComponentsInChildren<AI_SpawnPoint>(), spawner.aiSpawnPoints);
                List<AI_StateController> pool = spawner.spawnedNPC[0].poolSpawned;
                // Each pool holds two enemies, all still inactive, and each one points back to its
                // own spawner.
                Assert.Equal(2, pool.Count);
                Assert.All(pool, e => { Assert.False(e.gameObject.activeSelf); Assert.Same(spawner, e.m_AI_Spawner); });
            }
            // DoesNotContain with a predicate uses Unity's object-to-bool conversion. The start
            // tile and the bridges (tileIndex below 1) must hold no spawner.
            Assert.DoesNotContain(AllTiles().Where(t => t.tileIndex < 1), t => t.spawner);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheEnemiesToKillAreTheSpawnersCountsAndTheWavesTheirHighestGroup()
        {
            ToHub(); ToMap();
            int rooms = Corridor().Count - 1;
            // Two enemies per room. With 5 rooms, 10 are expected, and the task stats read "Kill:
            // 0/10".
            Assert.Equal(2 * rooms, Generator.GetCountOfEnemiesGonnaBeSpawned());
            Assert.Contains("Kill: 0/" + 2 * rooms, Show("TaskStats"));
            // The wave count is the highest spawnGroup across the spawners, not the number of
            // groups. Raising one item's group to 2 makes it 2.
            Assert.Equal(0, Generator.GetCountOfWaves());
            Generator.spawners.Last().spawnedNPC[0].spawnGroup = 2;
            Assert.Equal(2, Generator.GetCountOfWaves());
        }

        [Fact]
        public void WalkingIntoARoomShutsItsDoorsUntilItsEnemiesAreDead()
        {
            ToHub(); ToMap();
            LevelTile room = Corridor()[1];
            // The last corridor room has no next tile, so onward falls back to the door toward the
            // previous tile and is then the same door as back.
            LevelDoor back = DoorToward(room, room.previousLevelTile), onward = DoorToward(room, room.nextLevelTile ?? room.previousLevelTile);
            Assert.True(IsOpen(back) && IsOpen(onward));
            Light light = room.transform.Find("RoomLight").GetComponent<Light>();
            Material strip = room.transform.Find("LightStrip").GetComponent<Renderer>().material;

            // The fight's music turns the room's light to its fight colour and sets its strip blinking.
            List<AI_StateController> enemies = EnterRoom(room);
            Assert.True(IsOpen(back));
            // Only a room with a next tile has an onward door that can shut. The door back stays
            // open during the fight.
            if (room.nextLevelTile) Assert.False(IsOpen(onward));
            Assert.False(Controls.exitMapMarker.gameObject.activeSelf);
            Seconds(1f);
            Assert.Equal((Color.red, 2f), (light.color, light.intensity));
            var blinks = new HashSet<Color>();
            // The strip's emission colour is sampled after each of 60 single waits. Ordered by the
            // red channel, the set must be exactly black (0) and red (1), so the strip switches
            // between these two colours and shows no other.
            for (int i = 0; i < 60; i++) { Do("wait 1"); blinks.Add(strip.GetColor("_EmissionColor")); }
            Assert.Equal(new[] { Color.black, Color.red }, blinks.OrderBy(c => c.r));

            foreach (AI_StateController enemy in enemies) Kill(enemy.livingForm);
            // Up to 400 waits for the onward door to open after both kills. The assertion that
            // follows reports the failure if it never opens.
            for (int i = 0; i < 400 && !IsOpen(onward); i++) Do("wait 1");
            Assert.True(IsOpen(back) && IsOpen(onward));
            // 1.1 seconds after the room is cleared, the light is back to white at intensity 1 and
            // the strip is dark.
            Seconds(1.1f);
            Assert.Equal((Color.white, 1f), (light.color, light.intensity));
            Assert.Equal(Color.black, strip.GetColor("_EmissionColor"));
            // The cleared room hides its spawn points and waypoints, and the exit marker comes
            // back, pointing at the onward door when there is one.
            Assert.False(room.aiSpawnPointsTransform.gameObject.activeSelf);
            Assert.False(room.wayPointsTransform.gameObject.activeSelf);
            Assert.True(Controls.exitMapMarker.gameObject.activeSelf);
            if (room.nextLevelTile) Assert.Same(onward.gameObject, Controls.exitMapMarker.mapMarkerObject);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void EachTileKeepsOneOfItsLootCratesAndShowsOneOfItsFurnishings()
        {
            ToHub(); ToMap();
            foreach (LevelTile room in Corridor().Skip(1))
            {
                // lootToEnable picks one of two loot spots. Sorted, the spots' deactivated flags
                // must be one false and one true.
                Assert.InRange(room.lootToEnable, 0, 1);
                PrefabSpawner[] spots = room.lootOnLevel.Select(l => l.GetComponent<PrefabSpawner>()).ToArray();
                Assert.Equal(new[] { false, true }, spots.Select(s => s.deactivated).OrderBy(d => d));
                // The spot at lootToEnable is the active one. Only one LootCrate transform exists
                // in the whole room hierarchy.
                Assert.False(spots[room.lootToEnable].deactivated);
                Assert.Single(room.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("LootCrate"));

                Assert.InRange(room.variationSelected, 0, 1);
                // Only the chosen variation is active; the other variation objects stay switched
                // off.
                Assert.Equal(new[] { room.LevelVariations[room.variationSelected] }, room.LevelVariations.Where(v => v.activeSelf));
            }
        }

        [Fact]
        public void TheRandomLayoutScattersRoomsWithoutAStartTileAndAClearedRoomOpensAllItsDoors()
        {
            ToHub(); ToMap("LocationRandom");
            // In LocationRandom no tile has a non-negative tileIndex, so Corridor() would be empty
            // there. The test instead picks the room with a spawner that is nearest to the player.
            Assert.DoesNotContain(AllTiles(), t => t.tileIndex >= 0);
            LevelTile room = AllTiles().Where(t => t.spawner).OrderBy(t => Vector3.Distance(t.transform.position, Player.position)).First();
            LevelDoor[] doors = room.GetComponentsInChildren<LevelDoor>();
            Assert.NotEmpty(doors);
            foreach (AI_StateController enemy in EnterRoom(room)) Kill(enemy.livingForm);
            // Every door of the room is polled, not just the two along a corridor.
            for (int i = 0; i < 400 && !doors.All(IsOpen); i++) Do("wait 1");
            Assert.All(doors, d => Assert.True(IsOpen(d)));
            Seconds(1f);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AGeneratorWithoutANetworkViewBuildsItsLevelAtOnce()
        {
            ToHub(); ToMap();
            LevelGenerator online = Generator;
            var go = new GameObject("OfflineLevel");
            go.SetActive(false);
            var g = go.AddComponent<LevelGenerator>();
            // && binds tighter than ||, so the int check applies only to names starting with
            // "level". levelTiles (an array) is not copied, while every field starting with
            // "tile", such as tileSize, tilePrefabs and tilePrefabEmpty, is copied.
            foreach (var f in typeof(LevelGenerator).GetFields().Where(f => f.Name.StartsWith("tile") || f.Name.StartsWith("level") && f.FieldType == typeof(int) || f.Name.StartsWith("chunks") || f.Name == "playerStartPrefab" || f.Name == "levelType" || f.Name == "forwardsCountAllowed"))
                f.SetValue(g, f.GetValue(online));
            go.SetActive(true);
            // Without a network view, the generator marks itself offline and ready for placement
            // as soon as it is activated.
            Assert.True(g.isOffline && g.readyForPlacement);
            // Building the level also makes the room manager refer to this new generator.
            Assert.Same(g, Room.levelGenerator);
            // Across all tiles exactly one must have tileIndex 0, and it carries the start tile's
            // 777.
            Assert.Equal(777, AllTiles().Single(t => t.tileIndex == 0).idInArrays);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheStartTilesLevelObjectsTakeTheStatesAndTriggersTheRulesSet()
        {
            ToHub(); ToMap("LocationTargets");
            GameObject gate = Corridor()[0].LevelObjects[0], terminal = Corridor()[0].LevelObjects[1];
            // Against LevelObjects[1] (terminal) and LevelObjects[0] (gate), the first argument
            // matches the object index in these checks. The terminal gets trigger "Open" and an
            // active state; the gate gets no trigger and an inactive state.
            Generator.SetAnimationEventAndState(1, 0, "Open", true);
            Generator.SetAnimationEventAndState(0, 0, string.Empty, false);
            // The asserts follow SyncAllAnimationEvents, which is where the stored settings take
            // effect on the objects.
            Generator.SyncAllAnimationEvents();
            Assert.True(terminal.activeSelf && terminal.GetComponent<Animator>().GetBool("Open"));
            Assert.False(gate.activeSelf);

            // SetStateForEverything with false switches off both start-tile objects at once.
            Generator.SetStateForEverything(0, false);
            Assert.False(gate.activeSelf || terminal.activeSelf);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ARoomsDynamicContentShowsOneRandomVariantOfEachItemOnStart()
        {
            // Starts from Host.Reset instead of ToHub: there is no scene, only the objects built
            // below.
            Host.Reset();
            var go = new GameObject("RoomContent");
            go.SetActive(false);
            var content = go.AddComponent<LevelDynamicContent>();
            var crates = GameStart.Build.Add<LevelDynamicItem>("Crates", go.transform);
            crates.dynamicVariants = new[] { GameStart.Build.Object("A", crates.transform), GameStart.Build.Object("B", crates.transform), GameStart.Build.Object("C", crates.transform) };
            // The first pair starts with activeId -1. The second pair has no item and keeps its
            // activeId of 7 untouched through Start.
            content.dynamicContent = new[] { new LevelDynamicContentPair { item = crates, activeId = -1 }, new LevelDynamicContentPair { activeId = 7 } };
            content.randomOnStart = true;
            go.SetActive(true);
            // One frame runs Start, which is where randomOnStart picks the variant.
            Host.Frame();

            int shown = content.dynamicContent[0].activeId;
            // Three variants, so the chosen id lies in 0..2, and only that variant's object is
            // active.
            Assert.InRange(shown, 0, 2);
            Assert.Equal(new[] { crates.dynamicVariants[shown] }, crates.dynamicVariants.Where(v => v.activeSelf));
            Assert.Equal(7, content.dynamicContent[1].activeId);
        }

        // ---- the map --------------------------------------------------------------------------------

        [Fact]
        public void TheHudsMinimapDrawsTheLevelsCellsAndCyclesItsSizeOnAClickAndTheRouteButtonDrawsTheWayOut()
        {
            ToHub(); ToMap();
            MapInterface minimap = Object.FindObjectOfType<MapInterface>();
            UnityEngine.UI.Image[] cells = minimap.content.GetComponentsInChildren<UnityEngine.UI.Image>();
            // One Image per grid cell. A 5×5 grid gives 25 images, and a content size of 500 by
            // 500 at 100 per cell.
            Assert.Equal(Generator.levelSize * Generator.levelSize, cells.Length);
            Assert.Equal(new Vector2(Generator.levelSize * 100f, Generator.levelSize * 100f), ((RectTransform)minimap.content).offsetMax);
            for (int x = 0; x < Generator.levelSize; x++)
                for (int y = 0; y < Generator.levelSize; y++)
                {
                    // Each cell shows the minimap sprite of the tile in that grid position,
                    // untinted.
                    Assert.Same(Generator.levelTiles[x][y].miniMapSprite, minimap.levelImages[x][y].sprite);
                    Assert.Equal(Color.white, minimap.levelImages[x][y].color);
                }

            MapClickResize resize = minimap.GetComponent<MapClickResize>();
            var seen = new List<(Vector2, float)>();
            // Size and camera field of view are recorded after each of three clicks. They must
            // come in the order normal, big, small.
            for (int i = 0; i < 3; i++)
            {
                Do("click Minimap");
                seen.Add((resize.mapRect.sizeDelta, Room.playerMapCamera.fieldOfView));
            }
            Assert.Equal(new[] { (resize.sizeNormal, resize.fovNormal), (resize.sizeBig, resize.fovBig), (resize.sizeSmall, resize.fovSmall) }, seen);

            // The route has two points at full width. Its marker faces the exit within one degree,
            // with heights ignored through Flat.
            Do("click ShowPath");
            MapNavigationPointRenderer route = Controls.mapNavigationPointRenderer;
            Vector3 exit = Controls.exitMapMarker.mapMarkerObject.transform.position;
            Assert.Equal(2, route.lineRenderer.positionCount);
            Assert.Equal(route.initialWidth, route.lineRenderer.widthMultiplier);
            Assert.True(route.marker.gameObject.activeSelf);
            Assert.InRange(Vector3.Angle(Flat(route.marker.forward), Flat(exit - route.marker.position)), 0f, 1f);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheExitMarkerSitsOverTheNextDoorNearbyAndOnTheScreenEdgeFromAfar()
        {
            ToHub(); ToMap();
            MapMarker marker = Controls.exitMapMarker;
            Transform door = marker.mapMarkerObject.transform;
            Assert.NotNull(door.GetComponent<LevelDoor>());

            // Standing seven units short of the door, before the next room's prewarm zone: the marker is over the door on the screen.
            Player.position = door.position + Flat(Corridor()[0].transform.position - door.position).normalized * 7f + Vector3.up;
            Seconds(5f);
            Assert.True(marker.gameObject.activeInHierarchy);
            Vector3 onScreen = Camera.main.WorldToScreenPoint(door.position);
            // The marker image's local position is compared with the door's screen point, with 5
            // pixels allowed.
            Assert.True(Vector3.Distance(onScreen, marker.mapMarkerImage.rectTransform.localPosition) < 5f);

            // Far off, on a bridge: the marker stays on the screen, toward the door.
            LevelTile far = AllTiles().Where(t => t.tileIndex < 0).OrderByDescending(t => Vector3.Distance(t.transform.position, door.position)).First();
            Player.position = far.transform.position + Vector3.up;
            Seconds(3f);
            Vector3 edge = marker.mapMarkerImage.rectTransform.localPosition;
            // From far off, the marker stays within the screen bounds but more than 50 pixels away
            // from the door's projected point.
            Assert.InRange(edge.x, 0f, Screen.width);
            Assert.InRange(edge.y, 0f, Screen.height);
            Assert.True(Vector3.Distance(Camera.main.WorldToScreenPoint(door.position), edge) > 50f);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AnExitPointsTheMarkerAtItselfAndDrawsTheRouteThereWhichThenFades()
        {
            ToHub(); ToMap();
            Vector3 at = Corridor().Last().transform.position;
            // A new MapMarkerObject at the last corridor tile takes over the exit marker within
            // 3.1 seconds.
            var exit = GameStart.Build.Add<MapMarkerObject>("Exit");
            exit.transform.position = at;
            Seconds(3.1f);
            Assert.Same(exit.gameObject, Controls.exitMapMarker.mapMarkerObject);

            Seconds(3f);
            MapNavigationPointRenderer route = Controls.mapNavigationPointRenderer;
            Assert.Equal(2, route.lineRenderer.positionCount);
            Assert.Equal(route.initialWidth, route.lineRenderer.widthMultiplier);
            // The route starts route.height above the player. Its marker is expected 2 units from
            // that start, toward the exit point, within 0.5.
            Vector3 from = Player.position + Vector3.up * route.height;
            Assert.True(route.marker.gameObject.activeSelf);
            Assert.True(Vector3.Distance(from + (at - Player.position).normalized * 2f, route.marker.position) < 0.5f);

            // Full width for timeBeforeFade, then a tenth less each delay.
            Seconds(route.timeBeforeFade + 0.5f);
            // Half a second past timeBeforeFade, the width must lie between 50% and 70% of its
            // initial value.
            Assert.InRange(route.lineRenderer.widthMultiplier, route.initialWidth * 0.5f, route.initialWidth * 0.7f);
            Seconds(6f);
            // After another 6 seconds, the width has reached 0 and the marker is hidden.
            Assert.Equal(0f, route.lineRenderer.widthMultiplier);
            Assert.False(route.marker.gameObject.activeSelf);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheMenusMapButtonOpensTheMapOnlyWhereTheMenuIs()
        {
            ToHub();
            var opener = GameStart.Build.Add<OpenMapFromMenu>("OpenMap");
            // In the hub, OpenMap activates the map UI.
            opener.OpenMap();
            Assert.True(PhotonGameManager.instance.mapUI.activeSelf);

            // After the map starts, the UI is switched off by hand. A second OpenMap must leave it
            // off.
            Do("click Location01", "click StartMap", "wait 600");
            Assert.Equal(MapScene.Name, ActiveScene);
            PhotonGameManager.instance.mapUI.SetActive(false);
            GameStart.Build.Add<OpenMapFromMenu>("OpenMap").OpenMap();
            Assert.False(PhotonGameManager.instance.mapUI.activeSelf);
        }

        [Fact]
        public void ALocationsPowerIsColouredAgainstThePlayersAndOneFarAboveCannotBeStarted()
        {
            ToHub();
            Do("click ShowMap", "click LocationElite");
            MapInterfaceUI map = PhotonGameManager.instance.mapUI.GetComponent<MapInterfaceUI>();
            // LocationElite's range is shown as "50 (max:60)" in red, and neither start button is
            // shown.
            Assert.Contains("powerLevelsText: 50 (max:60)", Show("Map"));
            Assert.Equal(Color.red, map.powerLevelsText.color);
            Assert.False(map.buttonStartLocation1.activeSelf || map.buttonStartLocation2.activeSelf);

            PlayerInventoryRoom.instance.powerLevel = 5;
            int power = PlayerInventoryRoom.instance.powerLevel, gap = PhotonGameManager.instance.parameters.powerLevelMaxGap;
            LevelGenerator g = LevelPrefabs.Generator;
            var seen = new List<(Color, bool)>();
            // Each pair sets levelPowerMin and levelPower to min and levelPowerMax to max. With
            // power 5 and a gap of G, the ranges go from G above the player down to one below.
            foreach (var (min, max) in new[] { (power + gap, power + 3 * gap), (power, power + 1), (power - 1, power), (power - 2, power - 1) })
            {
                (g.levelPowerMin, g.levelPower, g.levelPowerMax) = (min, min, max);
                // Clicking Location01 again refreshes the panel from the changed generator values.
                Do("click Location01");
                seen.Add((map.powerLevelsText.color, map.buttonStartLocation1.activeSelf && map.buttonStartLocation2.activeSelf));
            }
            // Far above gives (1, 0.2, 0); up to one above gives (1, 0.55, 0.15); ending at the
            // player's power gives green; below it gives white. The start buttons are shown in
            // every case.
            Assert.Equal(new[] { (new Color(1, 0.2f, 0), true), (new Color(1, 0.55f, 0.15f), true), (Color.green, true), (Color.white, true) }, seen);
            // The text follows the last pair. With power 5 it reads "3 (max:4)".
            Assert.Equal((power - 2) + " (max:" + (power - 1) + ")", map.powerLevelsText.text);
            Assert.Equal("Location 01", map.nameText.text);
        }

        // ---- objectives: a location for each room rule ------------------------------------------------

        [Fact]
        public void TheDataStealLocationsPointsGiveTheirDataToAPlayerStandingOnThemInTurnWakingItsSpawnerAndTheLastWins()
        {
            ToHub(); ToMap("LocationDataSteal");
            Seconds(1f);
            // The rules drive the level's one spawner, in its one room past the start room.
            AI_Spawner spawner = Assert.Single(Generator.spawners);
            GameObject[] points = Corridor()[0].LevelObjects;
            DataCollectionPoint first = points[0].GetComponent<DataCollectionPoint>();
            Assert.True(points[0].activeSelf);
            Assert.False(points[1].activeSelf);
            Assert.Contains("Data points left: 2", Show("TaskStats"));

            // Walking onto it starts the fight, its two jumpers dropping in, and takes a unit a second;
            // walking off pauses it.
            WalkTo(points[0].transform.position);
            Assert.True(spawner.isFightStarted);
            // Data drains while the player stands on the point. The loop stops once no more than 2
            // units remain, with 100 waits at most.
            for (int i = 0; i < 100 && first.dataNeeded > 2f; i++) Do("wait 1");
            Assert.True(first.objectWhileStealing.activeSelf && !first.objectWhileNotStealing.activeSelf);
            WalkTo(Corridor()[0].transform.position);
            // Off the point, the remaining data must not change over 2 seconds, and the
            // not-stealing object comes back.
            float left = first.dataNeeded;
            Seconds(2f);
            Assert.Equal(left, first.dataNeeded);
            Assert.True(first.objectWhileNotStealing.activeSelf);
            // Both jumpers of the first wave are awake by now.
            Assert.Equal(2, Awake(spawner).Count);

            // The first point's data taken, the spawner moves on to the next point and the rules' next
            // phase shows the second point.
            WalkTo(points[0].transform.position);
            // Up to 300 waits for the first point to switch itself off once its data is taken.
            for (int i = 0; i < 300 && points[0].activeSelf; i++) Do("wait 1");
            Assert.False(points[0].activeSelf);
            Assert.True(points[1].activeSelf);
            Assert.Contains("Get to the next point", Show("MessageGetToNextPoint"));
            Seconds(1f);
            // The point count in the task stats updates within a second.
            Assert.Contains("Data points left: 1", Show("TaskStats"));

            // The next point's wave drops in its own two jumpers while its data is taken; the last one's data
            // taken, the spawner's enemies die at once and the level is won.
            WalkTo(points[1].transform.position);
            // The highest number of the second item's jumpers awake at any one time while the last
            // point drains. Exactly 2 must be seen.
            int jumpers = 0;
            for (int i = 0; i < 300 && points[1].activeSelf; i++)
            {
                Do("wait 1");
                jumpers = Math.Max(jumpers, spawner.spawnedNPC[1].poolSpawned.Count(e => e.gameObject.activeInHierarchy));
            }
            Assert.Equal(2, jumpers);
            Assert.False(points[1].activeSelf);
            // When the last point's data is taken, no awake enemy of the spawner has health left.
            // The result still takes time to appear.
            Assert.DoesNotContain(Awake(spawner), e => e.livingForm.health > 0f);
            Assert.Null(Result());
            Assert.Equal("U WIN", AwaitResult(6f));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheSurviveLocationIsWonWhenTheTimeRunsOutWithItsKillsDone()
        {
            ToHub(); ToMap("LocationSurvive");
            ((RoomRulesSurviveTask)Room.roomRules).surviveTimer = 8f;
            Seconds(1f);
            // Two kills are required.
            Assert.Contains("Kill: 0/2", Show("TaskStats"));
            foreach (AI_StateController enemy in EnterRoom(Corridor()[1])) Kill(enemy.livingForm);
            Seconds(1f);
            // Kills done, but no result until the timer runs out.
            Assert.Null(Result());
            Assert.Equal("U WIN", AwaitResult(8f));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheSurviveLocationIsLostWhenTheTimeRunsOutWithKillsOwedAndThePartyGoesBackToTheHub()
        {
            ToHub(); ToMap("LocationSurvive");
            ((RoomRulesSurviveTask)Room.roomRules).surviveTimer = 2f;
            Seconds(1f);
            Assert.Null(Result());
            Assert.Equal("U LOST", AwaitResult(3f));
            Seconds(3f);
            Assert.Equal(HubScene.Name, ActiveScene);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheBossLocationsRoomPastTheLastOneOpensOnceThatRoomIsClearedAndTheBossesDeathWins()
        {
            ToHub(); ToMap("LocationBoss");
            List<LevelTile> corridor = Corridor();
            LevelTile boss = corridor.Last(), last = corridor[corridor.Count - 2];
            Assert.StartsWith("BossRoom", boss.name);
            // The boss room sits directly above the corridor's second-to-last tile, one cell up
            // the grid.
            Assert.Equal((Cell(last).x, Cell(last).y + 1), Cell(boss));
            Seconds(2f);
            // The only kill that counts is the boss: "Kill: 0/1".
            Assert.Contains("Kill: 0/1", Show("TaskStats"));

            // Clearing the last room opens its door to the boss room, where the exit marker points.
            LevelDoor toBoss = DoorToward(last, boss);
            foreach (AI_StateController enemy in EnterRoom(last)) Kill(enemy.livingForm);
            for (int i = 0; i < 400 && !IsOpen(toBoss); i++) Do("wait 1");
            // The door is open on both sides of the shared edge, and the exit marker points at the
            // door to the boss room.
            Assert.True(IsOpen(toBoss) && IsOpen(DoorToward(boss, last)));
            Assert.Same(toBoss.gameObject, Controls.exitMapMarker.mapMarkerObject);
            Seconds(1f);
            // Clearing the last room does not touch the kill count, and there is still no result.
            Assert.Contains("Kill: 0/1", Show("TaskStats"));
            Assert.Null(Result());

            // The boss is the boss room's first level object.
            Kill(boss.LevelObjects[0].GetComponent<LivingForm>());
            Assert.Equal("U WIN", AwaitResult(4f));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheTargetsLocationIsWonWhenTheTargetsInTheStartRoomAreDead()
        {
            ToHub(); ToMap("LocationTargets");
            Seconds(1.5f);
            // Two targets, both among the start tile's level objects. Each kill updates the count.
            Assert.Contains("Targets: 0/2", Show("TaskStats"));
            Kill(Corridor()[0].LevelObjects[0].GetComponent<LivingForm>());
            Seconds(1f);
            Assert.Contains("Targets: 1/2", Show("TaskStats"));
            Kill(Corridor()[0].LevelObjects[1].GetComponent<LivingForm>());
            Assert.Equal("U WIN", AwaitResult(2f));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheWavesLocationIsWonWhenAWaveHasEnded()
        {
            ToHub(); ToMap("LocationWaves");
            // One wave in this location. EnterRoom is asked for a single awake enemy, and killing
            // it ends that wave.
            Assert.Contains("Waves left: 1", Show("TaskStats"));
            Kill(EnterRoom(Corridor()[1], 1)[0].livingForm);
            Assert.Equal("U WIN", AwaitResult(6f));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheWavesLocationIsLostWhenTheDefendedCoreDies()
        {
            ToHub(); ToMap("LocationWaves");
            // The defended core is the start tile's first level object. Its death ends the level
            // as lost.
            Kill(Corridor()[0].LevelObjects[0].GetComponent<LivingForm>());
            Assert.Equal("U LOST", AwaitResult(2f));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ThePhasesLocationSwitchesItsFirstPhaseOnAndIsWonOnceThePhasesHaveRunOut()
        {
            ToHub(); ToMap("LocationPhases");
            Seconds(2f);
            // The first phase shows the start tile's first level object.
            Assert.True(Corridor()[0].LevelObjects[0].activeSelf);

            // A wave room's first wave moves it to the next phase, which is the last; the next wave ends the phases.
            LevelTile room = Corridor()[1];
            Kill(EnterRoom(room, 1)[0].livingForm);
            // After the first wave's kill, up to 600 waits for the spawner to wake the next enemy.
            for (int i = 0; i < 600 && Awake(room.spawner).Count == 0; i++) Do("wait 1");
            Kill(Awake(room.spawner)[0].livingForm);
            Seconds(2f);
            // Killing that next enemy leaves the level unresolved.
            Assert.Null(Result());
            // The wave in the following room ends the phases and wins.
            Kill(EnterRoom(Corridor()[2], 1)[0].livingForm);
            Assert.Equal("U WIN", AwaitResult(6f));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AGlitchedHiderFadesItsObjectOutWhileAPlayerIsInsideAndBackWhenTheyLeave()
        {
            ToHub(); ToMap();
            var go = new GameObject("Roof");
            go.SetActive(false);
            // The hider sits on the first bridge tile, away from every room's enemies.
            go.transform.position = AllTiles().First(t => t.tileIndex < 0).transform.position;
            var hider = go.AddComponent<TriggerObjectHiderGlitched>();
            var volume = go.AddComponent<BoxCollider>();
            volume.isTrigger = true;
            // A 10 by 6 by 10 trigger box around the object. It is built inactive and activated
            // after the fields are set.
            volume.size = new Vector3(10f, 6f, 10f);
            hider.objectToHide = GameStart.Build.Object("RoofModel", go.transform);
            hider.graphicObjectsTransform = hider.objectToHide.transform;
            MeshRenderer tiles = GameStart.Build.Add<MeshRenderer>("RoofTiles", hider.objectToHide.transform);
            tiles.sharedMaterial = new Material(Shader.Find("Standard"));
            hider.glitchEffectMaterial = new Material(Shader.Find("Glitch"));
            hider.glitchTime = 1f;
            go.SetActive(true);

            Player.position = go.transform.position + Vector3.up;
            Seconds(0.5f);
            // Half a second inside the box: the renderer has switched to the glitch material, and
            // its cutoff is partway (0.3 to 0.7).
            Assert.Equal("Glitch", tiles.sharedMaterial.shader.name);
            Assert.InRange(hider.glitchEffectMaterial.GetFloat("_CutOffValue"), 0.3f, 0.7f);
            Seconds(1f);
            // Past glitchTime, the object is hidden.
            Assert.False(hider.objectToHide.activeSelf);

            Player.position = Corridor()[0].transform.position + Vector3.up;
            Seconds(1f);
            // Once the player leaves the box, the object is shown again and the renderer is back
            // on its standard material.
            Assert.True(hider.objectToHide.activeSelf);
            Assert.Equal("Standard", tiles.sharedMaterial.shader.name);
            Assert.Empty(Host.Exceptions);
        }

        // ---- enemies: spawners ----------------------------------------------------------------------

        [Fact]
        public void ARoomsEnemiesWakeAtItsSpawnPointsOnlyOnceAPlayerWalksIn()
        {
            ToHub(); ToMap();
            LevelTile room = Corridor()[1];
            Seconds(3f);
            // With the player outside the room for 3 seconds, no enemy of the room is awake.
            Assert.Empty(Awake(room.spawner));

            // Each comes out of its spawn point's effect, which grows to its full size meanwhile.
            Player.position = room.transform.position + Vector3.up;
            var woken = new Dictionary<AI_StateController, Vector3>();
            var grown = new List<float>();
            // Up to 400 waits for both enemies to appear, recording where each first showed up.
            for (int i = 0; i < 400 && woken.Count < 2; i++)
            {
                Do("wait 1");
                GameObject effect = room.spawner.aiSpawnPoints.Select(p => p.spawnAnimatorObject).FirstOrDefault(o => o.activeSelf);
                // At most 25 scale samples, taken from the first active spawn effect.
                if (effect && grown.Count < 25) grown.Add(effect.transform.localScale.x);
                foreach (AI_StateController e in Awake(room.spawner).Where(e => !woken.ContainsKey(e))) woken[e] = e.transform.position;
            }
            Assert.Equal(2, woken.Count);
            // The first sample is below 0.1, the last above 0.9, and the samples never shrink,
            // since the sorted sequence must equal the recorded one.
            Assert.True(grown.First() < 0.1f && grown.Last() > 0.9f && grown.SequenceEqual(grown.OrderBy(g => g)));
            Assert.All(woken, e =>
            {
                // Each enemy appeared within 1.5 units of one of the spawner's points and got the
                // room's waypoints.
                Assert.Contains(room.spawner.aiSpawnPoints, p => Vector3.Distance(p.transform.position, e.Value) < 1.5f);
                Assert.Equal(room.wayPointsTransform.GetComponentsInChildren<AI_NavigationPoint>(), e.Key.wayPointList);
            });
            // The spawner's count for its first item has reached 2.
            Assert.Equal(2, room.spawner.spawnedNPC[0].count);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void APrewarmZoneBeforeTheRoomWakesItsEnemies()
        {
            ToHub(); ToMap();
            // Three units short of the room, in the previous tile: inside the spawner's prewarm zone, outside its room.
            LevelTile room = Corridor()[1];
            // The offset from the room's centre toward the start tile is half a tile plus 3. With
            // a TileSize of 30 that is 18 units, 3 past the room's edge.
            Player.position = room.transform.position + (Corridor()[0].transform.position - room.transform.position).normalized * (LevelPrefabs.TileSize / 2f + 3f) + Vector3.up;
            Seconds(1.5f);
            Assert.NotEmpty(Awake(room.spawner));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ALockedSpawnerIgnoresAPlayerWalkingInUntilItIsUnlocked()
        {
            ToHub(); ToMap();
            LevelTile room = Corridor()[1];
            // A locked spawner stays asleep for 3 seconds, even with the player in the room's
            // middle.
            room.spawner.LockSpawn();
            Player.position = room.transform.position + Vector3.up;
            Seconds(3f);
            Assert.Empty(Awake(room.spawner));

            // After unlocking, its enemies are awake within a second.
            room.spawner.UnlockSpawn(false, true, Player);
            Seconds(1f);
            Assert.NotEmpty(Awake(room.spawner));
        }

        [Fact]
        public void NextWaveEndsTheFightAndWakesTheNextGroup()
        {
            ToHub(); ToMap("LocationPhases");
            int wavesEnded = 0, fightsEnded = 0;
            // The counters show how often the wave-ended and fight-ended delegates fire.
            Room.delegateWaveEnded += () => wavesEnded++;
            Room.delegateFightEnded += () => fightsEnded++;
            LevelTile room = Corridor()[1];
            AI_StateController first = EnterRoom(room, 1)[0];
            // The first enemy woken belongs to an item in spawn group 0.
            Assert.Equal(0, room.spawner.spawnedNPC.Single(i => i.poolSpawned.Contains(first)).spawnGroup);

            room.spawner.NextWave();
            // Two waits after NextWave, both messages are shown. They are gone 2.1 seconds later.
            Do("wait 2");
            Assert.True(Controls.uiMessageKillAll.activeSelf && Controls.uiMessageNextLevel.activeSelf);
            Seconds(2.1f);
            Assert.False(Controls.uiMessageKillAll.activeSelf || Controls.uiMessageNextLevel.activeSelf);
            for (int i = 0; i < 400 && Awake(room.spawner).Count < 2; i++) Do("wait 1");
            // Afterwards the awake enemies are one from group 0 and one from group 1.
            Assert.Equal(new[] { 0, 1 }, Awake(room.spawner).Select(e => room.spawner.spawnedNPC.Single(i => i.poolSpawned.Contains(e)).spawnGroup).OrderBy(g => g));
            // Exactly one wave end, and at least one fight end.
            Assert.Equal(1, wavesEnded);
            Assert.True(fightsEnded >= 1);
        }

        [Fact]
        public void AMassDeathKillsEveryAwakeEnemyAndCountsTheKills()
        {
            ToHub(); ToMap();
            LevelTile room = Corridor()[1];
            EnterRoom(room);
            // MassDeath leaves no enemy awake and locks the spawner. The kill count reads "2" at
            // once.
            room.spawner.MassDeath();
            Assert.Empty(Awake(room.spawner));
            Assert.True(room.spawner.spawnLocked);
            Assert.Equal("2", Controls.kills.text);
            Seconds(2.5f);
            // The task stats show the two kills within 2.5 seconds.
            Assert.Contains("Kill: 2/", Show("TaskStats"));
            Assert.Empty(Host.Exceptions);
        }

        // ---- enemies: behaviour ---------------------------------------------------------------------

        [Fact]
        public void AnEnemyWithNobodyInSightPatrolsItsRoomsWaypointsInTurn()
        {
            ToHub(); ToMap();
            AI_StateController enemy = WakeRoom(Corridor()[1])[0];
            var visited = new HashSet<int>();
            // Every wait asserts Patrol, so any change to another state fails at once.
            for (int i = 0; i < 600; i++)
            {
                Do("wait 1");
                Assert.Equal("Patrol", enemy.currentState.name);
                // The waypoint before nextWayPoint is the one just reached; 3 is used when
                // nextWayPoint is 0. Being within 2 units of it records the index being headed to.
                if (Vector3.Distance(enemy.transform.position, enemy.wayPointList[enemy.nextWayPoint == 0 ? 3 : enemy.nextWayPoint - 1].transform.position) < 2f)
                    visited.Add(enemy.nextWayPoint);
            }
            // At least two distinct indices over 600 waits.
            Assert.True(visited.Count >= 2);
            // The move point is the next waypoint's position.
            Assert.Equal(enemy.wayPointList[enemy.nextWayPoint].transform.position, enemy.movePoint);
        }

        [Fact]
        public void AnEnemySeesAPlayerInFrontOfItButNotThroughAWall()
        {
            ToHub(); ToMap();
            AI_StateController enemy = WakeRoom(Corridor()[1])[0];
            Seconds(1f);
            // The wall is built inactive on the Navigation layer and sized 8 by 6 by 0.5.
            var wall = GameStart.Build.Add<BoxCollider>("Wall", null, false);
            wall.gameObject.layer = LayerMask.NameToLayer("Navigation");
            wall.size = new Vector3(8f, 6f, 0.5f);
            wall.gameObject.SetActive(true);
            for (int i = 0; i < 50; i++)
            {
                // Before each wait, the player is 12 units ahead and the wall 6 units ahead,
                // between them and turned like the enemy.
                InFrontOf(enemy, 12f);
                wall.transform.position = enemy.transform.position + enemy.transform.forward * 6f;
                wall.transform.rotation = enemy.transform.rotation;
                Do("wait 1");
            }
            // After 50 waits behind the wall, there is no chase target and the enemy is still in
            // Patrol.
            Assert.Null(enemy.chaseTarget);
            Assert.Equal("Patrol", enemy.currentState.name);

            // Without it, the player in front is seen once no room wall stands between them on the enemy's rounds.
            Object.Destroy(wall.gameObject);
            // Up to 50 waits, keeping the player 12 units ahead, until the player is chosen as the
            // chase target.
            for (int i = 0; i < 50 && enemy.chaseTarget == null; i++)
            {
                InFrontOf(enemy, 12f);
                Do("wait 1");
            }
            Assert.Same(Player, enemy.chaseTarget);
            Assert.NotEqual("Patrol", enemy.currentState.name);
        }

        [Fact]
        public void AnEnemyChasesASeenPlayerUntilItsRifleReachesThem()
        {
            ToHub(); ToMap();
            AI_StateController enemy = WakeRoom(Corridor()[1])[0];
            Seconds(1f);
            // 35 units ahead is seen but out of rifle reach, so after 2 waits the enemy is
            // chasing.
            InFrontOf(enemy, 35f);
            Do("wait 2");
            Assert.Equal("Chase", enemy.currentState.name);
            for (int i = 0; i < 300 && enemy.currentState.name == "Chase"; i++) Do("wait 1");
            // The chase ends in Attack, with the enemy 10 to 21 units from the player.
            Assert.Equal("Attack", enemy.currentState.name);
            Assert.InRange(Vector3.Distance(enemy.transform.position, Player.position), 10f, 21f);
        }

        [Fact]
        public void AnEnemyInRangeShootsThePlayer()
        {
            ToHub(); ToMap();
            AI_StateController enemy = WakeRoom(Corridor()[1])[0];
            Seconds(1f);
            float before = PlayerForm.health + PlayerForm.shields;
            InFrontOf(enemy, 10f);
            // The player is put back in front only for the first 5 waits; after that the enemy has
            // to keep aiming on its own.
            for (int i = 0; i < 150; i++) { Do("wait 1"); if (i < 5) InFrontOf(enemy, 10f); }
            Assert.Equal("Attack", enemy.currentState.name);
            // Health plus shields has dropped, and the rifle's magazine is below its maximum.
            Assert.True(PlayerForm.health + PlayerForm.shields < before);
            Assert.True(enemy.weapons.GetCurrentWeapon().currentAmmoMagazine < enemy.weapons.GetCurrentWeapon().currentAmmoMagazineMax);
        }

        [Fact]
        public void AnEnemyShowsItsLaserTowardThePlayerWhileItAimsWithItsSoundAndHidesItOnceItShoots()
        {
            ToHub(); ToMap();
            AI_StateController enemy = WakeRoom(Corridor()[1])[0];
            Seconds(1f);
            Weapon rifle = enemy.weapons.GetCurrentWeapon();
            InFrontOf(enemy, 10f);
            // Up to 150 waits for the laser quad to show while the enemy aims.
            for (int i = 0; i < 150 && !rifle.laserQuad.activeSelf; i++) { Do("wait 1"); if (i < 5) InFrontOf(enemy, 10f); }
            int magazine = rifle.currentAmmoMagazine;
            Transform laser = rifle.laserQuad.transform;
            Vector3 toPlayer = Flat(Player.position - rifle.laserPoint.position).normalized;
            // The laser's right axis, against the flat direction to the player, has a dot product
            // above 0.99, a bit over 8 degrees at most.
            Assert.True(Vector3.Dot(laser.right, toPlayer) > 0.99f);
            // The laser's x scale times the factor in the assertion must equal 6 to two decimals.
            // Its centre must lie 3 units along its right axis from laserPoint.
            Assert.Equal(6f, laser.localScale.x * 1.311277f, 2);
            Assert.True(Vector3.Distance(rifle.laserPoint.position + laser.right * 3f, laser.position) < 0.01f);
            Assert.True(Playing(rifle, "eventInstance_SniperAim"));
            // One shot uses exactly one round and hides the laser.
            for (int i = 0; i < 50 && rifle.currentAmmoMagazine == magazine; i++) Do("wait 1");
            Assert.Equal(magazine - 1, rifle.currentAmmoMagazine);
            Assert.False(rifle.laserQuad.activeSelf);
        }

        [Fact]
        public void AHitTakesShieldsThenHealthAndAKillPutsTheEnemyAwayCountedByItsSpawner()
        {
            ToHub(); ToMap();
            LevelTile room = Corridor()[1];
            AI_StateController enemy = WakeRoom(room)[0];
            AI_SpawnerItem item = room.spawner.spawnedNPC[0];
            // Damage of the shields plus 10 empties the shields and takes 10 health. With 20
            // shields that is 30 damage, leaving health at healthMax - 10.
            enemy.livingForm.TakeDamage(enemy.livingForm.shields + 10f, PlayerForm);
            Assert.Equal((0f, enemy.livingForm.healthMax - 10f), (enemy.livingForm.shields, enemy.livingForm.health));
            // The hit alarms the enemy and makes the player its chase target.
            Assert.True(enemy.alarmed);
            Assert.Same(Player, enemy.chaseTarget);

            Kill(enemy.livingForm);
            Assert.False(enemy.gameObject.activeSelf);
            // A killed enemy is switched off and put away at y -100.
            Assert.Equal(-100f, enemy.transform.position.y);
            // The spawner item counts one spawned and one left to kill. The generator's total to
            // be spawned drops by one.
            Assert.Equal((1, 1), (item.count, item.countToKill));
            Assert.Equal(2 * (Corridor().Count - 1) - 1, Generator.GetCountOfEnemiesGonnaBeSpawned());
            Assert.Equal("1", Controls.kills.text);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ThePlayersHealthBarShowsWhatIsLeftAndDeadAtNone()
        {
            ToHub(); ToMap();
            AI_UI_Healthbar bars = Controls.player1HealthBars;
            // Damage of the shields plus a quarter of healthMax. With healthMax 100, the text
            // shows "75" and the shields show "0".
            PlayerForm.TakeDamage(PlayerForm.shields + PlayerForm.healthMax / 4f, null);
            // The health bar's width is 150 after losing a quarter of health, and the shields bar
            // has no width.
            Assert.Equal(150f, bars.uiEnemyHealthBar.sizeDelta.x, 3);
            Assert.Equal(0f, bars.uiEnemyShieldsBar.sizeDelta.x, 3);
            Assert.Equal((PlayerForm.healthMax * 0.75f).ToString("F0"), bars.uiTextHealth.text);
            Assert.Equal("0", bars.uiTextShields.text);

            PlayerForm.TakeDamage(PlayerForm.healthMax, null);
            // A hit with no health left shows "DEAD" instead of a number.
            Assert.Equal("DEAD", bars.uiTextHealth.text);
        }

        [Fact]
        public void TheCameraFollowsThePlayerAndTheEnemiesCloseToThem()
        {
            ToHub(); ToMap();
            EnemySpotterCamera spotter = Room.cameraSpotter;
            AI_StateController enemy = WakeRoom(Corridor()[1])[0];
            // With the agent switched off, the enemy stays put while the player stands 2 units
            // behind it.
            enemy.navMeshAgent.enabled = false;
            Player.position = enemy.transform.position - enemy.transform.forward * 2f;
            Seconds(2.1f);
            // The camera's first target is its main target, and the nearby enemy is added to the
            // targets.
            Assert.Same(spotter.mainTarget, spotter.mtargetcam.targets[0]);
            Assert.Contains(enemy.transform, spotter.mtargetcam.targets);

            Player.position = Corridor()[0].transform.position + Vector3.up;
            Seconds(2.1f);
            // Back at the start tile, only the main target is left.
            Assert.Equal(new[] { spotter.mainTarget }, spotter.mtargetcam.targets);
        }

        [Fact]
        public void EveryEnemyStateHasANumberInTheStatesDatabaseAndBack()
        {
            ToHub(); ToMap();
            AI_StatesDataBase db = AI_StatesDataBase.instance;
            foreach (AI_StateController enemy in WakeRoom(Corridor()[1]))
            {
                // GetState maps a state to its index in the states list and back to the same
                // object.
                int id = db.GetState(enemy.currentState);
                Assert.Equal(LevelPrefabs.StatesDatabase.states.IndexOf(enemy.currentState), id);
                Assert.Same(enemy.currentState, db.GetState(id));
            }
            // A state not in the list gives -1. The indices -1 and Count are outside the list and
            // give null.
            Assert.Equal(-1, db.GetState(ScriptableObject.CreateInstance<AI_State>()));
            Assert.Null(db.GetState(-1));
            Assert.Null(db.GetState(LevelPrefabs.StatesDatabase.states.Count));
        }

        [Fact]
        public void ASoldierReloadingTakesACoverCallingItOutAndFightsFromItUntilItNoLongerShieldsIt()
        {
            // The helper leaves one enemy, attacking the player 10 units south of the room's
            // centre.
            AI_StateController enemy = LoneEnemyEngaged(out LevelTile room);
            Assert.Equal("Attack", enemy.currentState.name);

            // One round left in the magazine sets off the reload and the search for cover.
            enemy.weapons.GetCurrentWeapon().currentAmmoMagazine = 1;
            for (int i = 0; i < 200 && !enemy.coverTarget; i++) Do("wait 1");
            AI_NavigationPoint cover = enemy.coverTarget;
            // The cover is a cover-type navigation point among the room's destructables. It is
            // marked as captured by this enemy, and the take-cover sound plays.
            Assert.Contains(cover, room.destructableObjectsTransform.GetComponentsInChildren<AI_NavigationPoint>());
            Assert.Equal(ENavigationPointType.cover, cover.pointType);
            Assert.Same(enemy.gameObject, cover.capturedBy);
            Assert.Equal("TakeCover", enemy.currentState.name);
            Assert.True(Playing(enemy, "eventInstance_TakeCover"));

            for (int i = 0; i < 300 && enemy.currentState.name != "AttackFromCover"; i++) Do("wait 1");
            Assert.Equal("AttackFromCover", enemy.currentState.name);
            // Fighting from the cover means standing within 1 unit of it.
            Assert.True(Vector3.Distance(cover.transform.position, enemy.transform.position) < 1f);

            // Behind the cover's back the player is no longer kept off: the soldier leaves it.
            Player.position = cover.transform.position - cover.transform.forward * 6f + Vector3.up;
            // With the player behind the cover, the enemy gives up the point: no cover target, and
            // the point is free again.
            for (int i = 0; i < 150 && enemy.currentState.name == "AttackFromCover"; i++) Do("wait 1");
            Assert.Null(enemy.coverTarget);
            Assert.Null(cover.capturedBy);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ASoldierWhoseBraveryFallsTakesACoverToShootFrom()
        {
            AI_StateController enemy = LoneEnemyEngaged(out LevelTile room);
            Seconds(1f);
            Assert.Null(enemy.coverTarget);

            enemy.livingForm.shields = 0f;
            // With shields at 0, damage of half its stat bravery. With a stat of 30 that is 15
            // damage; bravery must end at 20 or below while health stays above 15.
            enemy.livingForm.TakeDamage(enemy.enemyStats.bravery / 2f, PlayerForm);
            Assert.True(enemy.bravery <= enemy.enemyStats.bravery * 2f / 3f && enemy.livingForm.health > 15f);
            Do("wait 2");
            // Two waits later, the cover target is among the room's destructables' points.
            Assert.Contains(enemy.coverTarget, room.destructableObjectsTransform.GetComponentsInChildren<AI_NavigationPoint>());
            for (int i = 0; i < 200 && enemy.currentState.name != "AttackFromCover"; i++) Do("wait 1");
            Assert.True(Vector3.Distance(enemy.coverTarget.transform.position, enemy.transform.position) < 1f);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ASoldierTurnsOnANearerPlayerAndChasesATargetThatGotFar()
        {
            AI_StateController enemy = LoneEnemyEngaged(out LevelTile room);
            Assert.Same(Player, enemy.chaseTarget);

            // A party member's character comes nearer than the player: the soldier goes for it.
            var ally = new GameObject("Ally") { tag = "Player" };
            ally.SetActive(false);
            ally.transform.position = enemy.transform.position + enemy.transform.forward * 3f;
            var form = ally.AddComponent<LivingForm>();
            var stats = ally.AddComponent<CharacterStats>();
            stats.livingForm = form;
            stats.isOffline = true;
            ally.SetActive(true);
            form.health = form.healthMax;
            GameRoomManager.instance.AddPlayer(ally, "bob");
            for (int i = 0; i < 50 && enemy.chaseTarget != ally.transform; i++) Do("wait 1");
            Assert.Same(ally.transform, enemy.chaseTarget);

            // It walks off, over 40 units away: the soldier chases it.
            ally.transform.position = enemy.transform.position + enemy.transform.forward * 45f;
            for (int i = 0; i < 50 && enemy.currentState.name != "Chase"; i++) Do("wait 1");
            Assert.Equal("Chase", enemy.currentState.name);
            Assert.Same(ally.transform, enemy.chaseTarget);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ABadlyHurtSoldierRunsFromThePlayerNoFurtherThanTheLevelsFloorAndComesBackWithATenthOfItsHealthAtMost()
        {
            AI_StateController enemy = LoneEnemyEngaged(out LevelTile room);
            float stats = enemy.enemyStats.health;
            // The level floor is the bounds of the first BoxCollider under the generator.
            Bounds floor = Generator.GetComponentInChildren<BoxCollider>().bounds;
            // Its run may take it into the next room, whose burning floor or mine would end it there.
            foreach (Transform hazard in Object.FindObjectsOfType<Transform>().Where(t => t.name == "BurningFloor" || t.name == "Mine").ToArray()) hazard.gameObject.SetActive(false);

            // Takes all but 5 health. Two waits later the enemy is running away.
            enemy.livingForm.TakeDamage(enemy.livingForm.shields + enemy.livingForm.health - 5f, PlayerForm);
            Do("wait 2");
            Assert.Equal("RunAway", enemy.currentState.name);
            float from = Vector3.Distance(enemy.transform.position, Player.position);
            Seconds(2f);
            // Within 2 seconds it is more than 10 units farther from the player than when the run
            // began.
            Assert.True(Vector3.Distance(enemy.transform.position, Player.position) > from + 10f);

            // Up to 1500 waits while it runs; each one checks its position on x and z against the
            // floor's bounds.
            for (int i = 0; i < 1500 && enemy.currentState.name == "RunAway"; i++)
            {
                Do("wait 1");
                Vector3 at = enemy.transform.position;
                Assert.True(at.x >= floor.min.x && at.x <= floor.max.x && at.z >= floor.min.z && at.z <= floor.max.z);
            }
            Seconds(1f);
            Assert.NotEqual("RunAway", enemy.currentState.name);
            // Cornered, it took back health up to a tenth of it and no more: a rifle's hit kills it.
            Assert.Equal(10f, enemy.livingForm.health);
            Assert.Equal(stats, enemy.enemyStats.health);
            // 12 damage then brings health to 0.
            enemy.livingForm.TakeDamage(12f, PlayerForm);
            Assert.Equal(0f, enemy.livingForm.health);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ASoldierShootsTheExplosiveBarrelNextToItsTarget()
        {
            AI_StateController enemy = LoneEnemyEngaged(out LevelTile room);
            Do("wait 2");
            Assert.Same(Player, enemy.chaseTarget);

            // The first destructable that explodes. The player stands 1.5 units to its left, 1
            // unit up.
            DestructableObject barrel = room.destructableObjectsTransform.GetComponentsInChildren<DestructableObject>().First(d => d.isExplosion);
            Player.position = barrel.transform.position + Vector3.left * 1.5f + Vector3.up;
            for (int i = 0; i < 100 && enemy.chaseTarget != barrel.transform; i++) Do("wait 1");
            // The target switches to the barrel, with the barrel's own LivingForm as the target
            // form.
            Assert.Same(barrel.transform, enemy.chaseTarget);
            Assert.Same(barrel.livingForm, enemy.chaseTargetLivingForm);
            // Up to 1000 waits for the barrel to be destroyed.
            for (int i = 0; i < 1000 && !barrel.destroyed; i++) Do("wait 1");
            Assert.True(barrel.destroyed);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void WhenThePlayerDiesTheEnemiesFightingItGoBackToTheirRoundsAndKeepGoing()
        {
            AI_StateController enemy = LoneEnemyEngaged(out LevelTile room);
            Assert.Equal("Attack", enemy.currentState.name);
            // Two hits, each larger than shields plus health. Afterwards health must read 0.
            PlayerForm.TakeDamage(PlayerForm.shields + PlayerForm.health + 1f, null);
            PlayerForm.TakeDamage(PlayerForm.shields + PlayerForm.health + 1f, null);
            Assert.Equal(0f, PlayerForm.health);
            Seconds(1f);
            // A second later the enemy is patrolling with no chase target, and it moves during the
            // next 3 seconds.
            Assert.Equal("Patrol", enemy.currentState.name);
            Assert.Null(enemy.chaseTarget);
            Vector3 stood = enemy.transform.position;
            Seconds(3f);
            Assert.NotEqual(stood, enemy.transform.position);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AnEnemyShowsItsHealthBarOnceHurtAndFallsAsARagdollThatSpillsBlood()
        {
            AI_StateController enemy = LoneEnemyEngaged(out LevelTile room);
            LivingFormUI bar = enemy.livingForm.uiStats;
            enemy.livingForm.TakeDamage(enemy.livingForm.shields + enemy.livingForm.healthMax / 2f, PlayerForm);
            Assert.True(bar.gameObject.activeInHierarchy);
            // The enemy's health bar is shown after the hit, and its text is half of healthMax,
            // rounded to whole units.
            Assert.Equal(bar.healthShieldsBar.uiTextHealth.text, (enemy.livingForm.healthMax / 2f).ToString("F0"));

            // The player's shot kills it: its ragdoll stands where it fell.
            enemy.navMeshAgent.enabled = false;
            // With the agent off and 1 health left, any hit kills it where it stands.
            enemy.livingForm.health = 1f;
            Vector3 fell = enemy.transform.position;
            InFrontOf(enemy, 6f);
            Aim(fell + Vector3.up);
            // Holds fire, aimed at the enemy's chest height, until health reaches 0 (up to 100
            // waits), then releases.
            Do("wait 5", "hold Fire1");
            for (int i = 0; i < 100 && enemy.livingForm.health > 0f; i++) Do("wait 1");
            Do("release Fire1");
            // The ragdoll under the spawner nearest the fall spot must stand within 0.01 of it on
            // x and z.
            RagdollController ragdoll = room.spawner.GetComponentsInChildren<RagdollController>().OrderBy(r => Vector3.Distance(r.transform.position, fell)).First();
            Assert.True(Vector3.Distance(Flat(fell), Flat(ragdoll.transform.position)) < 0.01f);
            Seconds(1f);
            // A second later, some active blood splatter lies at y -0.05.
            Assert.Contains(ProjectilesPoolManager.instance.projectileBloodSplatterPools.SelectMany(p => p.instances), d => d.activeSelf && Mathf.Abs(d.transform.position.y + 0.05f) < 0.01f);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AJoiningPlayersEnemiesHaveTheHealthAndShieldsTheMasterSentAsShares()
        {
            ToHub(); ToMap();
            AI_StateController enemy = WakeRoom(Corridor()[1])[0];
            AI_Spawner spawner = enemy.m_AI_Spawner;
            // The enemy's index across all of the spawner's pools, flattened in order. It is sent
            // as a byte, so the RPC names it by that position.
            int id = spawner.spawnedNPC.SelectMany(i => i.poolSpawned).ToList().IndexOf(enemy);
            // Each array holds one entry for that enemy. The 0.5 and 0.25 are the health and
            // shield shares, as the asserts below show.
            spawner.AI_SpawnerSyncFullDataInitial_RPC(new[] { enemy.transform.position }, new[] { enemy.transform.rotation }, new[] { true }, new[] { 0 }, new[] { 0 },
                new[] { enemy.movePoint }, new[] { AI_StatesDataBase.instance.GetState(enemy.currentState) }, new[] { 0.5f }, new[] { 0.25f }, new[] { false },
                new[] { Vector3.zero }, new[] { enemy.transform.position }, new short[] { 100 }, new byte[] { 0 }, new[] { (byte)id });
            // The enemy's health is half its healthMax and its shields a quarter of shieldsMax.
            Assert.Equal(enemy.livingForm.healthMax / 2f, enemy.livingForm.health, 3);
            Assert.Equal(enemy.livingForm.shieldsMax / 4f, enemy.livingForm.shields, 3);
        }

        [Fact]
        public void TheMarksmanMovesWhenShotAtHidesWhileReloadingAndStepsBackFromAClosePlayer()
        {
            ToHub(); ToMap("LocationSurvive");
            LevelTile room = Corridor()[1];
            List<AI_StateController> enemies = WakeRoom(room);
            AI_StateController marksman = Kind(enemies, EnemyPrefabs.Marksman);
            // The swordsman is killed so that only the marksman fights.
            Kill(Kind(enemies, EnemyPrefabs.Swordsman).livingForm);
            Engage(marksman, room.transform.position + new Vector3(0f, 1f, -10f), "MarksmanAttack");
            Assert.Equal("MarksmanAttack", marksman.currentState.name);

            // Shot at in the middle of the room, clear of its props, it moves to another spot from which it still sees the player.
            marksman.navMeshAgent.Warp(room.transform.position + new Vector3(0f, 0f, -2f));
            Player.position = room.transform.position + new Vector3(0f, 1f, -10f);
            Aim(marksman.transform.position);
            // One tap of fire at the marksman, which is in the middle of the room, makes it
            // relocate; redislocateDone records this.
            Do("wait 5", "key Fire1");
            for (int i = 0; i < 50 && marksman.currentState.name != "Relocate"; i++) Do("wait 1");
            Assert.True(marksman.redislocateDone);
            for (int i = 0; i < 300 && marksman.currentState.name == "Relocate"; i++) Do("wait 1");
            // After the move it is back in MarksmanAttack.
            Assert.Equal("MarksmanAttack", marksman.currentState.name);

            // Reloading four away from the room's hideout, with the player farther before it, it hides there.
            AI_NavigationPoint hideout = room.destructableObjectsTransform.GetComponentsInChildren<AI_NavigationPoint>().Single(p => p.pointType == ENavigationPointType.hideout);
            // 4 units to the hideout's right, with the player 15 units in front of the hideout.
            marksman.navMeshAgent.Warp(hideout.transform.position + hideout.transform.right * 4f);
            Player.position = hideout.transform.position + hideout.transform.forward * 15f + Vector3.up;
            marksman.weapons.GetCurrentWeapon().currentAmmoMagazine = 1;
            for (int i = 0; i < 200 && !marksman.coverTarget; i++) Do("wait 1");
            // On its last round it picks the room's only hideout and hides there.
            Assert.Same(hideout, marksman.coverTarget);
            Assert.Equal("Hide", marksman.currentState.name);
            for (int i = 0; i < 300 && marksman.currentState.name == "Hide"; i++) Do("wait 1");
            Seconds(3f);

            // A player coming within six makes it step back.
            InFrontOf(marksman, 4f);
            for (int i = 0; i < 50 && marksman.currentState.name != "Relocate"; i++) Do("wait 1");
            Assert.Equal("Relocate", marksman.currentState.name);
            for (int i = 0; i < 150 && marksman.currentState.name == "Relocate"; i++) Do("wait 1");
            // After stepping back, it stands more than 6 units from the player on x and z.
            Assert.True(Vector3.Distance(Flat(marksman.transform.position), Flat(Player.position)) > 6f);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheSwordsmanCutsAClosePlayerWithItsBladeSparingTheMarksmanBesideAndShootsAFarOne()
        {
            ToHub(); ToMap("LocationSurvive");
            LevelTile room = Corridor()[1];
            List<AI_StateController> enemies = WakeRoom(room);
            AI_StateController swordsman = Kind(enemies, EnemyPrefabs.Swordsman);
            // The marksman, its gun empty and its agent off, stands by the player within the blade's reach;
            // the room's barrels, burning floor and mine, which would hurt it too, are out of the way.
            foreach (string prop in new[] { "Destructables", "BurningFloor", "Mine" }) room.transform.Find(prop).gameObject.SetActive(false);
            AI_StateController marksman = Kind(enemies, EnemyPrefabs.Marksman);
            marksman.navMeshAgent.enabled = false;
            // Both the magazine and the reserve ammo are emptied, so the marksman cannot shoot
            // during the swordsman's swing.
            marksman.weapons.GetCurrentWeapon().currentAmmoMagazine = marksman.weapons.GetCurrentWeapon().currentAmmo = 0;
            Engage(swordsman, room.transform.position + new Vector3(0f, 1f, -10f), "SwordsmanAttack");
            // The swordsman starts with its rifle.
            Assert.Equal(EBaseWeaponStatsWeaponType.rifle, swordsman.GetCurrentWeaponType());

            InFrontOf(swordsman, 4f);
            float before = PlayerForm.health + PlayerForm.shields;
            // With the player 4 units ahead, the swordsman switches to melee within 100 waits.
            for (int i = 0; i < 100 && swordsman.GetCurrentWeaponType() != EBaseWeaponStatsWeaponType.melee; i++) Do("wait 1");
            Assert.Equal(EBaseWeaponStatsWeaponType.melee, swordsman.GetCurrentWeaponType());
            float unhurt = marksman.livingForm.health + marksman.livingForm.shields;
            for (int i = 0; i < 200 && PlayerForm.health + PlayerForm.shields >= before; i++)
            {
                Do("wait 1");
                // Before each wait, the player is 1.5 units ahead and the marksman 1.3 ahead and
                // 0.8 to the side.
                InFrontOf(swordsman, 1.5f);
                marksman.transform.position = swordsman.transform.position + swordsman.transform.forward * 1.3f + swordsman.transform.right * 0.8f;
            }
            Assert.True(PlayerForm.health + PlayerForm.shields < before);
            Do("wait 25"); // the swing's end
            // After the swing, the marksman's health plus shields is unchanged.
            Assert.Equal(unhurt, marksman.livingForm.health + marksman.livingForm.shields);
            Kill(marksman.livingForm);

            InFrontOf(swordsman, 15f);
            // Back at 15 units, the swordsman goes back to its rifle.
            for (int i = 0; i < 100 && swordsman.GetCurrentWeaponType() != EBaseWeaponStatsWeaponType.rifle; i++) Do("wait 1");
            Assert.Equal(EBaseWeaponStatsWeaponType.rifle, swordsman.GetCurrentWeaponType());

            // A player over 25 units off is chased.
            InFrontOf(swordsman, 30f);
            // At 30 units it switches to its chase state.
            for (int i = 0; i < 50 && swordsman.currentState.name != "SwordsmanChase"; i++) Do("wait 1");
            Assert.Equal("SwordsmanChase", swordsman.currentState.name);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AGuardThatSeesAPlayerRunsToTheRoomsAlarmConsoleWhoseAlarmRousesTheRoom()
        {
            ToHub(); ToMap("LocationTargets");
            LevelTile room = Corridor()[1];
            List<AI_StateController> enemies = WakeRoom(room);
            AI_StateController guard = Kind(enemies, EnemyPrefabs.Guard);
            AI_AlertConsole console = room.GetComponentInChildren<AI_AlertConsole>();
            Assert.False(console.isAlerted);

            // The player is put 10 units in front of the guard before each wait, until it runs for
            // a console.
            for (int i = 0; i < 200 && guard.currentState.name != "RunToConsole"; i++) { InFrontOf(guard, 10f); Do("wait 1"); }
            Assert.Equal("RunToConsole", guard.currentState.name);
            AI_NavigationPoint point = guard.chaseTargetPoint;
            // The console that counts is the one behind the navigation point the guard is running
            // to, which may differ from the first one found in the room.
            console = point.alertConsole;
            // The player goes to the tile farthest from the room so the guard is not drawn back
            // into the fight.
            Player.position = AllTiles().OrderByDescending(t => Vector3.Distance(t.transform.position, room.transform.position)).First().transform.position + Vector3.up;
            for (int i = 0; i < 400 && !console.isAlerted; i++) Do("wait 1");
            // The console turns alerted and shows its active-state object.
            Assert.True(console.isAlerted && console.transformToShowInActiveState.gameObject.activeSelf);
            Do("wait 2");
            // After using the console, the guard leaves the console states and frees the point.
            Assert.DoesNotContain(guard.currentState.name, new[] { "RunToConsole", "UseConsole" });
            Assert.Null(point.capturedBy);
            // (A stealthy enemy is on no layer the console looks at.)
            foreach (AI_StateController e in enemies) e.alarmed = false;
            Seconds(2.1f);
            // After the reset, the alarm raises every enemy that is not in stealth again within
            // 2.1 seconds.
            Assert.All(enemies.Where(e => !e.stealthIsActive), e => Assert.True(e.alarmed));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheStalkerTurnsStealthyOnItsRoundsAndShowsItselfAgainWhileItAttacks()
        {
            ToHub(); ToMap("LocationTargets");
            AI_StateController stalker = Kind(WakeRoom(Corridor()[1]), EnemyPrefabs.Stalker);
            Renderer skin = stalker.stealthObjectRenderers[0];
            Do("wait 2");
            // Two waits into its rounds, the stalker is in stealth, wearing a Stealth material and
            // on layer 11.
            Assert.True(stalker.stealthIsActive);
            // Outlining the targeted stalker takes its own copy of the material on (renderer.materials).
            Assert.StartsWith("Stealth", skin.sharedMaterial.name);
            Assert.Equal(11, stalker.gameObject.layer);

            // The player is kept 10 units in front for the first 50 waits, until the stalker drops
            // stealth.
            for (int i = 0; i < 300 && stalker.stealthIsActive; i++) { Do("wait 1"); if (i < 50) InFrontOf(stalker, 10f); }
            Assert.False(stalker.stealthIsActive);
            Assert.DoesNotContain("Stealth", skin.sharedMaterial.name);
            // While attacking, it is visible, with its original material and on the AttackableNPC
            // layer.
            Assert.Equal(LayerMask.NameToLayer("AttackableNPC"), stalker.gameObject.layer);
            Assert.Equal("StalkerAttack", stalker.currentState.name);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AJumperDropsInFromItsRoomsJumpInPointThenLandsAndGoesOnPatrol()
        {
            ToHub(); ToMap("LocationDataSteal");
            LevelTile room = Corridor()[1];
            // Only one enemy is woken for this jumper room.
            AI_StateController jumper = WakeRoom(room, 1)[0];
            Do("wait 2");
            Assert.Equal("JumpIn", jumper.currentState.name);
            // The drop starts above the spawn point at JumpInPointIndex, within 1.5 units on x and
            // z.
            Assert.True(Vector3.Distance(Flat(room.spawner.aiSpawnPoints[LevelPrefabs.JumpInPointIndex].transform.position), Flat(jumper.transform.position)) < 1.5f);
            Assert.True(jumper.animator.GetBool("FreeFly"));
            // While falling, the jumper is in FreeFly on layer 0, with its animator lifted 5 to 15
            // units.
            Assert.Equal(0, jumper.gameObject.layer);
            Assert.InRange(jumper.animator.transform.localPosition.y, 5f, 15f);

            Seconds(1.2f);
            // 1.2 seconds later it has landed: FreeFly is off, the animator is back at its local
            // origin and the layer is AttackableNPC.
            Assert.False(jumper.animator.GetBool("FreeFly"));
            Assert.Equal(Vector3.zero, jumper.animator.transform.localPosition);
            Assert.Equal(LayerMask.NameToLayer("AttackableNPC"), jumper.gameObject.layer);
            Seconds(1.2f);
            // After another 1.2 seconds it is patrolling.
            Assert.Equal("Patrol", jumper.currentState.name);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AnEnemyWearsItsColoursAndIsOutlinedWhileMarked()
        {
            ToHub(); ToMap();
            AI_StateController enemy = WakeRoom(Corridor()[1])[0];
            AI_Colors colors = enemy.GetComponent<AI_Colors>();
            Material skin = colors.rend[0].sharedMaterial;
            // The first renderer's shared material carries color1.
            Assert.Equal(colors.color1, skin.GetColor("_Color"));
            enemy.ShowOutline(true);
            // The outline width is set while marked and reset to 0 afterwards.
            Assert.Equal(colors.outlineWidth, skin.GetFloat("_Outline"));
            enemy.ShowOutline(false);
            Assert.Equal(0f, skin.GetFloat("_Outline"));
        }

        // ---- helpers -------------------------------------------------------------------------------

        static GameRoomManager Room { get { return GameRoomManager.instance; } }
        /// <summary>
        /// These properties read the singleton on every access, so they follow a reload or a scene
        /// change.
        /// </summary>
        static LevelGenerator Generator { get { return GameRoomManager.instance.levelGenerator; } }
        static GameRoomControlsManager Controls { get { return GameRoomManager.instance.gameRoomControlsManager; } }
        static Transform Player { get { return GameRoomManager.instance.localPlayerObject.transform; } }
        static LivingForm PlayerForm { get { return GameRoomManager.instance.localPlayerLivingForm; } }

        /// <summary>
        /// Rounds the time up to whole steps. With a step of 0.25, 1.1 seconds becomes 5 waits.
        /// </summary>
        static void Seconds(float seconds) { Do("wait " + Mathf.CeilToInt(seconds / Time.Step)); }

        /// <summary>The corridor's tiles in walking order: the start tile, then the rooms.</summary>
        static List<LevelTile> Corridor() { return AllTiles().Where(t => t.tileIndex >= 0).OrderBy(t => t.tileIndex).ToList(); }

        /// <summary>
        /// World x and z divided by tileSize and rounded. With tileSize 30, a tile at (60.2, 0,
        /// 29.9) lies in cell (2, 1).
        /// </summary>
        static (int x, int y) Cell(LevelTile t)
        {
            return (Mathf.RoundToInt(t.transform.position.x / Generator.tileSize), Mathf.RoundToInt(t.transform.position.z / Generator.tileSize));
        }

        static bool InCorridor(int x, int y)
        {
            LevelGenerator g = Generator;
            // Bounds are checked before indexing. An empty cell converts to false, and bridges
            // (negative tileIndex) do not count.
            return x >= 0 && y >= 0 && x < g.levelSize && y < g.levelSize && g.levelTiles[x][y] && g.levelTiles[x][y].tileIndex >= 0;
        }

        /// <summary>An empty corridor place of the generator's own, as its walk makes it.</summary>
        static void Placeholder(LevelGenerator g, int x, int y)
        {
            // The empty tile prefab stands in a cell as a corridor place. Its tileIndex is
            // whatever the prefab has.
            g.levelTiles[x][y] = Object.Instantiate(g.tilePrefabEmpty, g.transform).GetComponent<LevelTile>();
            g.levelTiles[x][y].transform.position = new Vector3(x * g.tileSize, 0f, y * g.tileSize);
        }

        /// <summary>The door in the first slot of the tile's side that faces the neighbour.</summary>
        static LevelDoor DoorToward(LevelTile tile, LevelTile neighbour)
        {
            Vector3 d = neighbour.transform.position - tile.transform.position;
            // z is checked before x: a neighbour further up picks the top slot, then down, then
            // left, else right. A neighbour at the same position gets the right slot.
            Vector3 slot = d.z > 0 ? tile.slotPosition_top1 : d.z < 0 ? tile.slotPosition_bottom1 : d.x < 0 ? tile.slotPosition_left1 : tile.slotPosition_right1;
            // Single throws unless exactly one door, inactive ones included, is within 0.01 of the
            // slot.
            return tile.GetComponentsInChildren<LevelDoor>(true).Single(door => Vector3.Distance(door.transform.position, tile.transform.position + slot) < 0.01f);
        }

        /// <summary>
        /// Open requires the opened object to be active and the closed object to be inactive; any
        /// other mix counts as shut.
        /// </summary>
        static bool IsOpen(LevelDoor door) { return door.openedState.gameObject.activeSelf && !door.closedState.gameObject.activeSelf; }

        /// <summary>The player walks into the room and waits until its spawner has woken its enemies.</summary>
        static List<AI_StateController> EnterRoom(LevelTile room, int count = 2)
        {
            // The player stands 1 unit above the room's centre.
            Player.position = room.transform.position + Vector3.up;
            for (int i = 0; i < 300 && Awake(room.spawner).Count < count; i++) Do("wait 1");
            // The count must match exactly, so waking more enemies than asked for also fails.
            Assert.Equal(count, Awake(room.spawner).Count);
            return Awake(room.spawner);
        }

        static List<AI_StateController> Awake(AI_Spawner spawner)
        {
            // Every item's pool of the spawner, keeping only enemies active in the hierarchy.
            return spawner.spawnedNPC.SelectMany(i => i.poolSpawned).Where(e => e.gameObject.activeInHierarchy).ToList();
        }

        /// <summary>A hit that empties shields and health, as a player's shot does.</summary>
        static void Kill(LivingForm form) { form.TakeDamage(form.health + form.shields + 1f, PlayerForm); }

        /// <summary>The header of the level's results once they show, else null.</summary>
        static string Result()
        {
            RoomResultInterface results = PhotonGameManager.instance.roomResultInterface;
            // The header text counts only while the results panel is active in the hierarchy.
            return results.gameObject.activeInHierarchy ? results.resultHeaderText.text : null;
        }

        static string AwaitResult(float seconds)
        {
            // Polls one wait at a time for up to seconds / Time.Step waits. It returns null if no
            // result has shown by then.
            for (int i = 0; i < seconds / Time.Step && Result() == null; i++) Do("wait 1");
            return Result();
        }

        /// <summary>Unlocks the room's spawner while the player stands far off, out of the enemies' sight, and waits until they are up.</summary>
        static List<AI_StateController> WakeRoom(LevelTile room, int count = 2)
        {
            // The tile farthest from the room keeps the player out of its enemies' sight while
            // they wake.
            LevelTile far = AllTiles().OrderByDescending(t => Vector3.Distance(t.transform.position, room.transform.position)).First();
            Player.position = far.transform.position + Vector3.up;
            room.spawner.UnlockSpawn();
            for (int i = 0; i < 300 && Awake(room.spawner).Count < count; i++) Do("wait 1");
            // As in EnterRoom, the exact count is required.
            Assert.Equal(count, Awake(room.spawner).Count);
            return Awake(room.spawner);
        }

        /// <summary>Puts the player the given distance ahead of the enemy's eyes, on the ground.</summary>
        static void InFrontOf(AI_StateController enemy, float distance)
        {
            Vector3 ahead = enemy.transform.position + enemy.transform.forward * distance;
            // Keeps the player's own height and moves only x and z, along the enemy's facing.
            Player.position = new Vector3(ahead.x, Player.position.y, ahead.z);
        }

        static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0f, v.z); }

        /// <summary>The awake enemy of that kind among those given.</summary>
        static AI_StateController Kind(List<AI_StateController> enemies, GameObject kind)
        {
            // Single throws if the enemy lies in no pool or in more than one; First throws if no
            // enemy of that kind is given.
            return enemies.First(e => e.m_AI_Spawner.spawnedNPC.Single(i => i.poolSpawned.Contains(e)).prefabToSpawn == kind);
        }


        /// <summary>The player stands at the place and grazes the enemy with a shot, which turns it on them; then waits until it attacks.</summary>
        /// <summary>From a fresh start: the corridor's first room woken with one of its two enemies left, engaging the player 10 units south of the room's middle.</summary>
        static AI_StateController LoneEnemyEngaged(out LevelTile room)
        {
            ToHub(); ToMap();
            room = Corridor()[1];
            List<AI_StateController> enemies = WakeRoom(room);
            // The second enemy is killed, so only the first is left to engage.
            Kill(enemies[1].livingForm);
            // The engaging spot is 10 units south of the room's centre and 1 unit up.
            Engage(enemies[0], room.transform.position + new Vector3(0f, 1f, -10f));
            return enemies[0];
        }

        static void Engage(AI_StateController enemy, Vector3 at, string attack = "Attack")
        {
            Player.position = at;
            // A 1-point hit from the player turns the enemy on them.
            enemy.livingForm.TakeDamage(1f, PlayerForm);
            // Waits up to 200 steps for the given attack state without asserting; callers check
            // the state afterwards.
            for (int i = 0; i < 200 && enemy.currentState.name != attack; i++) Do("wait 1");
        }
    }
}
