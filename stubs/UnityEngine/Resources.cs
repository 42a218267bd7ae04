// Stand-in for the Unity engine's Resources and TextAsset: assets registered by the scene (Resources.Register,
// stand-in-only API), text files from Application.dataPath + "/Resources/<path>.txt", and blank placeholders
// for missing art, written for this project's scripts; not the engine's code.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        string content;
        public TextAsset() { content = ""; }
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        internal static void Reset() { assets.Clear(); }

        // A prefab (GameObject) or other asset for Load(path); a registered GameObject leaves the scene.
        public static void Register(string path, Object asset)
        {
            assets[path] = asset;
            if (asset is GameObject) Engine.RemoveFromScene((GameObject)asset);
        }

        public static Object Load(string path) { return Load(path, null); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            Object found;
            if (assets.TryGetValue(path, out found) && !found.destroyed && (type == null || type.IsInstanceOfType(found))) return found;
            string file = Path.Combine(Application.dataPath, "Resources", path + ".txt");
            if ((type == null || type == typeof(TextAsset) || type == typeof(Object)) && File.Exists(file))
            {
                var asset = new TextAsset(File.ReadAllText(file));
                asset.name = Path.GetFileName(path);
                return asset;
            }
            if (type == null || type == typeof(Object))
            {
                if (path.StartsWith("Prefabs/") || path.StartsWith("Levels/")) return null;
                type = typeof(Material);
            }
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            Object blank;
            try { blank = (Object)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { blank = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
            blank.name = Path.GetFileName(path);
            assets[path] = blank;
            return blank;
        }
    }
}
