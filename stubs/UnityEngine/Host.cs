// Stand-in for the Unity engine's player loop: it holds the scene objects and the assets, runs the
// lifecycle in Unity's order, destroys at the end of the frame and loads the scenes that the
// program's start registers. The start and the tests drive it through the public members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static int prefabDepth;
        static bool buildingScene;
        static readonly List<GameObject> builtObjects = new List<GameObject>();

        /// <summary>Every exception that a script threw during a callback, as Unity's console would list it.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static bool QuitRequested { get; internal set; }

        internal static bool BuildingPrefab { get { return prefabDepth > 0; } }
        internal static bool BuildingAssets { get { return prefabDepth > 0 || buildingScene; } }

        /// <summary>Clears every object, asset, scene and clock, as a fresh start of the player.</summary>
        public static void Reset()
        {
            // What the old player held is gone: a reference kept from before compares equal to null.
            foreach (GameObject go in objects.Concat(assets.Values.OfType<GameObject>()).ToArray()) Forget(go);
            foreach (Object asset in scriptables.Concat(assets.Values)) asset.destroyed = true;
            objects.Clear(); behaviours.Clear(); scriptables.Clear(); destroyQueue.Clear(); invokes.Clear();
            assets.Clear(); builtObjects.Clear(); Exceptions.Clear();
            prefabDepth = 0; buildingScene = false; QuitRequested = false;
            Coroutines.Clear();
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            SceneManager.Reset();
            HostReset?.Invoke();
        }

        static void Forget(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) Forget(child.gameObject);
        }

        /// <summary>
        /// The folder that the environment variable GAME_SAVE_DIR names, where what a device and the
        /// title keep (PlayerPrefs, the accounts) outlives the program; null when it is not set, and
        /// they live as long as the program.
        /// </summary>
        internal static string SaveFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
                if (string.IsNullOrEmpty(folder)) return null;
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>Raised by Reset, so that the other stand-ins clear their own state.</summary>
        public static event Action HostReset;

        /// <summary>Raised once a frame, before the scripts' FixedUpdate, for the stand-ins that tick.</summary>
        internal static event Action FrameStarted;

        // ---- assets and scenes -------------------------------------------------------------------

        /// <summary>Builds a prefab: every GameObject made inside build belongs to the prefab asset and never runs.</summary>
        public static GameObject Prefab(string path, Action<GameObject> build)
        {
            prefabDepth++;
            GameObject root;
            try
            {
                root = new GameObject(path.Split('/', '\\').Last());
                build(root);
            }
            finally { prefabDepth--; }
            RegisterAsset(path, root);
            return root;
        }

        /// <summary>Registers what Resources.Load answers for path.</summary>
        public static void RegisterAsset(string path, Object asset) { assets[NormalizePath(path)] = asset; }

        internal static Object FindAsset(string path)
        {
            Object found;
            return assets.TryGetValue(NormalizePath(path), out found) ? found : null;
        }

        internal static string NormalizePath(string path) { return path.Replace('\\', '/').Trim('/'); }

        /// <summary>Registers a scene: build makes its objects, as the scene file would hold them.</summary>
        public static void RegisterScene(string name, Action build) { SceneManager.Register(name, build); }

        internal static void BuildScene(Action build)
        {
            buildingScene = true;
            builtObjects.Clear();
            try { build(); }
            catch (Exception e) { LogException(e); }
            finally { buildingScene = false; }
            foreach (GameObject go in builtObjects.ToArray())
                if (go.transform.parent == null && !go.destroyed) Awaken(go);
            builtObjects.Clear();
        }

        // ---- registry ----------------------------------------------------------------------------

        internal static void Attach(GameObject go, Component c)
        {
            c.owner = go;
            go.components.Add(c);
        }

        internal static void ReplaceTransform(GameObject go, Transform t)
        {
            Transform old = go.transform;
            t.owner = go;
            t.localPosition = old.localPosition; t.localRotation = old.localRotation; t.localScale = old.localScale;
            t.parentTransform = old.parentTransform;
            if (old.parentTransform != null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = t;
            foreach (Transform child in old.children) { child.parentTransform = t; t.children.Add(child); }
            go.components[0] = t;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (buildingScene) builtObjects.Add(go);
        }

        internal static void Reroot(GameObject go) { go.sceneId = SceneManager.ActiveSceneId; }

        internal static void MakeAsset(GameObject go)
        {
            go.isAsset = true;
            objects.Remove(go);
            foreach (Component c in go.components) if (c is MonoBehaviour mb) behaviours.Remove(mb);
            foreach (Transform child in go.transform.children) MakeAsset(child.gameObject);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject go in objects.ToArray()) if (!go.destroyed) yield return go;
        }

        internal static IEnumerable<ScriptableObject> LiveScriptableObjects() { return scriptables.Where(s => !s.destroyed); }
        internal static void RegisterScriptable(ScriptableObject so) { scriptables.Add(so); }

        internal static IEnumerable<Type> RequiredComponents(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null) yield return t;
        }

        // ---- lifecycle ---------------------------------------------------------------------------

        internal static void ComponentAdded(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || c.gameObject.isAsset) return;
            behaviours.Add(mb);
            if (buildingScene || !c.gameObject.activeInHierarchy) return;
            AwakenComponent(mb);
        }

        static void AwakenComponent(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            Messages.Call(mb, "Awake");
            if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnEnable");
        }

        static void Awaken(GameObject go)
        {
            if (go.isAsset || !go.activeInHierarchy) return;
            // Children made by these Awakes wake up as they are made.
            Transform[] children = go.transform.children.ToArray();
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    if (!mb.awoken) AwakenComponent(mb);
                    else if (mb.enabled && !mb.destroyed) Messages.Call(mb, "OnEnable");
                }
            foreach (Transform child in children) Awaken(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            if (!go.activeSelf) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                {
                    Coroutines.Stop(mb, r => true);
                    if (mb.enabled) Messages.Call(mb, "OnDisable");
                }
            foreach (Transform child in go.transform.children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (go.isAsset || buildingScene || go.destroyed) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) Awaken(go);
            else
            {
                // Deactivate walks the objects whose own flag is on; the object itself was just switched off.
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                    {
                        Coroutines.Stop(mb, r => true);
                        if (mb.enabled) Messages.Call(mb, "OnDisable");
                    }
                foreach (Transform child in go.transform.children.ToArray()) Deactivate(child.gameObject);
            }
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (mb.started || !mb.awoken || mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                    mb.started = true;
                    any = true;
                    Messages.Call(mb, "Start");
                }
            }
        }

        // ---- destroy -----------------------------------------------------------------------------

        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj.destroyQueued && t > 0f) return;
            obj.destroyQueued = true;
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            // Destroying a Transform here destroys its whole GameObject, through the same path as
            // destroying the GameObject. Unity refuses to destroy a Transform component and logs
            // an error instead.
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform tr) DestroyGameObject(tr.gameObject);
            else if (obj is Component c) DestroyComponent(c, true);
            else
            {
                if (obj is ScriptableObject so)
                {
                    Messages.Call(so, "OnDisable");
                    Messages.Call(so, "OnDestroy");
                }
                obj.destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (Transform child in go.transform.children.ToArray()) DestroyGameObject(child.gameObject);
            foreach (Component c in go.components.ToArray().Reverse()) DestroyComponent(c, active);
            go.destroyed = true;
            if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
            objects.Remove(go);
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                Coroutines.Stop(mb, r => true);
                invokes.RemoveAll(i => i.owner == mb);
                if (mb.awoken)
                {
                    if (mb.enabled && active && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnDisable");
                    Messages.Call(mb, "OnDestroy");
                }
                behaviours.Remove(mb);
            }
            c.destroyed = true;
            if (!(c is Transform)) c.gameObject.components.Remove(c);
        }

        /// <summary>The destroys asked for during the frame, then the scene loads, then what the new scene's Awake destroyed.</summary>
        static void EndOfFrame()
        {
            ProcessDestroys();
            SceneManager.ProcessLoads();
            ProcessDestroys();
        }

        static void ProcessDestroys()
        {
            var due = destroyQueue.Where(d => d.Value <= Time.time + 1e-5f).ToList();
            destroyQueue.RemoveAll(d => d.Value <= Time.time + 1e-5f);
            foreach (var d in due) DestroyNow(d.Key);
        }

        // ---- Invoke ------------------------------------------------------------------------------

        class InvokeCall { public MonoBehaviour owner; public string method; public float time; }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add(new InvokeCall { owner = owner, method = method, time = Time.time + delay });
        }

        static void RunInvokes()
        {
            foreach (InvokeCall call in invokes.Where(i => i.time <= Time.time + 1e-5f).ToArray())
            {
                invokes.Remove(call);
                if (!call.owner.destroyed) Messages.Invoke(call.owner, call.method, new object[0]);
            }
        }

        // ---- the frame ---------------------------------------------------------------------------

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Frame()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            RunStarts();
            // When timeScale is above zero, FixedUpdate, the physics step and the fixed-update
            // coroutines run exactly once per frame, and when it is zero they do not run at all.
            // Unity instead runs them zero or more times per frame, depending on how many fixed
            // timesteps fit into the time that has passed.
            if (Time.timeScale > 0f)
            {
                Time.inFixedTimeStep = true;
                FrameStarted?.Invoke();
                Call("FixedUpdate");
                Physics.Simulate();
                Time.inFixedTimeStep = false;
                Coroutines.Resume(Coroutines.Phase.FixedUpdate);
            }
            RunStarts();
            Call("Update");
            Coroutines.Resume(Coroutines.Phase.Update);
            RunInvokes();
            RunStarts();
            Call("LateUpdate");
            Camera.Render();
            GUI.labels.Clear();
            // OnGUI is called once per frame for each running behaviour, with GUI.drawing set to
            // that behaviour. Unity calls OnGUI at least twice per frame, once for the layout
            // event and once for the repaint event, and again for input events.
            Call("OnGUI", mb => GUI.drawing = mb);
            GUI.drawing = null;
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);
            EndOfFrame();
        }

        /// <summary>Runs count frames.</summary>
        public static void Frames(int count) { for (int i = 0; i < count && !QuitRequested; i++) Frame(); }

        static void Call(string message, Action<MonoBehaviour> before = null)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.started || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                before?.Invoke(mb);
                Messages.Call(mb, message);
            }
        }

        internal static void LogException(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Exceptions.Add(e);
            Console.Out.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // ---- the console device ------------------------------------------------------------------

        /// <summary>Loads the first registered scene and runs frames, reading the console device's commands between them.</summary>
        public static void Run(TextReader input)
        {
            SceneManager.LoadScene(0);
            EndOfFrame();
            Frame();
            string line;
            while (!QuitRequested && (line = input.ReadLine()) != null)
            {
                int frames = ConsoleDevice.Execute(line.Trim());
                if (frames < 0) break;
                Frames(frames);
            }
        }

        // ---- serializer and Instantiate ----------------------------------------------------------

        internal static void ApplySerializerDefaults(object target) { Serializer.ApplyDefaults(target, 0); }

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceRoot == null)
            {
                Object copy = Serializer.CloneAsset(original);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) RegisterScriptable(so);
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(sourceRoot, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from) Serializer.CopyFields(from, (Component)pair.Value, map);
            foreach (var pair in map)
                if (pair.Value is Component to) ApplySerializerDefaults(to);
            root.name = sourceRoot.name + "(Clone)";
            if (parent != null)
            {
                root.transform.parentTransform = parent;
                parent.children.Add(root.transform);
                if (parent.gameObject.isAsset) MakeAsset(root);
                if (worldStays && position == null)
                {
                    root.transform.position = sourceRoot.transform.position;
                    root.transform.rotation = sourceRoot.transform.rotation;
                }
            }
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            if (!root.isAsset && !buildingScene && root.activeInHierarchy) Awaken(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            if (source.transform is RectTransform) ReplaceTransform(go, new RectTransform());
            go.SetSelfActive(source.activeSelf);
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(go, copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                objects.Remove(childCopy);
                objects.Insert(objects.IndexOf(go) + 1 + go.transform.children.Count, childCopy);
                childCopy.transform.parentTransform = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            foreach (Component c in go.components)
                if (c is MonoBehaviour mb) behaviours.Add(mb);
            return go;
        }
    }
}
