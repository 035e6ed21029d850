// Stand-in for Unity's coroutines (UnityEngine.Coroutine, YieldInstruction, WaitForSeconds, WaitWhile, CustomYieldInstruction), written for this port.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Yielded as a nested enumerator: it keeps the coroutine waiting a frame at a time while keepWaiting.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly List<Coroutine> waiters = new List<Coroutine>();
        internal bool finished;
        bool running;
        int waitFrame = -1;
        double resumeTime = -1;
        Coroutine waitingFor;

        Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            owner.coroutines.Add(c);
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }

        internal void Stop()
        {
            if (finished) return;
            finished = true;
            owner.coroutines.Remove(this);
        }

        bool Ready
        {
            get
            {
                if (waitingFor != null) return waitingFor.finished;
                if (resumeTime >= 0) return Engine.Now >= resumeTime - 1e-5;
                return Engine.frameCount > waitFrame;
            }
        }

        internal static void RunFrame()
        {
            foreach (var c in Engine.coroutines.ToArray())
                if (!c.finished && c.Ready) c.Step();
            Engine.coroutines.RemoveAll(c => c.finished);
        }

        // Runs the routine up to its next wait.
        void Step()
        {
            if (finished || running) return;
            running = true;
            waitingFor = null; resumeTime = -1; waitFrame = -1;
            try
            {
                while (!finished)
                {
                    var top = stack.Peek();
                    bool moved;
                    try { moved = top.MoveNext(); }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        Stop();
                        return;
                    }
                    if (finished) return;
                    if (!moved)
                    {
                        stack.Pop();
                        if (stack.Count > 0) continue;
                        Stop();
                        foreach (var w in waiters.ToArray())
                            if (!w.finished && w.waitingFor == this) w.Step();
                        return;
                    }
                    switch (top.Current)
                    {
                        case WaitForSeconds w:
                            // The resume time counts fixed 1/30 s frames through Engine.Now,
                            // whereas Unity's WaitForSeconds follows scaled game time.
                            resumeTime = Engine.Now + w.seconds;
                            return;
                        case Coroutine other:
                            if (other.finished) continue;
                            waitingFor = other;
                            other.waiters.Add(this);
                            return;
                        case IEnumerator nested:
                            stack.Push(nested);
                            continue;
                        // Any other yielded value waits just one frame here; Unity instead holds
                        // the coroutine on instructions such as AsyncOperation or
                        // WaitForEndOfFrame until they complete.
                        default:
                            waitFrame = Engine.frameCount;
                            return;
                    }
                }
            }
            finally { running = false; }
        }
    }
}
