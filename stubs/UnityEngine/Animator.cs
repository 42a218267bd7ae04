// Stand-in for the Unity engine's Animator: no animation runs; the animation events that a controller would
// call come from the scene through Animator.AddEvent (stand-in-only API), written for this project's scripts;
// not the engine's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) { return state == name; }
    }

    public class Animator : Behaviour
    {
        internal class AnimEvent
        {
            public string key, method;
            public object argument;
            public float delay;
        }

        sealed class Pending
        {
            public Animator animator;
            public AnimEvent ev;
            public float due;
            public int frame;
            public bool fromState;
        }

        static readonly List<Pending> pending = new List<Pending>();

        List<AnimEvent> events = new List<AnimEvent>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        string currentState = "";

        // The scene's stand-in for the controller: when trigger or state triggerOrState is set or played, the
        // method is sent to this object after delay seconds (at least one frame later).
        public void AddEvent(string triggerOrState, string method, object argument = null, float delay = 0f)
        {
            events.Add(new AnimEvent { key = triggerOrState, method = method, argument = argument, delay = delay });
        }

        public void SetTrigger(string name)
        {
            // A trigger is a flag: set again before its transition is taken, it still makes one transition.
            if (pending.Exists(p => p.animator == this && !p.fromState && p.ev.key == name)) return;
            Schedule(name, false);
        }
        public void ResetTrigger(string name)
        {
            pending.RemoveAll(p => p.animator == this && !p.fromState && p.ev.key == name);
        }
        public void Play(string stateName) { Play(stateName, -1); }
        public void Play(string stateName, int layer)
        {
            // The controller jumps to the state: what the state before it or its pending triggers would still
            // have called does not come.
            pending.RemoveAll(p => p.animator == this);
            currentState = stateName;
            Schedule(stateName, true);
        }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bool b; return bools.TryGetValue(name, out b) && b; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { state = currentState }; }

        void Schedule(string key, bool fromState)
        {
            foreach (AnimEvent ev in events)
                if (ev.key == key)
                    pending.Add(new Pending { animator = this, ev = ev, due = Time.time + ev.delay, frame = Engine.FrameCount, fromState = fromState });
        }

        internal static void ResetEvents() { pending.Clear(); }

        internal static void RunDueEvents()
        {
            foreach (Pending p in pending.ToArray())
            {
                if (Engine.FrameCount <= p.frame || Time.time < p.due - 0.00001f) continue;
                pending.Remove(p);
                if (p.animator == null || !p.animator.isActiveAndEnabled) continue;
                if (p.ev.argument != null) p.animator.gameObject.SendMessage(p.ev.method, p.ev.argument);
                else p.animator.gameObject.SendMessage(p.ev.method);
            }
        }
    }
}
