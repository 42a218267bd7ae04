/*
 * Records labeled timestamps into fixed 1000-slot arrays: Start resets the log with the '$' label,
 * Set appends one entry, and Print logs each interval and their sum. For example, Start, Set('a'),
 * Set('b') prints "$ -> a" and "a -> b".
 */
using UnityEngine;

public static class Profiler
{
    static int index = 0;
    static float[] times = new float[1000];
    static char[] ids = new char[1000];

    public static void Start()
    {
        index = 0;
        times[0] = Time.realtimeSinceStartup;
        ids[0] = '$';
    }

    public static void Set(char id)
    {
        // The index keeps growing past capacity, so Print caps the interval count at 999 with
        // Mathf.Min.
        if (++index >= times.Length)
        {
            return;
        }
        times[index] = Time.realtimeSinceStartup;
        ids[index] = id;
    }

    public static void Print()
    {
        string s = string.Empty;
        float total = 0;
        int count = Mathf.Min(index, times.Length - 1);
        for (int i = 0; i < count; i++)
        {
            total += times[i + 1] - times[i];
            s += string.Format("{0} -> {1}: {2}\n", ids[i], ids[i + 1], (times[i + 1] - times[i]));
        }
        s += "Total: " + total;
        Debug.Log(s);
    }

    #region Empty methods to allow calling Profiler when its not needed
    public static void Print(char id) { }
    public static void PrintAccumulated() { }
    public static void PrintAccumulated(string id) { }
    #endregion
}
