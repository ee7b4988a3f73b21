// The player's prefab "PlayerDefault", its weapons and their projectiles.
using UnityEngine;

namespace GameStart
{
    public static class PlayerPrefabs
    {
        public static void Register()
        {
        }
    }
}
