// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (shortcuts, enabled, coroutines,
// print), written for this project's scripts; not the engine's code.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject owner;
        public GameObject gameObject { get { return owner; } internal set { owner = value; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        public Renderer renderer { get { return owner.GetComponent<Renderer>(); } }
        public Collider collider { get { return owner.GetComponent<Collider>(); } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public void SendMessage(string methodName) { owner.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        /// <summary>
        /// Setting enabled here only stores the flag and calls neither OnEnable nor OnDisable
        /// itself, unlike Unity, which calls them when enabled changes on an active object.
        /// </summary>
        public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
        public bool isActiveAndEnabled { get { return enabledFlag && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Begin(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result;
            if (!Engine.TryCall(this, methodName, value, out result) || !(result is IEnumerator))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Coroutine.Begin(this, (IEnumerator)result, methodName);
        }
        public void StopCoroutine(string methodName) { Coroutine.Stop(this, c => c.methodName == methodName); }
        public void StopCoroutine(Coroutine routine) { Coroutine.Stop(this, c => c == routine); }
    }
}
