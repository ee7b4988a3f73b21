// The scenes of the build, in build order, as the editor's scene files would hold them.
using UnityEngine;

namespace GameStart
{
    public static class Scenes
    {
        /// <summary>Registers every scene and the prefabs and assets they use, on a fresh host.</summary>
        public static void Register()
        {
            Host.Reset();
            Host.RegisterScene("_FIRST_SCENE", () => { });
        }
    }
}
