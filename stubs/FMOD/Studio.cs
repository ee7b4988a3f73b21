// Stand-in for the FMOD Studio API (FMOD.Studio namespace): event instances, their parameters and
// descriptions, and mixer buses keep their values in memory; nothing sounds.
using System;
using System.Collections.Generic;

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public enum PLAYBACK_STATE { PLAYING, STOPPED }

    public struct PARAMETER_DESCRIPTION
    {
        public string name;
        public int index;
        public float minimum;
        public float maximum;
        public float defaultvalue;
    }

    /// <summary>What is known of one event path: the parameters that its instances have used.</summary>
    internal sealed class EventModel
    {
        internal readonly string path;
        readonly List<string> parameterNames = new List<string>();

        internal EventModel(string path) { this.path = path; }

        /// <summary>
        /// With no banks to read, an event's parameters are learnt as the code names them; their range
        /// and default are unknown and read as 0.
        /// </summary>
        internal PARAMETER_DESCRIPTION Parameter(string name)
        {
            int index = parameterNames.FindIndex(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                index = parameterNames.Count;
                parameterNames.Add(name);
            }
            return new PARAMETER_DESCRIPTION { name = parameterNames[index], index = index };
        }
    }

    /// <summary>One event instance's state, shared by every copy of its EventInstance handle.</summary>
    internal sealed class EventState
    {
        internal readonly EventModel model;
        internal bool released;
        internal PLAYBACK_STATE playback = PLAYBACK_STATE.STOPPED;
        internal float pitch = 1f, volume = 1f;
        internal ATTRIBUTES_3D attributes;
        internal readonly Dictionary<string, ParameterState> parameters = new Dictionary<string, ParameterState>(StringComparer.OrdinalIgnoreCase);

        internal EventState(EventModel model) { this.model = model; }

        internal ParameterState Parameter(string name)
        {
            ParameterState p;
            if (!parameters.TryGetValue(name, out p))
            {
                PARAMETER_DESCRIPTION d = model.Parameter(name);
                p = new ParameterState { owner = this, description = d, value = d.defaultvalue };
                parameters[name] = p;
            }
            return p;
        }
    }

    internal sealed class ParameterState
    {
        internal EventState owner;
        internal PARAMETER_DESCRIPTION description;
        internal float value;
    }

    /// <summary>
    /// A handle to an event instance. The default handle (and one that has been released) is invalid:
    /// its calls do nothing and answer ERR_INVALID_HANDLE.
    /// </summary>
    public struct EventInstance
    {
        readonly EventState state;

        internal EventInstance(EventState state) { this.state = state; }

        EventState Live { get { return state != null && !state.released ? state : null; } }

        public bool isValid() { return Live != null; }

        public RESULT start()
        {
            if (Live == null) return RESULT.ERR_INVALID_HANDLE;
            state.playback = PLAYBACK_STATE.PLAYING;
            return RESULT.OK;
        }

        /// <summary>Both modes stop at once: with no sound there is no fade to wait for.</summary>
        public RESULT stop(STOP_MODE mode)
        {
            if (Live == null) return RESULT.ERR_INVALID_HANDLE;
            state.playback = PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        /// <summary>Frees the instance: it stops and every handle to it becomes invalid.</summary>
        public RESULT release()
        {
            if (Live == null) return RESULT.ERR_INVALID_HANDLE;
            state.playback = PLAYBACK_STATE.STOPPED;
            state.released = true;
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE playbackState)
        {
            playbackState = Live != null ? state.playback : PLAYBACK_STATE.STOPPED;
            return Live != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setPitch(float pitch)
        {
            if (Live == null) return RESULT.ERR_INVALID_HANDLE;
            state.pitch = pitch;
            return RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            if (Live == null) return RESULT.ERR_INVALID_HANDLE;
            state.volume = volume;
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            if (Live == null) return RESULT.ERR_INVALID_HANDLE;
            state.attributes = attributes;
            return RESULT.OK;
        }

        public RESULT setParameterValue(string name, float value)
        {
            if (Live == null) return RESULT.ERR_INVALID_HANDLE;
            state.Parameter(name).value = value;
            return RESULT.OK;
        }

        public RESULT getParameter(string name, out ParameterInstance instance)
        {
            instance = Live != null ? new ParameterInstance(state.Parameter(name)) : default(ParameterInstance);
            return Live != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getDescription(out EventDescription description)
        {
            description = Live != null ? new EventDescription(state.model) : default(EventDescription);
            return Live != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }

    /// <summary>A handle to one parameter of one event instance; valid while the instance is.</summary>
    public struct ParameterInstance
    {
        readonly ParameterState state;

        internal ParameterInstance(ParameterState state) { this.state = state; }

        ParameterState Live { get { return state != null && !state.owner.released ? state : null; } }

        public bool isValid() { return Live != null; }

        public RESULT setValue(float value)
        {
            if (Live == null) return RESULT.ERR_INVALID_HANDLE;
            state.value = value;
            return RESULT.OK;
        }

        public RESULT getDescription(out PARAMETER_DESCRIPTION description)
        {
            description = Live != null ? state.description : default(PARAMETER_DESCRIPTION);
            return Live != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }

    /// <summary>A handle to what is known of an event path, shared by all of its instances.</summary>
    public struct EventDescription
    {
        readonly EventModel model;

        internal EventDescription(EventModel model) { this.model = model; }

        public bool isValid() { return model != null; }

    }

    internal sealed class BusState
    {
        internal readonly string path;
        internal bool mute;
        internal float volume = 1f;

        internal BusState(string path) { this.path = path; }
    }

    /// <summary>A handle to a mixer bus; it keeps its mute flag and volume.</summary>
    public struct Bus
    {
        readonly BusState state;

        internal Bus(BusState state) { this.state = state; }

        public bool isValid() { return state != null; }

        public RESULT setMute(bool mute)
        {
            if (state == null) return RESULT.ERR_INVALID_HANDLE;
            state.mute = mute;
            return RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            if (state == null) return RESULT.ERR_INVALID_HANDLE;
            state.volume = volume;
            return RESULT.OK;
        }

    }
}
