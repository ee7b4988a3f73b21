// The map scene that the hub's locations name: GameRoomManager and the managers of a level.
using UnityEngine;

namespace GameStart
{
    public static class MapScene
    {
        public const string Name = "photon_scene_location01";

        public static void Build()
        {
        }
    }
}
