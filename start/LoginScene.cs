// The first scene: the login and registration screen with PlayFabTesting.
using UnityEngine;

namespace GameStart
{
    public static class LoginScene
    {
        public const string Name = "Login";

        public static void Build()
        {
        }
    }
}
