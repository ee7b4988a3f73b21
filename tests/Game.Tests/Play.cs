using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GameStart;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>The program from its start, played through the console device as a player would.</summary>
    static class Play
    {
        /// <summary>Starts the program afresh: its one static flag back to a new process's value, the scenes registered, the first one shown.</summary>
        public static void Start()
        {
            typeof(PlayFabTesting).GetField("created", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            Scenes.Register();
            Host.Run(new StringReader(""));
        }

        public static void Do(params string[] commands)
        {
            foreach (string command in commands) Host.Frames(ConsoleDevice.Execute(command));
        }

        public static string Show(string name) { return ConsoleDevice.Show(name) ?? ""; }

        public static string ActiveScene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

        /// <summary>From a fresh start: registers a new player and waits in the hub until the party room and the chat are up.</summary>
        public static void ToHub(string name = "alice")
        {
            Start();
            Do("click ShowRegistration", "type RegisterName " + name, "type RegisterEmail " + name + "@example.com", "type RegisterPassword secret123", "click Register", "wait 200");
        }

        /// <summary>From the hub: starts the location behind that button and waits until the level is generated and the player stands in it.</summary>
        public static void ToMap(string location = "Location01")
        {
            Do("click ShowMap", "click " + location, "click StartMap", "wait 600");
        }

        /// <summary>Whether the script's event instance of that name (one of an enemy's or a weapon's sounds) plays.</summary>
        public static bool Playing(Component owner, string instance)
        {
            var sound = (FMOD.Studio.EventInstance)owner.GetType().GetField(instance, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
            sound.getPlaybackState(out FMOD.Studio.PLAYBACK_STATE state);
            return state == FMOD.Studio.PLAYBACK_STATE.PLAYING;
        }

        /// <summary>
        /// Walks the local player with the axes toward a place on the floor, as a player holding the
        /// stick that way would (up the screen is north-east), until it stands within reach of it.
        /// </summary>
        public static void WalkTo(Vector3 to, float within = 0.5f)
        {
            Transform player = GameRoomManager.instance.localPlayerObject.transform;
            for (int step = 0; step < 1000; step++)
            {
                Vector3 way = to - player.position;
                way.y = 0f;
                if (way.magnitude <= within) break;
                Vector3 stick = Quaternion.Euler(0f, -45f, 0f) * way.normalized;
                Do("axis Horizontal " + stick.x.ToString(CultureInfo.InvariantCulture), "axis Vertical " + stick.z.ToString(CultureInfo.InvariantCulture));
            }
            Do("axis Horizontal 0", "axis Vertical 0");
        }

        /// <summary>The level's tiles, the generator's empty cells left out.</summary>
        public static IEnumerable<LevelTile> AllTiles() { return GameRoomManager.instance.levelGenerator.levelTiles.SelectMany(column => column).Where(t => t != null); }

        /// <summary>Points the pointer at a place in the world, as the player's mouse would.</summary>
        public static void Aim(Vector3 at)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(at);
            Do("axis MouseX " + screen.x.ToString(CultureInfo.InvariantCulture), "axis MouseY " + screen.y.ToString(CultureInfo.InvariantCulture));
        }
    }
}
