// Stand-in for Unity's static engine services: Time (a fixed step), Debug (stdout), Application,
// Screen, PlayerPrefs (kept in memory, or in a file of the folder that GAME_SAVE_DIR names) and Input
// (fed by the console device).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The length of one frame of the host loop, in seconds.</summary>
        public const float Step = 0.02f;
        static float scale = 1f;
        internal static bool inFixedTimeStep;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        public static float deltaTime { get { return inFixedTimeStep ? fixedDeltaTime : Step * scale; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float unscaledDeltaTime { get { return Step; } }
        public static float fixedDeltaTime { get; set; } = Step;
        public static int frameCount { get; private set; }
        public static float timeScale { get { return scale; } set { scale = Mathf.Max(0f, value); } }
        internal static float levelLoadTime;

        internal static void Reset() { time = 0f; unscaledTime = 0f; frameCount = 0; scale = 1f; levelLoadTime = 0f; fixedDeltaTime = Step; }

        internal static void BeginFrame()
        {
            frameCount++;
            time += Step * scale;
            unscaledTime += Step;
        }
    }


    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Host.LogException(exception); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>The console host is a desktop.</summary>
        public static bool isMobilePlatform { get { return false; } }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
        public static void Quit() { Host.QuitRequested = true; }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    public static class Screen
    {
        static Screen() { Host.HostReset += () => { width = 1280; height = 720; }; }

        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static float dpi { get { return 96f; } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    /// <summary>The device's preferences: with a save folder they are read from its PlayerPrefs.json at the start and written back on each change.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        static PlayerPrefs()
        {
            Load();
            Host.HostReset += Load;
        }

        static string File { get { string folder = Host.SaveFolder; return folder == null ? null : System.IO.Path.Combine(folder, "PlayerPrefs.json"); } }

        static void Load()
        {
            values.Clear();
            string file = File;
            if (file == null || !System.IO.File.Exists(file)) return;
            foreach (var pair in Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(file)))
                values[pair.Key] = pair.Value is long l ? (int)l : pair.Value;
        }

        static void Set(string key, object value)
        {
            values[key] = value;
            string file = File;
            if (file != null) System.IO.File.WriteAllText(file, Newtonsoft.Json.JsonConvert.SerializeObject(values));
        }

        public static int GetInt(string key, int defaultValue) { object v; return values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static string GetString(string key, string defaultValue) { object v; return values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        RightShift = 303, LeftShift = 304, Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>Input as the console device sets it: a key or button pressed by `key NAME` is down for one frame; one held by `hold NAME` stays down until `release NAME`.</summary>
    public static class Input
    {
        static readonly HashSet<string> queued = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> pressed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> held = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> heldBefore = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> down = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> up = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);

        internal static void Reset() { queued.Clear(); pressed.Clear(); held.Clear(); heldBefore.Clear(); down.Clear(); up.Clear(); axes.Clear(); mousePosition = Vector3.zero; }

        /// <summary>The console device's `key NAME`: NAME is pressed during the next frame and released after it.</summary>
        public static void Press(string name) { queued.Add(name); }

        /// <summary>The console device's `hold NAME`: NAME goes down in the next frame and stays down.</summary>
        public static void Hold(string name) { held.Add(name); }

        /// <summary>The console device's `release NAME`: a held NAME comes up in the next frame.</summary>
        public static bool Release(string name) { return held.Remove(name); }

        /// <summary>The console device's `axis NAME VALUE`; the axes "MouseX" and "MouseY" move the pointer.</summary>
        public static void SetAxis(string name, float value)
        {
            if (name.Equals("MouseX", StringComparison.OrdinalIgnoreCase)) mousePosition = new Vector3(value, mousePosition.y, 0f);
            else if (name.Equals("MouseY", StringComparison.OrdinalIgnoreCase)) mousePosition = new Vector3(mousePosition.x, value, 0f);
            else axes[name] = value;
        }

        /// <summary>
        /// What was pressed last frame is released in this one and what the device pressed since is
        /// down; a held name is down in the first frame it is held and up in the first after its release.
        /// </summary>
        internal static void BeginFrame()
        {
            up.Clear();
            up.UnionWith(pressed);
            up.ExceptWith(held);
            up.UnionWith(heldBefore.Where(n => !held.Contains(n)));
            pressed.Clear();
            pressed.UnionWith(queued);
            queued.Clear();
            down.Clear();
            down.UnionWith(pressed);
            down.UnionWith(held.Where(n => !heldBefore.Contains(n)));
            heldBefore.Clear();
            heldBefore.UnionWith(held);
        }

        internal static bool IsDown(string name) { return down.Contains(name); }
        internal static bool IsUp(string name) { return up.Contains(name); }

        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        static bool IsHeld(string name) { return pressed.Contains(name) || held.Contains(name); }

        public static bool GetButton(string buttonName) { return IsHeld(buttonName); }
        public static bool GetButtonDown(string buttonName) { return down.Contains(buttonName); }
        public static bool GetButtonUp(string buttonName) { return up.Contains(buttonName); }
        public static bool GetKey(KeyCode key) { return IsHeld(key.ToString()); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key.ToString()); }
        public static bool GetMouseButtonDown(int button) { return down.Contains("Mouse" + button); }

        public static Vector3 mousePosition { get; private set; }
        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
    }
}
