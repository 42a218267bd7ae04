// Small working replacement for the iTween tween library, written for this project's scripts; not
// iTween's code. Only what the scripts call: Hash, ScaleTo, ScaleFrom, MoveTo, PunchScale and EaseType.
// Each tween is an iTween component on the target that advances in Update by Time.deltaTime over
// "time" after "delay" with the easing, changes only the axes given ("x", "y", "z"), works on the
// local position when "islocal" is true (scale is always local), and on completion sends "oncomplete"
// to "oncompletetarget" or else to the tweened object. Hash keys match in any case. A tween that
// starts running replaces a running tween of the same kind (scale, move, punch) on the object.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeInQuad,
        easeOutQuad,
        easeInOutQuad,
        easeInBack,
        easeOutBack,
        easeOutExpo,
    }

    private enum Kind { Scale, Move, Punch }

    // The tweens now running (past their delay), so a new one can replace the one of its kind.
    private static readonly List<iTween> running = new List<iTween>();

    private Kind kind;
    private float time = 1f;
    private float delay;
    private EaseType easeType = EaseType.easeOutExpo;
    private bool isLocal;
    private bool[] axes = new bool[3];
    private Vector3 from;
    private Vector3 to;
    private Vector3 punchAmount;
    private string onComplete;
    private GameObject onCompleteTarget;
    private float elapsed;
    private bool isRunning;
    private bool isDone;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        if (args.Length % 2 != 0)
        {
            Debug.LogError("iTween: Hash needs an even number of arguments");
            return table;
        }
        for (int i = 0; i < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Scale);
    }

    /// <summary>Sets the scale to the given axes at once and tweens back to the scale it had.</summary>
    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        var values = Normalize(args);
        Vector3 original = target.transform.localScale;
        Vector3 start = original;
        for (int i = 0; i < 3; i++)
        {
            object v;
            if (values.TryGetValue(AxisName(i), out v))
            {
                start[i] = Convert.ToSingle(v);
                values[AxisName(i)] = original[i];
            }
        }
        target.transform.localScale = start;
        Launch(target, values, Kind.Scale);
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move);
    }

    /// <summary>Shakes the scale by amount, dying away over time, and returns it to where it was.</summary>
    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        values["time"] = time;
        iTween tween = Launch(target, values, Kind.Punch);
        tween.punchAmount = amount;
    }

    private static iTween Launch(GameObject target, Hashtable args, Kind kind)
    {
        return Launch(target, Normalize(args), kind);
    }

    private static iTween Launch(GameObject target, Dictionary<string, object> values, Kind kind)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        object v;
        if (values.TryGetValue("time", out v)) tween.time = Convert.ToSingle(v);
        if (values.TryGetValue("delay", out v)) tween.delay = Convert.ToSingle(v);
        if (values.TryGetValue("islocal", out v)) tween.isLocal = Convert.ToBoolean(v);
        if (values.TryGetValue("easetype", out v)) tween.easeType = ParseEase(v);
        if (values.TryGetValue("oncomplete", out v)) tween.onComplete = v as string;
        if (values.TryGetValue("oncompletetarget", out v)) tween.onCompleteTarget = v as GameObject;
        for (int i = 0; i < 3; i++)
        {
            if (values.TryGetValue(AxisName(i), out v))
            {
                tween.axes[i] = true;
                tween.to[i] = Convert.ToSingle(v);
            }
        }
        return tween;
    }

    private static Dictionary<string, object> Normalize(Hashtable args)
    {
        var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        foreach (DictionaryEntry entry in args)
        {
            values[entry.Key.ToString()] = entry.Value;
        }
        return values;
    }

    private static string AxisName(int i)
    {
        return i == 0 ? "x" : i == 1 ? "y" : "z";
    }

    private static EaseType ParseEase(object value)
    {
        if (value is EaseType)
        {
            return (EaseType)value;
        }
        EaseType ease;
        if (value != null && Enum.TryParse(value.ToString(), true, out ease))
        {
            return ease;
        }
        Debug.LogError("iTween: unknown easeType " + value);
        return EaseType.easeOutExpo;
    }

    private void Update()
    {
        if (isDone)
        {
            return;
        }
        elapsed += Time.deltaTime;
        if (elapsed < delay)
        {
            return;
        }
        if (!isRunning)
        {
            Begin();
        }
        float t = time <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / time);
        Apply(t);
        if (t >= 1f)
        {
            Complete();
        }
    }

    private void Begin()
    {
        running.RemoveAll(other => other == null);
        foreach (iTween other in running.ToArray())
        {
            if (other.gameObject == gameObject && other.kind == kind)
            {
                other.Stop();
            }
        }
        isRunning = true;
        running.Add(this);
        from = kind == Kind.Move ? Position : transform.localScale;
    }

    private void Stop()
    {
        if (kind == Kind.Punch)
        {
            transform.localScale = from;
        }
        isRunning = false;
        isDone = true;
        running.Remove(this);
        Destroy(this);
    }

    private Vector3 Position
    {
        get { return isLocal ? transform.localPosition : transform.position; }
        set
        {
            if (isLocal) transform.localPosition = value;
            else transform.position = value;
        }
    }

    private void Apply(float t)
    {
        if (kind == Kind.Punch)
        {
            float p = Punch(t);
            transform.localScale = new Vector3(from.x + punchAmount.x * p, from.y + punchAmount.y * p, from.z + punchAmount.z * p);
            return;
        }
        float e = Ease(easeType, t);
        Vector3 current = kind == Kind.Move ? Position : transform.localScale;
        for (int i = 0; i < 3; i++)
        {
            if (axes[i])
            {
                current[i] = from[i] + (to[i] - from[i]) * e;
            }
        }
        if (kind == Kind.Move) Position = current;
        else transform.localScale = current;
    }

    private void Complete()
    {
        isRunning = false;
        isDone = true;
        running.Remove(this);
        Destroy(this);
        if (string.IsNullOrEmpty(onComplete))
        {
            return;
        }
        GameObject receiver = onCompleteTarget != null ? onCompleteTarget : gameObject;
        if (receiver != null)
        {
            receiver.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>A shake that dies away and is back at zero at both ends.</summary>
    private static float Punch(float t)
    {
        if (t <= 0f || t >= 1f)
        {
            return 0f;
        }
        return Mathf.Pow(2f, -10f * t) * Mathf.Sin(t * 2f * Mathf.PI / 0.3f);
    }

    private static float Ease(EaseType ease, float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case EaseType.easeInQuad:
                return t * t;
            case EaseType.easeOutQuad:
                return 1f - (1f - t) * (1f - t);
            case EaseType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case EaseType.easeInBack:
                return t * t * ((s + 1f) * t - s);
            case EaseType.easeOutBack:
                float u = t - 1f;
                return u * u * ((s + 1f) * u + s) + 1f;
            case EaseType.easeOutExpo:
                return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            default:
                return t;
        }
    }
}
