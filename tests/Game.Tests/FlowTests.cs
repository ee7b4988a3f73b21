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
            LevelTile start = room.levelGenerator.levelTiles.SelectMany(column => column).Single(t => t != null && t.idInArrays == 777);
            Assert.True(Mathf.Abs(player.position.x - start.transform.position.x) < 15f && Mathf.Abs(player.position.z - start.transform.position.z) < 15f);
            AI_Spawner[] spawners = Object.FindObjectsOfType<AI_Spawner>();
            Assert.NotEmpty(spawners);
            Assert.All(spawners, s => Assert.NotEmpty(s.spawnedNPC[0].poolSpawned));
            Assert.Contains("Kill: 0/", Show("TaskStats"));

            // The player walks into each room in turn and shoots what it finds there, its health and
            // its rifle's reserve kept up (as the level's pick-ups would) so that the walk lasts to the
            // level's end. The enemies it faces stand their ground: a soldier cornered while running
            // away gets its health back faster than one rifle takes it.
            RoomResultInterface results = PhotonGameManager.instance.roomResultInterface;
            Weapon rifle = room.localPlayerCharacterWeapons.GetMainHandWeapon();
            for (int step = 0; step < 3000 && !results.gameObject.activeInHierarchy; step++)
            {
                room.localPlayerLivingForm.health = room.localPlayerLivingForm.healthMax;
                rifle.currentAmmo = rifle.currentAmmoMax;
                AI_StateController enemy = spawners.SelectMany(s => s.spawnedNPC[0].poolSpawned)
                    .Where(e => e.gameObject.activeInHierarchy && e.livingForm.health > 0f)
                    .OrderBy(e => Vector3.Distance(e.transform.position, player.position)).FirstOrDefault();
                if (enemy == null) player.position = spawners[step / 100 % spawners.Length].transform.position + Vector3.up;
                else
                {
                    enemy.couldBeScared = false;
                    player.position = enemy.transform.position + (player.position - enemy.transform.position).normalized * 6f;
                    Aim(enemy.transform.position);
                    Do("key Fire1");
                }
                Do("wait 5");
            }
            Assert.True(results.gameObject.activeInHierarchy);
            Assert.Equal("U WIN", results.resultHeaderText.text);

            Do("wait 300");
            Assert.Equal(HubScene.Name, ActiveScene);
            Assert.True(PhotonNetwork.inRoom);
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
            LevelTile start = level.levelTiles.SelectMany(column => column).Single(t => t != null && t.tileIndex == 0);
            Transform player = GameRoomManager.instance.localPlayerObject.transform;
            Assert.True(Vector3.Distance(start.playerSpawnTransform.position, player.position) < 2f);
            Assert.Equal("", Show("DemoLoader"));
            Assert.Contains("TaskText: Survive: 2", Show("TaskStats"));
            Do("axis Vertical 1", "wait 50", "axis Vertical 0");
            Assert.True(player.position.z - start.transform.position.z > 3f);

            // Its rules hold out for their time, then DemoLevelSet's win takes the player back to the menu.
            Object.FindObjectOfType<RoomRulesSurviveTask>().surviveTimer = 1f;
            Do("wait 150");
            Assert.Equal(LoginScene.Name, ActiveScene);
            Assert.False(PhotonGameManager.instance);
            Do("click ShowRegistration", "type RegisterName alice", "type RegisterEmail alice@example.com", "type RegisterPassword secret123", "click Register", "wait 200");
            Assert.Equal(HubScene.Name, ActiveScene);
            Assert.StartsWith("alice", PhotonNetwork.room.Name);
            Assert.Empty(Host.Exceptions);
        }
    }
}
