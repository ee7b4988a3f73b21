// Stand-in for Unity's serializer: the defaults that a scene gives a script's serialized fields (also
// those of the elements of arrays and lists), and the field copy that Instantiate makes, with
// references into the cloned hierarchy pointed at the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serializer
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> allFields = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly engine = typeof(Object).Assembly;

        /// <summary>Fields that belong to the host's bookkeeping, never copied.</summary>
        static readonly HashSet<string> bookkeeping = new HashSet<string> { "owner", "awoken", "started", "destroyed", "destroyQueued", "instanceId", "parentTransform", "children" };

        static bool IsEngineType(Type t) { return t.Assembly == engine; }

        /// <summary>The fields Unity would serialize: public or [SerializeField], not static, const or [NonSerialized].</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] found;
            if (serialized.TryGetValue(type, out found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsLiteral || f.IsNotSerialized || f.IsInitOnly && !IsEngineType(t)) continue;
                    bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), true);
                    if (IsEngineType(t) ? !bookkeeping.Contains(f.Name) : marked && IsSerializable(f.FieldType)) list.Add(f);
                }
            found = list.ToArray();
            serialized[type] = found;
            return found;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
            // Only the element type is checked, so nested containers such as int[][] or
            // List<List<int>> pass here, whereas Unity does not serialize a list or array whose
            // elements are themselves lists or arrays.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (IsEngineType(t) && t.IsValueType) return true;
            // Any generic class is refused here, whereas Unity also serializes fields whose type
            // is a concrete generic [Serializable] class.
            return !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>Gives each serialized field that is still null what a scene would give it.</summary>
        internal static void ApplyDefaults(object target, int depth)
        {
            // Recursion stops past depth 7, whereas Unity's serializer goes down to a depth of 10.
            if (target == null || depth > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.FieldType.IsValueType) continue;
                object value = f.GetValue(target);
                if (value == null)
                {
                    value = DefaultFor(f.FieldType);
                    if (value == null) continue;
                    f.SetValue(target, value);
                }
                if (value is IList elements)
                {
                    // The elements of an array or list of serializable classes get their defaults too.
                    foreach (object element in elements)
                        if (element != null && !(element is Object) && !(element is string) && !element.GetType().IsValueType && !IsEngineType(element.GetType()))
                            ApplyDefaults(element, depth + 1);
                }
                else if (!(value is Object) && !(value is string) && !(value is IEnumerable) && !(value is UnityEventBase) && !IsEngineType(value.GetType()))
                    ApplyDefaults(value, depth + 1);
            }
        }

        static object DefaultFor(Type t)
        {
            if (t == typeof(string)) return "";
            if (typeof(Object).IsAssignableFrom(t)) return null;
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (!IsSerializable(t) || t.IsAbstract || IsEngineType(t) && !typeof(UnityEventBase).IsAssignableFrom(t)) return null;
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            return Activator.CreateInstance(t, true);
        }

        /// <summary>Copies the serialized fields of one component onto its clone.</summary>
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
        }

        internal static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (value is Object obj)
            {
                Object mapped;
                return map != null && map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            if (value is Delegate || depth > 7) return IsEngineType(value.GetType()) ? value : null;
            if (value is UnityEventBase ev) return ev.CloneFor(map);
            Type t = value.GetType();
            if (t.IsArray)
            {
                var source = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) copy.SetValue(CopyValue(source.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (value is IDictionary dict)
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) copy[e.Key] = CopyValue(e.Value, map, depth + 1);
                return copy;
            }
            if (t.IsValueType && !IsEngineType(t) && !t.IsDefined(typeof(SerializableAttribute), false)) return value;
            if (t.IsValueType && IsEngineType(t)) return value;
            object clone = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            // Every instance field of a nested class is copied here, including private and
            // [NonSerialized] ones, whereas Unity's Instantiate carries over only the serialized
            // fields.
            foreach (FieldInfo f in AllFields(t)) f.SetValue(clone, CopyValue(f.GetValue(value), map, depth + 1));
            return clone;
        }

        static FieldInfo[] AllFields(Type type)
        {
            FieldInfo[] found;
            if (allFields.TryGetValue(type, out found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType) list.AddRange(t.GetFields(Flags).Where(f => !f.IsLiteral));
            found = list.ToArray();
            allFields[type] = found;
            return found;
        }

        /// <summary>Instantiate of an asset that is not a GameObject: a ScriptableObject, material, mesh …</summary>
        internal static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            foreach (FieldInfo f in SerializedFields(original.GetType())) f.SetValue(copy, CopyValue(f.GetValue(original), null, 0));
            ApplyDefaults(copy, 0);
            return copy;
        }
    }
}
