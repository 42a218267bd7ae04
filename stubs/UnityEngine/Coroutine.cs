// Stand-in for the Unity engine's coroutines (Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame,
// WaitForFixedUpdate), written for this project's scripts; not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitFor;
        float resumeAt;
        int yieldFrame;
        bool endOfFrame;

        internal static void Reset() { running.Clear(); }

        internal static Coroutine Begin(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            c.Step();
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in running.ToArray())
                if (c.owner == (object)owner && which(c)) { c.done = true; running.Remove(c); }
        }

        // Runs the script until its next yield and notes what it waits for.
        void Step()
        {
            while (stack.Count > 0 && !done)
            {
                IEnumerator e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(); return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
                waitFor = y;
                yieldFrame = Engine.FrameCount;
                endOfFrame = y is WaitForEndOfFrame;
                if (y is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)y).seconds;
                return;
            }
            Finish();
        }

        // A coroutine that waits for this one goes on at once.
        void Finish()
        {
            done = true;
            running.Remove(this);
            foreach (Coroutine c in running.ToArray())
                if (c.waitFor == (object)this && !c.done) c.Step();
        }

        internal static void StopInactive()
        {
            foreach (Coroutine c in running.ToArray())
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy) { c.done = true; running.Remove(c); }
        }

        bool Ready(bool endPhase)
        {
            if (endOfFrame) return endPhase;
            if (endPhase) return false;
            if (waitFor is Coroutine) return ((Coroutine)waitFor).done;
            if (Engine.FrameCount <= yieldFrame) return false;
            if (waitFor is WaitForSeconds) return Time.time >= resumeAt - 0.00001f;
            if (waitFor != null)
            {
                // Here, any yielded object with a bool isDone property is polled until it is true.
                // Unity waits on isDone only for its own types such as AsyncOperation and waits a
                // single frame for other objects.
                PropertyInfo p = waitFor.GetType().GetProperty("isDone");
                if (p != null && p.PropertyType == typeof(bool)) return (bool)p.GetValue(waitFor);
            }
            return true;
        }

        // One pass over the coroutines that were waiting when the pass began.
        internal static void RunPhase(bool endPhase)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done) continue;
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy) { c.Finish(); continue; }
                if (!c.Ready(endPhase)) continue;
                c.endOfFrame = false;
                c.Step();
            }
        }
    }
}
