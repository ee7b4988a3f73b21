// Stand-in for Unity's assets: Resources.Load (what the start registered, else a file under
// src/Resources/ as a TextAsset, else a blank placeholder for art), TextAsset, ScriptableObject and
// JsonUtility, which hands its work to Newtonsoft.Json (public and [SerializeField] fields).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
        public override string ToString() { return content; }
    }

    public class ScriptableObject : Object
    {
        protected ScriptableObject() { }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Host.ApplySerializerDefaults(so);
            Host.RegisterScriptable(so);
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
            return so;
        }
    }

    public static class Resources
    {
        /// <summary>The folder that holds src/Resources/ beside the program.</summary>
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Host.FindAsset(path);
            if (asset != null && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = FindFile(path);
                if (file != null) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            if (Placeholder.IsArt(systemTypeInstance))
                return (Object)Activator.CreateInstance(systemTypeInstance, true);
            return null;
        }

        static string FindFile(string path)
        {
            string relative = Host.NormalizePath(path);
            string dir = Path.Combine(Folder, Path.GetDirectoryName(relative) ?? "");
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(relative);
            return Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public static class JsonUtility
    {
        class UnityFields : DefaultContractResolver
        {
            protected override System.Collections.Generic.List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Serializer.SerializedFields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFields(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        /// <summary>
        /// No type is refused here, whereas Unity's FromJson throws for types derived from
        /// UnityEngine.Object, such as MonoBehaviour and ScriptableObject.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            object result = JsonConvert.DeserializeObject(json, type, settings);
            Host.ApplySerializerDefaults(result);
            return result;
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }
    }
}
