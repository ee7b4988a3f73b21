// Stand-in for the FMOD Unity integration (FMODUnity namespace): RuntimeManager makes event
// instances and buses that keep their values in memory, RuntimeUtils, [EventRef]; nothing sounds.
using System;
using System.Collections.Generic;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    /// <summary>Marks a string field as an FMOD event path.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EventRefAttribute : PropertyAttribute { }

    public class EventNotFoundException : Exception
    {
        public readonly string Path;

        public EventNotFoundException(string path) : base("FMOD Studio event not found '" + path + "'") { Path = path; }
    }

    /// <summary>
    /// The Studio system. Every event path that is not empty names an event (there are no banks to
    /// check it against); an empty path throws EventNotFoundException as an unknown one does.
    /// Buses are made on first use and kept by path. Host.Reset forgets them all.
    /// </summary>
    public static class RuntimeManager
    {
        static readonly Dictionary<string, EventModel> events = new Dictionary<string, EventModel>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, BusState> buses = new Dictionary<string, BusState>(StringComparer.OrdinalIgnoreCase);

        static RuntimeManager()
        {
            Host.HostReset += () => { events.Clear(); buses.Clear(); };
        }

        /// <summary>A new instance of the event, stopped, with its own parameter values.</summary>
        public static EventInstance CreateInstance(string path)
        {
            if (string.IsNullOrEmpty(path)) throw new EventNotFoundException(path);
            EventModel model;
            if (!events.TryGetValue(path, out model))
            {
                model = new EventModel(path);
                events[path] = model;
            }
            return new EventInstance(new EventState(model));
        }

        /// <summary>Starts a fresh instance of the event at the position and releases it at once.</summary>
        public static void PlayOneShot(string path, Vector3 position = default(Vector3))
        {
            EventInstance instance = CreateInstance(path);
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(position));
            instance.start();
            instance.release();
        }

        public static Bus GetBus(string path)
        {
            BusState bus;
            if (!buses.TryGetValue(path ?? "", out bus))
            {
                bus = new BusState(path ?? "");
                buses[bus.path] = bus;
            }
            return new Bus(bus);
        }
    }

    public static class RuntimeUtils
    {
        internal static VECTOR ToFMODVector(this Vector3 v)
        {
            return new VECTOR { x = v.x, y = v.y, z = v.z };
        }

        /// <summary>The object's world position and facing; at rest, so its velocity is zero.</summary>
        public static ATTRIBUTES_3D To3DAttributes(GameObject go)
        {
            Transform t = go.transform;
            return new ATTRIBUTES_3D { position = t.position.ToFMODVector(), forward = t.forward.ToFMODVector(), up = t.up.ToFMODVector() };
        }

        internal static ATTRIBUTES_3D To3DAttributes(Vector3 position)
        {
            return new ATTRIBUTES_3D { position = position.ToFMODVector(), forward = Vector3.forward.ToFMODVector(), up = Vector3.up.ToFMODVector() };
        }
    }
}
