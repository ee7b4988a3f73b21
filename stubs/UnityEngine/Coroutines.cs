// Stand-in for Unity's coroutines and their yield instructions; waits of seconds end in the order of
// their ends.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator Root;
        internal string MethodName;
        internal object waitingOn;
        internal float resumeAt;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        /// <summary>
        /// Reset is not virtual here, unlike Unity's CustomYieldInstruction, where subclasses can
        /// override it.
        /// </summary>
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        /// <summary>
        /// The wait is timed against Time.unscaledTime here, whereas Unity's WaitForSecondsRealtime
        /// times it against Time.realtimeSinceStartup.
        /// </summary>
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        public override bool keepWaiting { get { return Time.unscaledTime < until - 1e-5f; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    /// <summary>
    /// Only isDone and progress are given, and progress jumps from 0 to 1 when finished; Unity's
    /// AsyncOperation reports progress in between and also has allowSceneActivation, priority and a
    /// completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool finished;
        public bool isDone { get { return finished; } }
        public float progress { get { return finished ? 1f : 0f; } }
    }

    internal static class Coroutines
    {
        internal enum Phase { FixedUpdate, Update, EndOfFrame }

        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Clear() { running.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, Root = routine, MethodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in running.ToArray())
                if (c.owner == (object)owner && which(c)) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
        }

        /// <summary>
        /// Resumes the coroutines whose wait is over; those waiting out seconds go in the order their
        /// waits end, as Unity's delayed calls do.
        /// </summary>
        internal static void Resume(Phase phase)
        {
            Coroutine[] due = running.ToArray();
            if (phase == Phase.Update) due = due.OrderBy(c => c.waitingOn is WaitForSeconds ? c.resumeAt : float.NegativeInfinity).ToArray();
            foreach (Coroutine c in due)
            {
                if (c.done) continue;
                if (c.owner.destroyed) { Finish(c); continue; }
                if (Ready(c, phase)) Step(c);
            }
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            object w = c.waitingOn;
            if (w is WaitForFixedUpdate) return phase == Phase.FixedUpdate;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Update) return false;
            if (w is WaitForSeconds) return Time.time >= c.resumeAt - 1e-5f;
            if (w is Coroutine other) return other.done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is CustomYieldInstruction custom) return !custom.keepWaiting;
            return true;
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Host.LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitingOn = current;
                if (current is WaitForSeconds wait) c.resumeAt = Time.time + wait.seconds;
                return;
            }
        }
    }
}
