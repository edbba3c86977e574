// Stand-in for the iTween plug-in: the tweens the project's code calls really move over their
// time, with delay, islocal, the ease types used, and onupdate/oncomplete messages. See README.md.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Each static call destroys any running tween of the same kind on the target, then adds an iTween
/// component that reads time (one second by default), delay, islocal and easetype from a hashtable
/// whose keys Hash has lowercased. The From calls jump straight to the end values and tween back to
/// the pose they found. The other calls take their start and end on the first Update after the
/// delay. Each frame eases between the two, turns rotations by the shorter angle, sends onupdate,
/// and at the end destroys the component and sends oncomplete. Stop destroys tweens at once,
/// without sending oncomplete.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType { easeOutExpo, linear, easeOutBounce, easeInOutSine, easeInQuad, easeOutQuad, easeInOutQuad, spring, punch }

    enum Kind { Move, Scale, Rotate, PunchScale }

    Kind _kind;
    Hashtable _args;
    bool _local, _begun;
    float _time, _delay, _elapsed;
    EaseType _ease;
    Vector3 _from, _to, _movedBy;

    /// <summary>Keys are kept in lower case: the code writes both "easeType" and "easetype".</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[((string)args[i]).ToLowerInvariant()] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args, false, false); }
    public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, Kind.Move, args, true, false); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, Kind.Move, args, false, true); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args, false, false); }
    public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args, true, false); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Kind.Rotate, args, false, false); }
    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, Kind.PunchScale, args, false, false); }

    public static void Stop(GameObject target) { Stop(target, false); }

    public static void Stop(GameObject target, bool includeChildren)
    {
        iTween[] tweens = includeChildren ? target.GetComponentsInChildren<iTween>(true) : target.GetComponents<iTween>();
        foreach (iTween t in tweens) DestroyImmediate(t);
    }

    static void Launch(GameObject target, Kind kind, Hashtable args, bool from, bool by)
    {
        // A new tween of the same kind replaces the running one.
        foreach (iTween old in target.GetComponents<iTween>().Where(t => t._kind == kind)) DestroyImmediate(old);
        iTween tw = target.AddComponent<iTween>();
        tw._kind = kind;
        tw._args = args;
        tw._local = args.ContainsKey("islocal") && (bool)args["islocal"];
        tw._time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tw._delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        tw._ease = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : kind == Kind.PunchScale ? EaseType.punch : EaseType.easeOutExpo;
        if (from)
        {
            // The object jumps to the given values and tweens back to where it was.
            Vector3 current = tw.Current;
            tw.Apply(tw.Target(current));
            tw._to = current;
            tw._from = tw.Current;
            tw._begun = true;
        }
        else if (by)
        {
            tw._args = (Hashtable)args.Clone();
            tw._args["by"] = true;
        }
    }

    Vector3 Current
    {
        get
        {
            switch (_kind)
            {
                case Kind.Move: return _local ? transform.localPosition : transform.position;
                case Kind.Rotate: return _local ? transform.localEulerAngles : transform.eulerAngles;
                default: return transform.localScale;
            }
        }
    }

    void Apply(Vector3 v)
    {
        switch (_kind)
        {
            case Kind.Move:
                if (_local) transform.localPosition = v; else transform.position = v;
                break;
            case Kind.Rotate:
                if (_local) transform.localEulerAngles = v; else transform.eulerAngles = v;
                break;
            default:
                transform.localScale = v;
                break;
        }
    }

    /// <summary>The end values: a whole vector (or a transform's), else x, y, z over the current.</summary>
    Vector3 Target(Vector3 current)
    {
        string whole = _kind == Kind.Move ? "position" : _kind == Kind.Rotate ? "rotation" : _kind == Kind.Scale ? "scale" : "amount";
        bool by = _args.ContainsKey("by");
        if (by && _args.ContainsKey("amount")) return current + (Vector3)_args["amount"];
        if (_args.ContainsKey(whole))
        {
            object v = _args[whole];
            Transform t = v as Transform;
            if (t != null) return _kind == Kind.Move ? (_local ? t.localPosition : t.position) : _kind == Kind.Rotate ? t.eulerAngles : t.localScale;
            return (Vector3)v;
        }
        Vector3 r = by || _kind == Kind.PunchScale ? Vector3.zero : current;
        if (_args.ContainsKey("x")) r.x = Convert.ToSingle(_args["x"]);
        if (_args.ContainsKey("y")) r.y = Convert.ToSingle(_args["y"]);
        if (_args.ContainsKey("z")) r.z = Convert.ToSingle(_args["z"]);
        return by ? current + r : r;
    }

    void Update()
    {
        if (_delay > 0)
        {
            _delay -= Time.deltaTime;
            if (_delay > 0) return;
        }
        if (!_begun)
        {
            _begun = true;
            _from = Current;
            _to = Target(_from);
        }
        _elapsed += Time.deltaTime;
        float t = _time <= 0 ? 1f : Mathf.Clamp01(_elapsed / _time);
        if (_args.ContainsKey("by"))
        {
            // MoveBy moves by the increment of each frame, so other moves of the object add up.
            Vector3 offset = (_to - _from) * Ease(t);
            Apply(Current + offset - _movedBy);
            _movedBy = offset;
        }
        else if (_kind == Kind.PunchScale) Apply(_from + _to * Punch(t));
        else if (_kind == Kind.Rotate) Apply(new Vector3(AngleLerp(_from.x, _to.x, Ease(t)), AngleLerp(_from.y, _to.y, Ease(t)), AngleLerp(_from.z, _to.z, Ease(t))));
        else Apply(Vector3.LerpUnclamped(_from, _to, Ease(t)));
        Send("onupdate", "onupdatetarget", "onupdateparams");
        if (t >= 1f)
        {
            if (_kind == Kind.PunchScale) Apply(_from);
            Destroy(this);
            Send("oncomplete", "oncompletetarget", "oncompleteparams");
        }
    }

    void Send(string method, string target, string param)
    {
        if (!_args.ContainsKey(method)) return;
        GameObject to = _args.ContainsKey(target) ? (GameObject)_args[target] : gameObject;
        if (to != null) to.SendMessage((string)_args[method], _args[param], SendMessageOptions.DontRequireReceiver);
    }

    static float AngleLerp(float a, float b, float t)
    {
        float d = Mathf.Repeat(b - a + 180f, 360f) - 180f;
        return a + d * t;
    }

    static float Punch(float t)
    {
        return t >= 1f ? 0f : Mathf.Sin(t * Mathf.PI * 6f) * (1f - t);
    }

    float Ease(float t)
    {
        switch (_ease)
        {
            case EaseType.linear: return t;
            case EaseType.easeOutBounce:
                if (t < 1 / 2.75f) return 7.5625f * t * t;
                if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + .75f; }
                if (t < 2.5 / 2.75) { t -= 2.25f / 2.75f; return 7.5625f * t * t + .9375f; }
                t -= 2.625f / 2.75f;
                return 7.5625f * t * t + .984375f;
            case EaseType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1);
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return -t * (t - 2);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
            default: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
        }
    }
}
