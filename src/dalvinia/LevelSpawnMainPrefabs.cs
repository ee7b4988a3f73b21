/*
 * Creates the map and controls canvas, the stats canvas, the local navmesh builder, the player
 * camera and the audio listener from their prefabs as unparented scene objects when this component
 * awakes, and keeps each instance in the matching field. It then hands the builder, the camera and
 * spotter components, and the stats canvas to the GameRoomManager singleton, so that singleton
 * must already exist when this Awake runs.
 */
using UnityEngine;

namespace dalvinia
{
    public class LevelSpawnMainPrefabs : MonoBehaviour
    {
        public GameObject CanvasMapAndControls_prefab;
        public GameObject CanvasStats_prefab;
        public GameObject LocalNavmeshBuilder_prefab;
        public GameObject PlayerCamera_prefab;
        public GameObject PlayerAudioListener_prefab;

        public GameObject CanvasMapAndControls_instance;
        public GameObject CanvasStats_instance;
        public GameObject LocalNavmeshBuilder_instance;
        public GameObject PlayerCamera_instance;
        public GameObject PlayerAudioListener_instance;

        private void Awake()
        {
            CanvasMapAndControls_instance = Instantiate(CanvasMapAndControls_prefab);
            CanvasStats_instance = Instantiate(CanvasStats_prefab);
            LocalNavmeshBuilder_instance = Instantiate(LocalNavmeshBuilder_prefab);
            PlayerCamera_instance = Instantiate(PlayerCamera_prefab);
            PlayerAudioListener_instance = Instantiate(PlayerAudioListener_prefab);

            // GetComponent gives null if a prefab lacks the component, and that null is stored as
            // it is.
            GameRoomManager.instance.localNavMeshBuilder = LocalNavmeshBuilder_instance.GetComponent<LocalNavMeshBuilder>();
            GameRoomManager.instance.playerCamera = PlayerCamera_instance.GetComponent<Camera>();
            GameRoomManager.instance.cameraSpotter = PlayerCamera_instance.GetComponent<EnemySpotterCamera>();
            GameRoomManager.instance.gameRoomControlsManager.canvasObject = CanvasStats_instance;
        }
    }
}
