// The offline demo level that the login screen's PlayDemo button loads (LoadDemoLevel.levelName), played
// without an account: the level's managers and HUD as the map scenes hold them, a generator without a
// network view that builds its level at once, an offline player on the start tile, the disabled
// PhotonGameManager and the party manager that hold what the scripts ask them for, and DemoLevelSet
// with the demo's rules; won or lost, the level goes back to the login screen (DemoLevelSet.menuScene).
using dalvinia;
using Make = GameStart.Build;
using UnityEngine;

namespace GameStart
{
    public static class DemoScene
    {
        public const string Name = "DemoLevel";

        static GameObject rules;

        /// <summary>The demo's rules: hold out for half a minute.</summary>
        public static void Register()
        {
            rules = Host.Prefab("Level/Rules/DemoSurvive", go =>
            {
                var survive = go.AddComponent<RoomRulesSurviveTask>();
                survive.waitForCompletionFromStart = true;
                survive.completionCheckDelay = 1f;
                survive.surviveTimer = 30f;
                survive.taskType = PartyTaskType.survive;
            });
        }

        public static void Build()
        {
            GameRoomManager room = MapScene.Level();
            room.roomRulesPrefab = new GameObject[0];

            // A disabled manager never connects; it holds the parameters, the party manager and the player.
            GameObject managerObject = Make.Object("PhotonGameManager", null, false);
            var manager = managerObject.AddComponent<PhotonGameManager>();
            manager.isDisabled = true;
            manager.uiConnectingToServer = Make.Object("ConnectingScreen", managerObject.transform, false);
            GameObject partyObject = Make.Object("PartyManager");
            var party = partyObject.AddComponent<PartyManager>();
            party.enabled = false;
            manager.partyManager = party;

            // The weapons' values, which the hub's inventory room holds otherwise.
            Make.Add<WeaponsDatabase>("WeaponsDatabase").translationFilePath = "params";

            GameObject generatorObject = Make.Object("LevelGenerator", null, false);
            LevelPrefabs.GeneratorOn(generatorObject, LevelPrefabs.Rooms, LevelPrefabs.StartRoom, null);
            LevelGenerator generator = generatorObject.GetComponent<LevelGenerator>();

            // The offline player, its view the local player's own, stands on the start tile's spawn;
            // the scene links it where the network would have.
            GameObject player = Object.Instantiate(PlayerPrefabs.Player);
            player.GetComponent<PhotonView>().ownerId = PhotonNetwork.player.ID;
            player.transform.position = LevelPrefabs.StartCell(generator) + Vector3.up;
            player.GetComponent<CharacterStats>().isOffline = true;
            player.GetComponent<CharacterMovement>().isOffline = true;
            player.GetComponent<CharacterFight>().isOffline = true;
            manager.playerInstance = player;
            room.localPlayerObject = player;
            room.localPlayerTransform = player.transform;
            room.localPlayerLivingForm = player.GetComponent<LivingForm>();
            room.localPlayerCharacterWeapons = player.GetComponent<CharacterWeapons>();
            room.playersList.Add(player);
            room.cameraSpotter.mainTarget = player.GetComponent<CharacterStats>().lookTransform;
            room.customAudioListener.playerTransform = player.transform;
            room.uiLoadingScreen.SetActive(false);

            var demo = Make.Add<DemoLevelSet>("DemoLevelSet", null, false);
            demo.levelSets = new[] { new DemoLevelSetItem { roomRules = rules } };
            demo.partyManager = party;
            demo.levelGenerator = generator;
            demo.menuScene = LoginScene.Name;
            // What lives on over the loads goes before the menu loads: the disabled manager, the party
            // manager and the login screen's PlayFabTesting, which the login screen makes anew.
            demo.objectsToDestroy = PlayFabTesting.instance ? new[] { managerObject, partyObject, PlayFabTesting.instance.gameObject } : new[] { managerObject, partyObject };
            demo.whatToDoONOfflineCompletionWin.AddListener(demo.ReturnToMenu);
            demo.whatToDoONOfflineCompletionLoss.AddListener(demo.ReturnToMenu);

            managerObject.SetActive(true);
            generatorObject.SetActive(true);
            demo.gameObject.SetActive(true);

            // The login screen's loader kept its loading screen over the load; the level stands now.
            if (LoadDemoLevel.instance) LoadDemoLevel.instance.IsLoaded();
        }
    }
}
