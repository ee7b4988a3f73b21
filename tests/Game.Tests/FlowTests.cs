/*
 * End-to-end tests that drive the game through its scenes with text commands (click, type, key,
 * axis, wait), using the static Play helpers. The hub flow has a player register, land in the hub
 * inside a network room, open a generated map, fight through every spawner's enemies with a
 * scripted walk-and-shoot loop until the result panel shows a win, and return to the hub. The
 * remaining tests replay a fixed input sequence and check the HUD ammo count, and play the offline
 * demo through to the login screen and then a registration. Every test ends by requiring that the
 * host recorded no exceptions.
 */
using System.Linq;
using dalvinia;
using GameStart;
using UnityEngine;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    /// <summary>The game's main flow, from the start's scenes, played through the console device.</summary>
    public class FlowTests
    {
        [Fact]
        public void APlayerRegistersPlaysAGeneratedLevelToItsEndAndComesBackToTheHub()
        {
            Start();
            // Registration goes through the same UI controls a player would use. The trailing wait
            // gives the hub scene and the network room time to come up before the asserts.
            Do("click ShowRegistration", "type RegisterName alice", "type RegisterEmail alice@example.com", "type RegisterPassword secret123", "click Register", "wait 200");
            Assert.Equal(HubScene.Name, ActiveScene);
            Assert.Equal("alice", PlayFabTesting.instance.playerName);
            Assert.StartsWith("alice", PhotonNetwork.room.Name);
            Assert.NotNull(PhotonGameManager.instance.partyManager);
            Assert.False(PhotonGameManager.instance.connectingUIManager.gameObject.activeSelf);

            Do("click ShowMap", "click Location01", "click StartMap", "wait 600");
            Assert.Equal(MapScene.Name, ActiveScene);
            GameRoomManager room = GameRoomManager.instance;
            Transform player = room.localPlayerObject.transform;
            LevelTile start = AllTiles().Single(t => t.idInArrays == 777);
            // The player must spawn within 15 units, in both x and z, of the start tile.
            Assert.True(Mathf.Abs(player.position.x - start.transform.position.x) < 15f && Mathf.Abs(player.position.z - start.transform.position.z) < 15f);
            AI_Spawner[] spawners = Object.FindObjectsOfType<AI_Spawner>();
            Assert.NotEmpty(spawners);
            // Every spawner's first pool must already hold spawned enemies when the map opens.
            Assert.All(spawners, s => Assert.NotEmpty(s.spawnedNPC[0].poolSpawned));
            Assert.Contains("Kill: 0/", Show("TaskStats"));

            // The player walks into each room in turn, up to what it finds there, and shoots it, its
            // health and its rifle's reserve kept up (as the level's pick-ups would) so that the walk
            // lasts to the level's end. A soldier that runs off badly hurt comes back to be finished.
            RoomResultInterface results = PhotonGameManager.instance.roomResultInterface;
            Weapon rifle = room.localPlayerCharacterWeapons.GetMainHandWeapon();
            // Rooms are ordered by tile index so that, with no enemy in sight, the walk heads for
            // the earliest room that still has kills outstanding.
            AI_Spawner[] rooms = spawners.OrderBy(s => s.levelTile.tileIndex).ToArray();
            // The step cap bounds the loop if the level never ends. The assert after the loop then
            // fails rather than hangs.
            for (int step = 0; step < 1500 && !results.gameObject.activeInHierarchy; step++)
            {
                room.localPlayerLivingForm.health = room.localPlayerLivingForm.healthMax;
                rifle.currentAmmo = rifle.currentAmmoMax;
                // The target is the nearest enemy that is active and still has health. Inactive
                // pool entries and corpses are skipped.
                AI_StateController enemy = spawners.SelectMany(s => s.spawnedNPC[0].poolSpawned)
                    .Where(e => e.gameObject.activeInHierarchy && e.livingForm.health > 0f)
                    .OrderBy(e => Vector3.Distance(e.transform.position, player.position)).FirstOrDefault();
                if (enemy == null)
                    WalkTo((rooms.FirstOrDefault(s => s.spawnedNPC[0].countToKill > 0) ?? rooms.Last()).transform.position, 2f);
                else
                {
                    Vector3 away = player.position - enemy.transform.position;
                    // Height is ignored so that only ground distance decides the 3 to 7 unit
                    // firing band.
                    away.y = 0f;
                    // If the enemy is farther than 7 units, the player closes in to 7. If it is
                    // nearer than 3, the player steps to a point 5 units beyond the enemy on the
                    // player's own side, away from it.
                    if (away.magnitude > 7f) WalkTo(enemy.transform.position, 7f);
                    else if (away.magnitude < 3f) WalkTo(enemy.transform.position + away.normalized * 5f); // too close to shoot it
                    Aim(enemy.transform.position);
                    Do("key Fire1");
                }
                Do("wait 5");
            }
            // The loop can also end by running out of steps, so this checks that it stopped
            // because the result panel appeared.
            Assert.True(results.gameObject.activeInHierarchy);
            Assert.Equal("U WIN", results.resultHeaderText.text);

            Do("wait 300");
            Assert.Equal(HubScene.Name, ActiveScene);
            Assert.True(PhotonNetwork.inRoom);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheReadmesExampleWalksToTheFirstRoomsEastBarrelAndFiresAtWhatTheAimPicksThere()
        {
            ToHub();
            // This is a fixed input replay: walk diagonally, then sidestep, stop, aim via mouse
            // axes, and fire once.
            Do("click ShowMap", "click Location01", "click StartMap", "wait 600",
                "axis Horizontal -1", "axis Vertical 1", "wait 280", "axis Horizontal 1", "wait 40", "axis Horizontal 0", "axis Vertical 0",
                "axis MouseX 640", "axis MouseY 719", "wait 100", "key Fire1", "wait 50");
            // One Fire1 press is expected to leave 29 rounds in the magazine.
            Assert.Contains("AmmoMagazine: 29", Show("HudCanvas"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheDemoLevelIsPlayedOfflineWithoutAnAccountAndWhenWonGoesBackToTheLoginScreenWhereAPlayerCanRegister()
        {
            Start();
            Do("click PlayDemo", "wait 200");
            Assert.Equal(DemoScene.Name, ActiveScene);
            Assert.False(PhotonNetwork.connected);
            LevelGenerator level = GameRoomManager.instance.levelGenerator;
            Assert.True(level.isOffline && level.readyForPlacement);
            LevelTile start = AllTiles().Single(t => t.tileIndex == 0);
            Transform player = GameRoomManager.instance.localPlayerObject.transform;
            // In the demo the player is expected within 2 units of tile 0's spawn point, and
            // walking forward for 50 must carry them more than 3 units along z.
            Assert.True(Vector3.Distance(start.playerSpawnTransform.position, player.position) < 2f);
            Assert.Equal("", Show("DemoLoader"));
            Assert.Contains("TaskText: Survive: 2", Show("TaskStats"));
            Do("axis Vertical 1", "wait 50", "axis Vertical 0");
            Assert.True(player.position.z - start.transform.position.z > 3f);

            // Its rules hold out for their time, then DemoLevelSet's win takes the player back to the menu.
            Object.FindObjectOfType<RoomRulesSurviveTask>().surviveTimer = 1f;
            // Shortening the survive timer lets the demo's win come within this wait.
            Do("wait 150");
            Assert.Equal(LoginScene.Name, ActiveScene);
            // A destroyed Unity object compares false, so this checks the network manager is gone
            // after returning to the login screen.
            Assert.False(PhotonGameManager.instance);
            Do("click ShowRegistration", "type RegisterName alice", "type RegisterEmail alice@example.com", "type RegisterPassword secret123", "click Register", "wait 200");
            Assert.Equal(HubScene.Name, ActiveScene);
            Assert.StartsWith("alice", PhotonNetwork.room.Name);
            Assert.Empty(Host.Exceptions);
        }
    }
}
