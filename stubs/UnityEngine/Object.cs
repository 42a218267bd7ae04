// Stand-in for the Unity engine's Object (names, Instantiate as a deep copy, Destroy at the end of the frame,
// destroyed objects equal to null), written for this project's scripts; not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Holds the name and the destroyed flag that every engine object carries. A destroyed object
    /// compares equal to null and converts to false, and Destroy defers removal to Engine.
    /// Instantiate deep-copies a whole GameObject tree: it builds new objects and components first,
    /// while recording each original-to-copy pair in one reference-keyed map. It then copies fields
    /// through that map, so references inside the tree point at the copies and references outside
    /// it stay as they are.
    /// </summary>
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        /// <summary>
        /// Uses the short type name, so a cube prints as "Cube (GameObject)", whereas Unity prints
        /// the full name, "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, Time.time + t);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }

        public static Object Instantiate(Object original) { return Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, position, rotation);
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }

        static Object Clone(Object original, Vector3? pos, Quaternion? rot)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (source == null)
            {
                Object copy = (Object)CreateInstance(original.GetType());
                CopyFields(original, copy, original.GetType(), typeof(Object), new Dictionary<object, object>(ReferenceComparer.Instance), true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceComparer.Instance);
            GameObject root = CopyTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
            {
                Component from = pair.Key as Component;
                if (from == null) continue;
                Component to = (Component)pair.Value;
                Type stop = from is Transform ? typeof(Transform) : typeof(Component);
                CopyFields(from, to, from.GetType(), stop, map, IsEngineType(from.GetType()));
                if (from is Behaviour) ((Behaviour)to).enabledFlag = ((Behaviour)from).enabledFlag;
            }
            Transform rt = root.transform;
            if (pos.HasValue) rt.position = pos.Value;
            if (rot.HasValue) rt.rotation = rot.Value;
            Engine.WakeUp(root);
            return original is Component ? (Object)map[original] : root;
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.activeFlag = source.activeFlag;
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                Component copy;
                if (c is Transform)
                {
                    if (c.GetType() != typeof(Transform)) go.ReplaceTransform((Transform)CreateInstance(c.GetType()));
                    copy = go.transform;
                    Transform t = (Transform)c;
                    go.transform.localPosition = t.localPosition;
                    go.transform.localRotation = t.localRotation;
                    go.transform.localScale = t.localScale;
                }
                else
                {
                    copy = (Component)CreateInstance(c.GetType());
                    copy.gameObject = go;
                    go.components.Add(copy);
                }
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children.ToArray())
            {
                if (child.destroyed || child.gameObject.destroyed) continue;
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        internal static object CreateInstance(Type t)
        {
            return Activator.CreateInstance(t, true);
        }

        internal static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        // Copies the fields declared on type and its bases down to (not including) stop. Engine stand-in
        // types copy every field; the game's types copy what the engine serializes (public or
        // [SerializeField], not [NonSerialized]), so other fields keep their initial values.
        static void CopyFields(object from, object to, Type type, Type stop, Dictionary<object, object> map, bool all)
        {
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly && !engine) continue;
                    if (!(all || engine))
                    {
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        if (!Serializable(f.FieldType)) continue;
                    }
                    f.SetValue(to, CloneValue(f.GetValue(from), map));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (IsEngineType(t)) return true;
            return t.GetCustomAttribute<SerializableAttribute>() != null && !t.IsInterface && !t.IsAbstract;
        }

        static object CloneValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (v is Delegate) return CloneDelegate((Delegate)v, map);
            if (t.IsPrimitive || t.IsEnum || v is string || v is Type) return v;
            if (v is Object)
            {
                object mapped;
                return map.TryGetValue(v, out mapped) ? mapped : v;
            }
            if (t.IsValueType) return v;
            object done;
            // One plain serializable object reached through two fields stays one shared object in
            // the copy here, whereas Unity's serializer, without SerializeReference, gives each
            // field its own copy.
            if (map.TryGetValue(v, out done)) return done;
            if (t.IsArray)
            {
                Array a = (Array)v;
                Array c = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = c;
                for (int i = 0; i < a.Length; i++) c.SetValue(CloneValue(a.GetValue(i), map), i);
                return c;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList c = (IList)Activator.CreateInstance(t);
                map[v] = c;
                foreach (object o in (IList)v) c.Add(CloneValue(o, map));
                return c;
            }
            if (v is IDictionary && t.IsGenericType)
            {
                IDictionary c = (IDictionary)Activator.CreateInstance(t);
                map[v] = c;
                foreach (DictionaryEntry e in (IDictionary)v) c[e.Key] = CloneValue(e.Value, map);
                return c;
            }
            if (IsEngineType(t) || t.GetCustomAttribute<SerializableAttribute>() != null && t.Assembly != typeof(string).Assembly)
            {
                object c = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                map[v] = c;
                CopyFields(v, c, t, typeof(object), map, true);
                return c;
            }
            return v;
        }

        // A listener on an object inside the copied hierarchy (directly or through a lambda's captured
        // variables) is pointed at the copy, as the engine does for serialized listeners.
        static Delegate CloneDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate[] list = d.GetInvocationList();
            if (list.Length > 1)
            {
                Delegate r = null;
                foreach (Delegate one in list) r = Delegate.Combine(r, CloneDelegate(one, map));
                return r;
            }
            object target = d.Target, mapped;
            if (target == null) return d;
            if (target is Object) mapped = map.TryGetValue(target, out mapped) ? mapped : target;
            else if (target.GetType().GetCustomAttribute<System.Runtime.CompilerServices.CompilerGeneratedAttribute>() != null)
            {
                if (!map.TryGetValue(target, out mapped))
                {
                    mapped = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(target.GetType());
                    map[target] = mapped;
                    bool changed = false;
                    foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        object v = f.GetValue(target), c = v is Object || v is Delegate || v != null && v.GetType().GetCustomAttribute<System.Runtime.CompilerServices.CompilerGeneratedAttribute>() != null ? CloneValue(v, map) : v;
                        if (!ReferenceEquals(v, c)) changed = true;
                        f.SetValue(mapped, c);
                    }
                    if (!changed) { map[target] = target; mapped = target; }
                }
            }
            else mapped = target;
            return ReferenceEquals(mapped, target) ? d : Delegate.CreateDelegate(d.GetType(), mapped, d.Method);
        }

        sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
