using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test starts on a fresh host: no objects, scenes or assets, the clock at zero.</summary>
    public abstract class HostTest
    {
        protected HostTest() { Host.Reset(); }

        /// <summary>Adds a component to a new object while it is inactive, sets it up, then activates it, as a scene would.</summary>
        protected static T Spawn<T>(Action<T> setup = null, string name = "obj") where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            T c = go.AddComponent<T>();
            setup?.Invoke(c);
            go.SetActive(true);
            return c;
        }

        protected static void Seconds(float seconds) { Host.Frames(Mathf.CeilToInt(seconds / Time.Step)); }
    }
}
