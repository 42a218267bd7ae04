// Stand-in for the Unity engine's GameObject (Find, components, active state, layer, tag, SendMessage), written
// for this project's scripts; not the engine's code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's GameObject: a component list whose first entry is always the Transform, an
    /// active flag checked up the parent chain, component lookup by type, SendMessage sent by
    /// reflection to each MonoBehaviour, and Find by name or slash path. Engine is told when an
    /// object is created, switched on or given a component.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool isAsset;          // a registered prefab (Resources.Register): outside the scene
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] componentTypes) : this(name)
        {
            foreach (Type t in componentTypes) AddComponent(t);
        }
        public GameObject(string name)
        {
            this.name = name;
            Transform t = new Transform();
            t.gameObject = this;
            components.Add(t);
            Engine.Track(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public bool activeSelf { get { return activeFlag; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                Transform t = transform;
                while (true)
                {
                    if (!t.gameObject.activeFlag) return false;
                    if (t.parentTransform == null) return !t.gameObject.isAsset;
                    t = t.parentTransform;
                }
            }
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            if (value) Engine.WakeUp(this);
            else Coroutine.StopInactive();
        }


        internal void ReplaceTransform(Transform t)
        {
            Transform old = transform;
            t.gameObject = this;
            t.CopyFrom(old);
            components[0] = t;
            old.destroyed = true;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(transform)) return transform;
                ReplaceTransform((Transform)Object.CreateInstance(type));
                return transform;
            }
            Component c = (Component)Object.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Engine.WakeUp(this);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                if (Engine.Invoke(mb, methodName, value, true)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            bool rooted = name.StartsWith("/");   // a path starts at a root object
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parentTransform;
                    ok = t != null && t.gameObject.name == parts[i];
                }
                if (ok && (rooted || parts.Length > 1) && t.parentTransform != null) ok = false;
                if (ok) return go;
            }
            return null;
        }

    }
}
