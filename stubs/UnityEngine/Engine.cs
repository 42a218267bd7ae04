// The frame loop of the engine stand-in (scene list, Awake/Start/Update order, destroys, message calls),
// written for this project's scripts; not the engine's code. Stand-in-only API: Reset, LoadScene, Frame,
// Run, QuitRequested, Output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
        static bool sceneLoaded;
        static long fixedSteps;

        public static Action<string> Output = Console.WriteLine;
        public static bool QuitRequested { get; internal set; }
        internal static int FrameCount;
        internal static bool InEndOfFrame;

        public static void Reset()
        {
            foreach (GameObject go in all.ToArray()) MarkDestroyed(go);
            all.Clear();
            pendingDestroys.Clear();
            sceneLoaded = false;
            QuitRequested = false;
            FrameCount = 0;
            fixedSteps = 0;
            Time.Reset();
            Screen.Reset();
            Input.Reset();
            Coroutine.Reset();
            Resources.Reset();
            Animator.ResetEvents();
        }

        public static void LoadScene()
        {
            sceneLoaded = true;
            foreach (GameObject go in SceneObjects())
                if (go.transform.parentTransform == null) WakeUp(go);
        }

        public static void Run(float seconds)
        {
            float end = Time.time + seconds - 0.0001f;
            while (Time.time < end) Frame();
        }

        public static void Frame()
        {
            FrameCount++;
            Time.Advance();
            Input.BeginFrame();
            CallStarts();
            while ((fixedSteps + 1) * Time.fixedDeltaTime <= Time.time + 0.00001f)
            {
                fixedSteps++;
                Time.BeginFixed(fixedSteps * Time.fixedDeltaTime);
                foreach (MonoBehaviour mb in Behaviours()) if (Live(mb)) Call(mb, "FixedUpdate");
                Time.EndFixed();
            }
            Input.SendMouseEvents();
            CallStarts();
            foreach (MonoBehaviour mb in Behaviours()) if (Live(mb)) Call(mb, "Update");
            // Animator events fire here before the coroutines resumed by yield null or
            // WaitForSeconds. In Unity's frame order those coroutines resume first, and animation
            // events fire later, in the internal animation update before LateUpdate.
            Animator.RunDueEvents();
            Coroutine.RunPhase(false);
            CallStarts();
            foreach (MonoBehaviour mb in Behaviours()) if (Live(mb)) Call(mb, "LateUpdate");
            InEndOfFrame = true;
            Coroutine.RunPhase(true);
            InEndOfFrame = false;
            // Destroys run after the end-of-frame coroutines here, so those coroutines still see
            // objects destroyed during the frame. Unity carries out such destroys before
            // rendering, and rendering comes before WaitForEndOfFrame resumes.
            RunDestroys();
            Input.EndFrame();
        }

        static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.started && mb.isActiveAndEnabled; }

        static void CallStarts()
        {
            for (int pass = 0; pass < 20; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in Behaviours())
                {
                    if (mb.destroyed || mb.started || !mb.awoken || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    any = true;
                    CallMaybeCoroutine(mb, "Start");
                }
                if (!any) break;
            }
        }

        // ---- the scene ----
        internal static void Track(GameObject go) { all.Add(go); }
        internal static void RemoveFromScene(GameObject go)
        {
            while (go.transform.parentTransform != null) go = go.transform.parentTransform.gameObject;
            go.isAsset = true;
        }

        internal static List<GameObject> SceneObjects()
        {
            var list = new List<GameObject>(all.Count);
            foreach (GameObject go in all)
                if (!go.destroyed && !go.transform.root.gameObject.isAsset) list.Add(go);
            return list;
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
            }
            return list;
        }

        // Awake for the not yet awoken behaviours of an active object and its active children, once the scene is loaded.
        internal static void WakeUp(GameObject go)
        {
            if (!sceneLoaded || go == null || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.awoken || mb.destroyed) continue;
                mb.awoken = true;
                CallMaybeCoroutine(mb, "Awake");
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeFlag) WakeUp(child.gameObject);
        }

        // ---- destroys ----
        internal static void ScheduleDestroy(Object obj, float when)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, when));
        }

        static void RunDestroys()
        {
            var due = pendingDestroys.FindAll(p => p.Value <= Time.time + 0.00001f);
            pendingDestroys.RemoveAll(p => p.Value <= Time.time + 0.00001f);
            foreach (var p in due) if (!p.Key.destroyed) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                go.transform.SetParentRaw(null);
                MarkDestroyed(go);
            }
            else if (comp is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
            }
            else if (comp != null)
            {
                comp.gameObject.components.Remove(comp);
                comp.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) MarkDestroyed(child.gameObject);
            foreach (Component c in go.components) c.destroyed = true;
            go.destroyed = true;
            all.Remove(go);
        }

        // ---- calling the scripts' methods by name (private ones too) ----
        static MethodInfo[] Methods(Type type, string name)
        {
            string key = type.FullName + "::" + name;
            MethodInfo[] found;
            if (methodCache.TryGetValue(key, out found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
                        && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
                        list.Add(m);
            found = list.ToArray();
            methodCache[key] = found;
            return found;
        }

        internal static void Call(MonoBehaviour mb, string name) { object r; TryCall(mb, name, null, out r); }

        static void CallMaybeCoroutine(MonoBehaviour mb, string name)
        {
            object r;
            if (TryCall(mb, name, null, out r) && r is IEnumerator) Coroutine.Begin(mb, (IEnumerator)r, null);
        }

        // SendMessage's call: a coroutine method is started as a coroutine.
        internal static bool Invoke(MonoBehaviour mb, string name, object arg, bool startCoroutines)
        {
            object r;
            if (!TryCall(mb, name, arg, out r)) return false;
            if (startCoroutines && r is IEnumerator) Coroutine.Begin(mb, (IEnumerator)r, name);
            return true;
        }

        // Calls the method with the argument (or with none); exceptions are logged, as the engine does.
        internal static bool TryCall(MonoBehaviour mb, string name, object arg, out object result)
        {
            result = null;
            MethodInfo best = null;
            foreach (MethodInfo m in Methods(mb.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType || ps[0].ParameterType.IsGenericType : ps[0].ParameterType.IsInstanceOfType(arg)))
                { best = m; break; }
                if (ps.Length == 0 && best == null) best = m;
            }
            if (best == null)
            {
                foreach (MethodInfo m in Methods(mb.GetType(), name))
                    if (m.GetParameters().Length == 1 && arg == null) best = m;
                if (best == null) return false;
            }
            object[] args = best.GetParameters().Length == 0 ? null
                : new[] { arg ?? (best.GetParameters()[0].ParameterType.IsValueType ? Activator.CreateInstance(best.GetParameters()[0].ParameterType) : null) };
            try { result = best.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }
    }
}
