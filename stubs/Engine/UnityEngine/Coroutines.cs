// Stand-in for Unity (coroutines and yield instructions): run by the player loop at Unity's points of the frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Wait wait;
        internal object on;
        internal double until;
        internal int mark;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    // Yielded as a nested IEnumerator: waits a frame at a time while keepWaiting.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    // A load that reports progress up to 0.9 over a few frames, then waits for allowSceneActivation to finish.
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal Action activate;
        float amount;

        public float progress { get { return amount; } }
        public bool allowSceneActivation { get; set; } = true;

        internal void Tick()
        {
            if (done) return;
            // In Unity, progress follows the real load; here each tick adds 0.3, so progress
            // reaches 0.9 on the third tick, and activation comes at the earliest on the fourth
            // tick.
            if (amount < 0.9f) amount = Math.Min(0.9f, amount + 0.3f);
            else if (allowSceneActivation)
            {
                activate?.Invoke();
                Finish();
            }
        }

        internal void Finish()
        {
            amount = 1;
            done = true;
        }
    }

    internal enum Wait { Frame, Seconds, EndOfFrame, Fixed, Coroutine, Operation }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        internal static int endOfFrames, fixedSteps;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.inScene || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            running.Add(c);
            Advance(c);
            return c;
        }

        // Runs the coroutine to its next wait; nested IEnumerators run in place.
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; break; }
                if (c.done) break;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object y = top.Current;
                c.on = y;
                c.mark = Time.frame;
                switch (y)
                {
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    case Coroutine other: if (other.done) continue; c.wait = Wait.Coroutine; return;
                    case WaitForSeconds s: c.wait = Wait.Seconds; c.until = Time.now + s.seconds; return;
                    case WaitForEndOfFrame _: c.wait = Wait.EndOfFrame; c.mark = endOfFrames; return;
                    case WaitForFixedUpdate _: c.wait = Wait.Fixed; c.mark = fixedSteps; return;
                    case AsyncOperation _: c.wait = Wait.Operation; return;
                    default: c.wait = Wait.Frame; return;
                }
            }
        }

        static bool Ready(Coroutine c, Wait phase)
        {
            switch (phase)
            {
                case Wait.EndOfFrame: return c.wait == Wait.EndOfFrame && endOfFrames > c.mark;
                case Wait.Fixed: return c.wait == Wait.Fixed && fixedSteps > c.mark;
            }
            switch (c.wait)
            {
                case Wait.Frame: return Time.frame > c.mark;
                case Wait.Seconds: return Time.frame > c.mark && Time.now >= c.until;
                case Wait.Coroutine: return ((Coroutine)c.on).done;
                case Wait.Operation: return ((AsyncOperation)c.on).done;
            }
            return false;
        }

        // Resumes the coroutines whose wait ends at this point of the frame (phase Frame: after Update).
        internal static void Resume(Wait phase)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.owner.destroyed) c.done = true;
                if (!c.done && Ready(c, phase)) Advance(c);
            }
            running.RemoveAll(c => c.done);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && (object)routine.owner == owner) routine.done = true;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running) if ((object)c.owner == owner) c.done = true;
        }

        internal static void Clear()
        {
            foreach (Coroutine c in running) c.done = true;
            running.Clear();
            endOfFrames = fixedSteps = 0;
        }
    }
}
