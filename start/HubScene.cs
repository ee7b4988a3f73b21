// The hub, "_BASE_INTERFACES_SCENE": the managers that live across scenes and the menus.
using UnityEngine;

namespace GameStart
{
    public static class HubScene
    {
        public const string Name = "_BASE_INTERFACES_SCENE";

        public static void Build()
        {
        }
    }
}
