// Stand-in for Unity's UnityEngine.Object: the base of every engine object, with Unity's null rules
// (a destroyed object compares equal to null), Destroy at the end of the frame, Instantiate and Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{

    public class Object
    {
        static int nextId = 1;
        readonly int instanceId = nextId++;
        string objectName = "";
        internal bool destroyed;
        internal bool destroyQueued;


        public virtual string name
        {
            get { return objectName; }
            set { objectName = value ?? ""; }
        }

        public int GetInstanceID() { return instanceId; }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override int GetHashCode() { return instanceId; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Host.QueueDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object here moves its whole root hierarchy, unlike Unity, which accepts only
            // root GameObjects or components on them and otherwise logs a warning without moving
            // anything.
            if (go) go.transform.root.gameObject.sceneId = SceneManagement.SceneManager.DontDestroyOnLoadScene;
        }

        public static Object Instantiate(Object original) { return Host.Clone(original, null, null, null, false); }
        public static Object Instantiate(Object original, Transform parent) { return Host.Clone(original, parent, null, null, false); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Host.Clone(original, parent, null, null, instantiateInWorldSpace); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Host.Clone(original, null, position, rotation, true); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Host.Clone(original, parent, position, rotation, true); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Host.Clone(original, null, null, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Host.Clone(original, parent, null, null, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Host.Clone(original, parent, null, null, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Host.Clone(original, null, position, rotation, true); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Host.Clone(original, parent, position, rotation, true); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Host.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            foreach (Object asset in Host.LiveScriptableObjects())
                if (type.IsInstanceOfType(asset)) found.Add(asset);
            return found.ToArray();
        }
    }
}
