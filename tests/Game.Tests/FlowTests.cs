using System.IO;
using GameStart;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's main flow, from the start's scenes, played through the console device.</summary>
    public class FlowTests
    {
        static void Start()
        {
            Scenes.Register();
            Host.Run(new StringReader(""));
        }

        static void Do(params string[] commands)
        {
            foreach (string command in commands) Host.Frames(ConsoleDevice.Execute(command));
        }

        static string Show(string name) { return ConsoleDevice.Show(name) ?? ""; }

        [Fact]
        public void AWrongPasswordShowsThePlayFabErrorOnTheLoginScreen()
        {
            Start();
            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = "bob", CreateAccount = true }, r =>
                PlayFabClientAPI.AddUsernamePassword(new AddUsernamePasswordRequest { Email = "bob@example.com", Username = "bob", Password = "secret123" }, null, null), null);
            Do("wait 5", "click ShowLogin", "type LoginEmail bob@example.com", "type LoginPassword wrong123", "click Login", "wait 5");
            Assert.Contains("invalid email or password", Show("Error"));
            Assert.Equal(LoginScene.Name, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
    }
}
