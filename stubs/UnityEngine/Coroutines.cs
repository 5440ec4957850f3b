// Stand-in for Unity's coroutine types (plain engine stand-in): Coroutine runs an IEnumerator one
// step a frame and honours the yield instructions below; EngineLoop steps them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour owner;
        internal bool finished;
        internal bool waitsForEndOfFrame;
        object waitingOn;
        float waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }

        /// <summary>True while the current yield instruction still holds the coroutine.</summary>
        internal bool Waiting(bool endOfFrame)
        {
            if (waitsForEndOfFrame) return !endOfFrame;
            if (endOfFrame) return true;
            switch (waitingOn)
            {
                case null: return false;
                case WaitForSeconds _: return Time.time < waitUntil;
                case Coroutine other: return !other.finished;
                case AsyncOperation op: return !op.isDone;
                default: return false;
            }
        }

        /// <summary>Runs the routine up to its next yield.</summary>
        internal void Advance()
        {
            waitsForEndOfFrame = false;
            waitingOn = null;
            while (!finished && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (finished) return;
                if (!more) { stack.Pop(); continue; }
                object current = top.Current;
                switch (current)
                {
                    case IEnumerator nested: stack.Push(nested); continue; // CustomYieldInstructions too: MoveNext is keepWaiting
                    case WaitForSeconds w: waitUntil = Time.time + w.seconds; break;
                    case WaitForEndOfFrame _: waitsForEndOfFrame = true; break;
                }
                waitingOn = current;
                return;
            }
            Finish();
        }

        void Finish()
        {
            finished = true;
            owner.coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    /// <summary>An operation that completes over frames (scene loads); EngineLoop advances it.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// This is a plain event in this stub, so a handler added after Complete never runs; Unity
        /// calls a handler that is registered after completion at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
