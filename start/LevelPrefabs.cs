// The level generator's prefab, its tiles, the spawners and their enemies with their AI assets, and
// the room rules.
using UnityEngine;

namespace GameStart
{
    public static class LevelPrefabs
    {
        public static void Register()
        {
        }
    }
}
