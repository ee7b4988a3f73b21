// Stand-in for UnityEngine.SceneManagement: scenes are the builders that the program's start registers,
// in build order; a load takes effect at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly int id;
        internal Scene(int id) { this.id = id; }
        public string name { get { return SceneManager.NameOf(id); } }
        public int buildIndex { get { return id; } }
        public bool isLoaded { get { return id == SceneManager.DontDestroyOnLoadScene || (id == SceneManager.ActiveSceneId && !SceneManager.Unloading); } }
    }

    public static class SceneManager
    {
        internal const int DontDestroyOnLoadScene = -2;
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly List<KeyValuePair<int, AsyncOperation>> pending = new List<KeyValuePair<int, AsyncOperation>>();
        internal static int ActiveSceneId = -1;
        internal static bool Unloading;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void Reset() { scenes.Clear(); pending.Clear(); ActiveSceneId = -1; sceneLoaded = null; }

        internal static void Register(string name, Action build)
        {
            scenes.RemoveAll(s => s.Key == name);
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        internal static string NameOf(int id) { return id >= 0 && id < scenes.Count ? scenes[id].Key : ""; }

        public static int sceneCountInBuildSettings { get { return scenes.Count; } }
        public static Scene GetActiveScene() { return new Scene(ActiveSceneId); }

        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { LoadSceneAsync(sceneBuildIndex); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(IndexOf(sceneName)); }
        /// <summary>
        /// mode is ignored, so the load always replaces the scene and sceneLoaded reports Single,
        /// whereas in Unity Additive keeps the scenes already loaded.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(IndexOf(sceneName)); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            if (sceneBuildIndex < 0 || sceneBuildIndex >= scenes.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings");
                return op;
            }
            pending.Add(new KeyValuePair<int, AsyncOperation>(sceneBuildIndex, op));
            return op;
        }

        static int IndexOf(string name)
        {
            int index = scenes.FindIndex(s => s.Key == name);
            if (index < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return index;
        }

        /// <summary>Runs the loads asked for during the frame: the old scene's objects go, the new scene is built.</summary>
        internal static void ProcessLoads()
        {
            while (pending.Count > 0)
            {
                var load = pending[0];
                pending.RemoveAt(0);
                Unloading = true;
                foreach (GameObject go in Host.SceneObjects().Where(g => g.transform.parent == null && g.sceneId != DontDestroyOnLoadScene).ToArray())
                    Host.DestroyNow(go);
                Unloading = false;
                ActiveSceneId = load.Key;
                Time.levelLoadTime = Time.time;
                Host.BuildScene(scenes[load.Key].Value);
                load.Value.finished = true;
                sceneLoaded?.Invoke(new Scene(load.Key), LoadSceneMode.Single);
            }
        }
    }
}
