// Stand-in for UnityEngine.Events: UnityEvent and UnityAction. Listeners added while the start builds a
// scene or prefab are the persistent ones that the editor would hold: Instantiate copies them and points
// them at the clone.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> persistent = new List<Delegate>();
        internal readonly List<Delegate> runtime = new List<Delegate>();

        protected void Add(Delegate d) { (Host.BuildingAssets ? persistent : runtime).Add(d); }
        /// <summary>
        /// Unlike Unity, whose RemoveListener removes only non-persistent listeners, this stub also
        /// removes a matching persistent listener when no runtime listener matched.
        /// </summary>
        protected void Remove(Delegate d) { if (!runtime.Remove(d)) persistent.Remove(d); }

        protected void Raise(params object[] args)
        {
            foreach (Delegate d in persistent.Concat(runtime).ToArray())
            {
                try { d.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e) { Host.LogException(e.InnerException ?? e); }
            }
        }

        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate d in persistent)
            {
                Object mapped;
                if (map != null && d.Target is Object target && map.TryGetValue(target, out mapped))
                    copy.persistent.Add(Delegate.CreateDelegate(d.GetType(), mapped, d.Method));
                else copy.persistent.Add(d);
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { Raise(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { Raise(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { Raise(arg0, arg1); }
    }
}
