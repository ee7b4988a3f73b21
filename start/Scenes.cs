// The scenes of the build, in build order, and the prefabs and assets that the scripts load by name,
// as the Unity editor's build settings and Resources folder would hold them.
using UnityEngine;

namespace GameStart
{
    public static class Scenes
    {
        /// <summary>Registers every scene, prefab and asset on a fresh host.</summary>
        public static void Register()
        {
            Host.Reset();
            PlayerPrefabs.Register();
            LevelPrefabs.Register();
            Locations.Register();
            MapScene.Register();
            DemoScene.Register();
            HubScene.Register();
            Host.RegisterScene(LoginScene.Name, LoginScene.Build);
            Host.RegisterScene(HubScene.Name, HubScene.Build);
            foreach (Locations.Location location in Locations.All)
                Host.RegisterScene(location.Scene, () => MapScene.Build(location));
            Host.RegisterScene(DemoScene.Name, DemoScene.Build);
        }
    }
}
