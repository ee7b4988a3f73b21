// Stand-in for Unity's Animator and its small types: the animator keeps its parameters and the
// states the program's start gives it; no clips play. The only animation events raised are those
// registered with AddTriggerEvent, after the delay given, and with AddRepeatingEvent, while its
// parameter holds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }

    public class Avatar : Object { }

    public class AnimationClip : Object
    {
        internal float clipLength;
        public float length { get { return clipLength; } }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip clipValue;
        public AnimationClip clip { get { return clipValue; } }
    }

    public struct AnimatorStateInfo
    {
        internal string stateTag;
        public bool IsTag(string tag) { return (stateTag ?? "") == tag; }
    }

    public class Animator : Behaviour
    {
        /// <summary>An animation event on the clip that a trigger plays.</summary>
        [Serializable]
        class TriggerEvent
        {
            public string trigger;
            public float delay;
            public string function;
            public string whenInteger;
            public int whenValue;
        }

        /// <summary>An animation event on a looping clip that plays while a float parameter is above a value (a walk clip's footstep).</summary>
        [Serializable]
        class RepeatingEvent
        {
            public string parameter;
            public float above;
            public float period;
            public string function;
            public int argument;
        }

        /// <summary>The state a layer stands in, as the start set it.</summary>
        [Serializable]
        class LayerState
        {
            public int layer;
            public string tag;
            public AnimationClip clip;
        }

        class Pending
        {
            public Animator animator;
            public float due;
            public TriggerEvent ev;
        }

        static readonly List<Pending> pending = new List<Pending>();
        static readonly List<Animator> animators = new List<Animator>();

        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, int> ints = new Dictionary<string, int>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        List<TriggerEvent> triggerEvents = new List<TriggerEvent>();
        List<LayerState> states = new List<LayerState>();
        List<RepeatingEvent> repeatingEvents = new List<RepeatingEvent>();
        readonly Dictionary<RepeatingEvent, float> played = new Dictionary<RepeatingEvent, float>();

        static Animator()
        {
            Host.FrameStarted += RaiseDueEvents;
            Host.FrameStarted += RaiseRepeatingEvents;
            Host.HostReset += pending.Clear;
            Host.HostReset += animators.Clear;
        }

        public Animator() { animators.Add(this); }

        public float speed { get; set; } = 1f;

        // ---- host-facing: what the controller asset and its clips would hold ----------------------

        /// <summary>
        /// Stands for an animation event on the clip that the trigger plays (while the integer
        /// parameter whenInteger, if named, has the value whenValue): when SetTrigger(trigger) is
        /// called on a live animator, after delay seconds of game time the host sends function to the
        /// animator's GameObject by SendMessage rules. Kept in a serialized field, so clones of a
        /// prefab keep it.
        /// </summary>
        public void AddTriggerEvent(string trigger, float delay, string function, string whenInteger = null, int whenValue = 0)
        {
            triggerEvents.Add(new TriggerEvent { trigger = trigger, delay = delay, function = function, whenInteger = whenInteger, whenValue = whenValue });
        }

        /// <summary>
        /// Stands for an animation event on a looping clip that plays while the float parameter is
        /// above the value (a walk clip's footstep): every period seconds of that play, the host sends
        /// function with argument to the animator's GameObject by SendMessage rules. Kept in a
        /// serialized field, so clones of a prefab keep it.
        /// </summary>
        public void AddRepeatingEvent(string parameter, float above, float period, string function, int argument)
        {
            repeatingEvents.Add(new RepeatingEvent { parameter = parameter, above = above, period = period, function = function, argument = argument });
        }

        /// <summary>Sets the state that a layer reports: its tag and, if clipLength is above zero, a clip of that length named stateName.</summary>
        public void SetCurrentState(int layer, string stateName, string tag, float clipLength)
        {
            states.RemoveAll(s => s.layer == layer);
            AnimationClip clip = clipLength > 0f ? new AnimationClip { name = stateName, clipLength = clipLength } : null;
            states.Add(new LayerState { layer = layer, tag = tag ?? "", clip = clip });
        }

        // ---- parameters ---------------------------------------------------------------------------

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }

        /// <summary>Sets the trigger; one with registered events is consumed by playing them.</summary>
        public void SetTrigger(string name)
        {
            bools[name] = true;
            if (destroyed || gameObject == null || gameObject.isAsset || !isActiveAndEnabled) return;
            bool played = false;
            foreach (TriggerEvent e in triggerEvents)
                if (e.trigger == name && (e.whenInteger == null || ints.TryGetValue(e.whenInteger, out int v) && v == e.whenValue))
                {
                    pending.Add(new Pending { animator = this, due = Time.time + e.delay, ev = e });
                    played = true;
                }
            if (played) bools[name] = false;
        }

        // ---- states and IK ------------------------------------------------------------------------

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            LayerState s = states.FirstOrDefault(x => x.layer == layerIndex);
            return new AnimatorStateInfo { stateTag = s == null ? "" : s.tag };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            LayerState s = states.FirstOrDefault(x => x.layer == layerIndex);
            return s == null || s.clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clipValue = s.clip } };
        }

        /// <summary>No clip plays, so there is no pose to bend.</summary>
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }

        static void RaiseDueEvents()
        {
            foreach (Pending p in pending.Where(x => x.due <= Time.time + 1e-5f).ToArray())
            {
                pending.Remove(p);
                Animator a = p.animator;
                if (a.destroyed || a.gameObject == null || !a.isActiveAndEnabled) continue;
                a.Raise(p.ev.function, null);
            }
        }

        /// <summary>A looping clip's event comes each period of the time its parameter holds; the clip starts over when it holds again.</summary>
        static void RaiseRepeatingEvents()
        {
            animators.RemoveAll(a => a.destroyed);
            foreach (Animator a in animators.ToArray())
            {
                if (a.repeatingEvents.Count == 0 || a.gameObject == null || a.gameObject.isAsset || !a.isActiveAndEnabled) continue;
                foreach (RepeatingEvent e in a.repeatingEvents)
                {
                    if (a.GetFloat(e.parameter) <= e.above) { a.played.Remove(e); continue; }
                    float time;
                    a.played.TryGetValue(e, out time);
                    time += Time.deltaTime * a.speed;
                    if (time >= e.period)
                    {
                        time -= e.period;
                        a.Raise(e.function, e.argument);
                    }
                    a.played[e] = time;
                }
            }
        }

        /// <summary>Sends an animation event's function to the animator's GameObject, with its argument if the receiver takes one.</summary>
        void Raise(string function, object argument)
        {
            bool received = false;
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
                if (!mb.destroyed) received |= Messages.Send(mb, function, argument);
            if (!received) Debug.LogError("'" + gameObject.name + "' AnimationEvent '" + function + "' has no receiver!");
        }
    }
}
