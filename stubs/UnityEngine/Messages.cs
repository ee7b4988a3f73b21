// Stand-in for the way Unity finds a script's messages (Awake, Update, OnTriggerEnter, SendMessage …):
// by name, on any visibility, on the class and its bases.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>The methods of that name, the most derived first.</summary>
        internal static MethodInfo[] Find(Type type, string name)
        {
            MethodInfo[] found;
            if (cache.TryGetValue((type, name), out found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && !list.Any(o => SameSignature(o, m)))
                        list.Add(m);
            found = list.ToArray();
            cache[(type, name)] = found;
            return found;
        }

        static bool SameSignature(MethodInfo a, MethodInfo b)
        {
            return a.GetParameters().Select(p => p.ParameterType).SequenceEqual(b.GetParameters().Select(p => p.ParameterType));
        }

        /// <summary>Calls a message with no arguments, as the player loop does; an IEnumerator result runs as a coroutine.</summary>
        internal static void Call(Object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m != null) Run(target, m, null, true);
        }

        /// <summary>Calls a message with the arguments it takes from args (all, or none).</summary>
        internal static object Invoke(Object target, string name, object[] args)
        {
            MethodInfo m = Pick(target.GetType(), name, args);
            if (m == null) return null;
            return Run(target, m, m.GetParameters().Length == 0 ? null : args, false);
        }

        /// <summary>SendMessage's rule: a method that fits the value, else one that takes nothing.</summary>
        internal static bool Send(Object target, string name, object value)
        {
            MethodInfo m = Pick(target.GetType(), name, value == null ? new object[0] : new[] { value });
            if (m == null && value == null)
                m = Find(target.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 1 && !x.GetParameters()[0].ParameterType.IsValueType);
            if (m == null) return false;
            int count = m.GetParameters().Length;
            Run(target, m, count == 0 ? null : new[] { value }, true);
            return true;
        }

        internal static MethodInfo Pick(Type type, string name, object[] args)
        {
            MethodInfo[] methods = Find(type, name);
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length != args.Length || ps.Length == 0) continue;
                bool fits = true;
                for (int i = 0; i < ps.Length && fits; i++)
                    fits = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
                if (fits) return m;
            }
            return methods.FirstOrDefault(m => m.GetParameters().Length == 0);
        }

        static object Run(Object target, MethodInfo m, object[] args, bool startsCoroutine)
        {
            object result = null;
            try { result = m.Invoke(target, args); }
            catch (TargetInvocationException e) { Host.LogException(e.InnerException ?? e); return null; }
            if (startsCoroutine && result is IEnumerator routine && target is MonoBehaviour mb)
                return mb.StartCoroutine(routine);
            return result;
        }
    }
}
