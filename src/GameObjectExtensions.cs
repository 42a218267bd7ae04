/*
 * Finds descendants by a slash-separated path, taking one direct child per segment and returning
 * null as soon as any step is missing. The GameObject and component overloads delegate to the
 * Transform version.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    // Get a component of a child using a path, e.g. gameObject.ComponentAt<Image>("Canvas/TutorialHighlight")
    public static T ComponentAt<T>(this GameObject gameObject, string path) where T : Component
    {
        GameObject go = gameObject.ChildAt(path);
        if (go == null)
        {
            return null;
        }
        return go.GetComponent<T>();
    }

    public static GameObject ChildAt(this GameObject gameObject, string path)
    {
        Transform trans = gameObject.transform.ChildAt(path);
        if (trans == null)
        {
            return null;
        }
        return trans.gameObject;
    }

    public static Transform ChildAt(this Transform transform, string path)
    {
        // A null or empty path yields null, not the starting transform.
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }

        // Each segment is looked up only among the current transform's direct children, so
        // "Canvas/TutorialHighlight" needs TutorialHighlight directly under Canvas.
        string[] node = path.Split(new char[] { '/' });
        Transform t = transform;

        foreach (var name in node)
        {
            t = t.FindChild(name);
            if (t == null)
            {
                return null;
            }
        }

        return t;
    }
}
