// Stand-in for iTween: a component added to the target that animates its transform over frame time and fires onstart/onupdate/oncomplete.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad,
        easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart,
        easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine,
        easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc,
        linear, spring, bounce,
        easeInBounce, easeOutBounce, easeInOutBounce,
        easeInBack, easeOutBack, easeInOutBack,
        elastic,
        easeInElastic, easeOutElastic, easeInOutElastic,
        punch
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong
    }

    // What a tween animates; a new tween replaces a running one of the same kind on the object.
    private enum Kind { Move, Rotate, Scale, ShakePosition, ShakeRotation, ShakeScale }

    private Kind kind;
    private Dictionary<string, object> args;
    private bool isLocal;
    private bool ignoreTimeScale;
    private float duration = 1f;
    private float delay;
    private EaseType easeType = EaseType.easeOutExpo;
    private LoopType loopType = LoopType.none;

    private bool started;
    private bool reverse;
    private float elapsed;
    private Vector3 from;
    private Vector3 to;
    private Vector3[] path;

    /// <summary>Builds the argument table from name/value pairs.</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length - 1; i += 2)
        {
            table.Add(args[i], args[i + 1]);
        }
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move, false);
    }

    public static void MoveFrom(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move, true);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Rotate, false);
    }

    public static void RotateFrom(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Rotate, true);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Scale, false);
    }

    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Scale, true);
    }

    public static void ShakePosition(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.ShakePosition, false);
    }

    public static void ShakeRotation(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.ShakeRotation, false);
    }

    public static void ShakeScale(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.ShakeScale, false);
    }

    /// <summary>One step towards the target, meant to be called every frame; "time" is roughly how long it takes.</summary>
    public static void MoveUpdate(GameObject target, Hashtable args)
    {
        StepTowards(target, args, Kind.Move);
    }

    public static void RotateUpdate(GameObject target, Hashtable args)
    {
        StepTowards(target, args, Kind.Rotate);
    }

    public static void ScaleUpdate(GameObject target, Hashtable args)
    {
        StepTowards(target, args, Kind.Scale);
    }

    // ---- launching ----

    private static Dictionary<string, object> Clean(Hashtable args)
    {
        // Keys are matched without case ("isLocal" and "islocal" are the same); numbers become floats.
        Dictionary<string, object> clean = new Dictionary<string, object>();
        if (args == null)
        {
            return clean;
        }
        foreach (DictionaryEntry entry in args)
        {
            object value = entry.Value;
            if (value is int || value is double || value is long || value is short)
            {
                value = Convert.ToSingle(value);
            }
            clean[entry.Key.ToString().ToLowerInvariant()] = value;
        }
        return clean;
    }

    private static void Launch(GameObject target, Hashtable rawArgs, Kind kind, bool isFrom)
    {
        if (target == null)
        {
            return;
        }
        Dictionary<string, object> args = Clean(rawArgs);
        bool local = GetBool(args, "islocal", false);

        if (isFrom)
        {
            // The object jumps to the given values now and tweens back to where it was.
            Vector3 current = Read(target.transform, kind, local);
            Vector3 given = Target(target.transform, args, kind, local, current);
            Write(target.transform, kind, local, given);
            args.Remove("path");
            args.Remove("x");
            args.Remove("y");
            args.Remove("z");
            args["__to"] = current;
        }

        foreach (iTween other in target.GetComponents<iTween>())
        {
            if (other.enabled && other.kind == kind)
            {
                // Conflicting tween: the newer one wins.
                other.enabled = false;
                Destroy(other);
            }
        }

        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.isLocal = local;
        tween.ignoreTimeScale = GetBool(args, "ignoretimescale", false);
        // A "speed" argument, from which iTween works out the duration from the distance to cover,
        // is never read here; only "time" sets the length.
        tween.duration = GetFloat(args, "time", 1f);
        tween.delay = GetFloat(args, "delay", 0f);
        tween.easeType = GetEnum(args, "easetype", EaseType.easeOutExpo);
        tween.loopType = GetEnum(args, "looptype", LoopType.none);
    }

    private static void StepTowards(GameObject target, Hashtable rawArgs, Kind kind)
    {
        if (target == null)
        {
            return;
        }
        Dictionary<string, object> args = Clean(rawArgs);
        bool local = GetBool(args, "islocal", false);
        // iTween's MoveUpdate, RotateUpdate and ScaleUpdate scale "time" by 0.05 (default 0.05)
        // and ease with Mathf.SmoothDamp. This stub uses "time" as given (default 1) and moves the
        // fraction dt/time of the remaining gap on each call. For example, with time 0.5 and a
        // 0.02 s frame, k is 0.04, so each call covers 4% of the gap.
        float time = Mathf.Max(GetFloat(args, "time", 1f), 0.0001f);
        float dt = GetBool(args, "ignoretimescale", false) ? Time.unscaledDeltaTime : Time.deltaTime;
        Vector3 current = Read(target.transform, kind, local);
        Vector3 goal = Target(target.transform, args, kind, local, current);
        float k = Mathf.Clamp01(dt / time);
        Vector3 next;
        if (kind == Kind.Rotate)
        {
            next = new Vector3(Mathf.LerpAngle(current.x, goal.x, k), Mathf.LerpAngle(current.y, goal.y, k), Mathf.LerpAngle(current.z, goal.z, k));
        }
        else
        {
            next = Vector3.Lerp(current, goal, k);
        }
        Write(target.transform, kind, local, next);
    }

    // ---- running ----

    void Update()
    {
        if (args == null)
        {
            return;
        }
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;

        if (!started)
        {
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f)
                {
                    return;
                }
            }
            Begin();
            Callback("onstart");
            // The first step happens on the next frame, as with a freshly started tween.
            return;
        }

        elapsed += dt;
        float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
        Apply(t);
        Callback("onupdate");

        if (t >= 1f)
        {
            Complete();
        }
    }

    private void Begin()
    {
        started = true;
        elapsed = 0f;
        from = Read(transform, kind, isLocal);
        object explicitTo;
        if (args.TryGetValue("__to", out explicitTo))
        {
            to = (Vector3)explicitTo;
        }
        else if (kind == Kind.Move && args.ContainsKey("path"))
        {
            Vector3[] points = ReadPath(args["path"]);
            path = new Vector3[points.Length + 1];
            path[0] = from;
            Array.Copy(points, 0, path, 1, points.Length);
            to = path[path.Length - 1];
        }
        else if (kind == Kind.ShakePosition || kind == Kind.ShakeRotation || kind == Kind.ShakeScale)
        {
            to = Amount(args);
        }
        else
        {
            to = Target(transform, args, kind, isLocal, from);
        }
    }

    private void Apply(float t)
    {
        switch (kind)
        {
            case Kind.ShakePosition:
            case Kind.ShakeRotation:
            case Kind.ShakeScale:
            {
                // Random offsets within the amount, fading out; back at rest at the end.
                Vector3 offset = Vector3.zero;
                if (t < 1f)
                {
                    float fade = 1f - t;
                    offset = new Vector3(UnityEngine.Random.Range(-to.x, to.x) * fade, UnityEngine.Random.Range(-to.y, to.y) * fade, UnityEngine.Random.Range(-to.z, to.z) * fade);
                }
                Write(transform, kind, isLocal, from + offset);
                return;
            }
        }

        float e = Ease(easeType, reverse ? 1f - t : t);
        Vector3 value;
        if (path != null)
        {
            value = PathPoint(path, e);
        }
        else if (kind == Kind.Rotate)
        {
            value = new Vector3(Mathf.LerpAngle(from.x, to.x, e), Mathf.LerpAngle(from.y, to.y, e), Mathf.LerpAngle(from.z, to.z, e));
        }
        else
        {
            value = Vector3.LerpUnclamped(from, to, e);
        }
        Write(transform, kind, isLocal, value);
    }

    private void Complete()
    {
        Callback("oncomplete");
        switch (loopType)
        {
            case LoopType.loop:
                elapsed = 0f;
                Write(transform, kind, isLocal, from);
                break;
            case LoopType.pingPong:
                elapsed = 0f;
                reverse = !reverse;
                break;
            default:
                args = null;
                Destroy(this);
                break;
        }
    }

    private void Callback(string name)
    {
        object callback;
        if (!args.TryGetValue(name, out callback) || callback == null)
        {
            return;
        }
        object parameter;
        args.TryGetValue(name + "params", out parameter);
        Action<object> action = callback as Action<object>;
        if (action != null)
        {
            action(parameter);
            return;
        }
        object receiver;
        GameObject target = gameObject;
        if (args.TryGetValue(name + "target", out receiver) && receiver is GameObject)
        {
            target = (GameObject)receiver;
        }
        if (target != null)
        {
            target.SendMessage(callback.ToString(), parameter, SendMessageOptions.DontRequireReceiver);
        }
    }

    // ---- values ----

    private static Vector3 Read(Transform t, Kind kind, bool local)
    {
        switch (kind)
        {
            case Kind.Move:
            case Kind.ShakePosition:
                return local ? t.localPosition : t.position;
            case Kind.Rotate:
            case Kind.ShakeRotation:
                return local ? t.localEulerAngles : t.eulerAngles;
            default:
                return t.localScale;
        }
    }

    private static void Write(Transform t, Kind kind, bool local, Vector3 value)
    {
        switch (kind)
        {
            case Kind.Move:
            case Kind.ShakePosition:
                if (local) t.localPosition = value; else t.position = value;
                break;
            case Kind.Rotate:
            case Kind.ShakeRotation:
                if (local) t.localEulerAngles = value; else t.eulerAngles = value;
                break;
            default:
                t.localScale = value;
                break;
        }
    }

    // The goal from "position"/"rotation"/"scale" (a Vector3 or a Transform), then "x", "y", "z" over it.
    private static Vector3 Target(Transform t, Dictionary<string, object> args, Kind kind, bool local, Vector3 current)
    {
        string key = kind == Kind.Move ? "position" : (kind == Kind.Rotate ? "rotation" : "scale");
        Vector3 goal = current;
        object value;
        if (kind == Kind.Move && args.TryGetValue("path", out value))
        {
            Vector3[] points = ReadPath(value);
            if (points.Length > 0)
            {
                return points[points.Length - 1];
            }
        }
        if (args.TryGetValue(key, out value))
        {
            if (value is Vector3)
            {
                goal = (Vector3)value;
            }
            else if (value is Transform)
            {
                goal = Read((Transform)value, kind, local);
            }
        }
        goal.x = GetFloat(args, "x", goal.x);
        goal.y = GetFloat(args, "y", goal.y);
        goal.z = GetFloat(args, "z", goal.z);
        return goal;
    }

    private static Vector3 Amount(Dictionary<string, object> args)
    {
        object value;
        Vector3 amount = Vector3.zero;
        if (args.TryGetValue("amount", out value) && value is Vector3)
        {
            amount = (Vector3)value;
        }
        amount.x = Mathf.Abs(GetFloat(args, "x", amount.x));
        amount.y = Mathf.Abs(GetFloat(args, "y", amount.y));
        amount.z = Mathf.Abs(GetFloat(args, "z", amount.z));
        return amount;
    }

    private static Vector3[] ReadPath(object value)
    {
        Vector3[] points = value as Vector3[];
        if (points != null)
        {
            return points;
        }
        Transform[] nodes = value as Transform[];
        if (nodes != null)
        {
            points = new Vector3[nodes.Length];
            for (int i = 0; i < nodes.Length; i++)
            {
                points[i] = nodes[i].position;
            }
            return points;
        }
        return new Vector3[0];
    }

    // A Catmull-Rom curve through every point of the path, t from 0 to 1.
    private static Vector3 PathPoint(Vector3[] points, float t)
    {
        int sections = points.Length - 1;
        if (sections <= 0)
        {
            return points[0];
        }
        float scaled = Mathf.Clamp01(t) * sections;
        int i = Mathf.Min(Mathf.FloorToInt(scaled), sections - 1);
        float u = scaled - i;
        Vector3 p0 = points[Mathf.Max(i - 1, 0)];
        Vector3 p1 = points[i];
        Vector3 p2 = points[i + 1];
        Vector3 p3 = points[Mathf.Min(i + 2, sections)];
        return 0.5f * ((2f * p1) + (-p0 + p2) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (-p0 + 3f * p1 - 3f * p2 + p3) * (u * u * u));
    }

    private delegate bool Parser<T>(string text, out T value);

    // The argument under key, given as a T or as text that parse reads; the fallback when it is missing or unreadable.
    private static T Get<T>(Dictionary<string, object> args, string key, T fallback, Parser<T> parse)
    {
        object value;
        T parsed;
        if (!args.TryGetValue(key, out value) || value == null)
        {
            return fallback;
        }
        if (value is T)
        {
            return (T)value;
        }
        return parse(value.ToString(), out parsed) ? parsed : fallback;
    }

    private static bool GetBool(Dictionary<string, object> args, string key, bool fallback)
    {
        return Get(args, key, fallback, bool.TryParse);
    }

    private static float GetFloat(Dictionary<string, object> args, string key, float fallback)
    {
        return Get(args, key, fallback, (string text, out float f) => float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f));
    }

    // An EaseType / LoopType given as itself or by name (any case).
    private static T GetEnum<T>(Dictionary<string, object> args, string key, T fallback) where T : struct
    {
        return Get(args, key, fallback, (string text, out T e) => Enum.TryParse(text, true, out e));
    }

    // ---- easing, t from 0 to 1 ----

    private static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.easeInQuad: return In(t, 2);
            case EaseType.easeOutQuad: return Out(t, 2);
            case EaseType.easeInOutQuad: return InOut(t, 2);
            case EaseType.easeInCubic: return In(t, 3);
            case EaseType.easeOutCubic: return Out(t, 3);
            case EaseType.easeInOutCubic: return InOut(t, 3);
            case EaseType.easeInQuart: return In(t, 4);
            case EaseType.easeOutQuart: return Out(t, 4);
            case EaseType.easeInOutQuart: return InOut(t, 4);
            case EaseType.easeInQuint: return In(t, 5);
            case EaseType.easeOutQuint: return Out(t, 5);
            case EaseType.easeInOutQuint: return InOut(t, 5);
            case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case EaseType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
            case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case EaseType.easeInOutExpo:
                if (t <= 0f || t >= 1f) return t;
                return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
            case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
            case EaseType.easeOutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
            case EaseType.easeInOutCirc:
                return t < 0.5f ? 0.5f * (1f - Mathf.Sqrt(1f - 4f * t * t)) : 0.5f * (Mathf.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
            case EaseType.spring:
                return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + (1.2f * (1f - t)));
            case EaseType.bounce:
            case EaseType.easeOutBounce: return BounceOut(t);
            case EaseType.easeInBounce: return 1f - BounceOut(1f - t);
            case EaseType.easeInOutBounce: return t < 0.5f ? 0.5f * (1f - BounceOut(1f - 2f * t)) : 0.5f * BounceOut(2f * t - 1f) + 0.5f;
            case EaseType.easeInBack: return t * t * (2.70158f * t - 1.70158f);
            case EaseType.easeOutBack: { float u = t - 1f; return u * u * (2.70158f * u + 1.70158f) + 1f; }
            case EaseType.easeInOutBack:
            {
                const float s = 1.70158f * 1.525f;
                float u = t * 2f;
                if (u < 1f) return 0.5f * (u * u * ((s + 1f) * u - s));
                u -= 2f;
                return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
            }
            case EaseType.easeInElastic:
                if (t <= 0f || t >= 1f) return t;
                return -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * (2f * Mathf.PI) / 0.3f);
            case EaseType.elastic:
            case EaseType.easeOutElastic:
                if (t <= 0f || t >= 1f) return t;
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
            case EaseType.easeInOutElastic:
                if (t <= 0f || t >= 1f) return t;
                return t < 0.5f
                    ? -0.5f * Mathf.Pow(2f, 20f * t - 10f) * Mathf.Sin((20f * t - 11.125f) * (2f * Mathf.PI) / 4.5f)
                    : Mathf.Pow(2f, -20f * t + 10f) * Mathf.Sin((20f * t - 11.125f) * (2f * Mathf.PI) / 4.5f) * 0.5f + 1f;
            case EaseType.punch:
                // Overshoots and settles back at the start.
                if (t <= 0f || t >= 1f) return 0f;
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin(t * (2f * Mathf.PI) / 0.3f);
            default:
                return t;
        }
    }

    private static float In(float t, int power)
    {
        return Mathf.Pow(t, power);
    }

    private static float Out(float t, int power)
    {
        return 1f - Mathf.Pow(1f - t, power);
    }

    private static float InOut(float t, int power)
    {
        return t < 0.5f ? 0.5f * Mathf.Pow(2f * t, power) : 1f - 0.5f * Mathf.Pow(2f - 2f * t, power);
    }

    private static float BounceOut(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }
}
