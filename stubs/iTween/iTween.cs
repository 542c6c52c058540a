// Replacement for iTween: tweens of position, rotation, scale and colour over game time, each one an iTween component on
// its GameObject that runs from Update and removes itself when done. Written from what the game's scripts call.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each static call adds an iTween component that stores its arguments, time (default 1), delay and
/// ease. Its Update waits out the delay, then Begin reads the start value and ends any started
/// tween of the same kind. Each frame after that applies the eased fraction of the time until it
/// reaches 1, and Finish then destroys the component.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeInCubic,
        easeInCirc,
        easeOutQuad,
        easeOutExpo,
        easeOutBack,
        easeOutElastic,
        easeInOutSine,
        easeInOutCubic,
        easeInOutBack
    }

    private enum Kind
    {
        MoveTo,
        MoveBy,
        RotateTo,
        ScaleTo,
        ColorTo
    }

    private Kind _kind;
    private Hashtable _args;
    private float _time;
    private float _delay;
    private EaseType _ease;
    private bool _isLocal;
    private float _clock;
    private bool _started;
    private bool _stopped;
    private Vector3 _from;
    private Vector3 _to;
    private Vector3 _applied;
    private Renderer[] _renderers;
    private Color[] _fromColors;

    public static Hashtable Hash(params object[] args)
    {
        // An odd count throws here, whereas iTween logs an error and returns null.
        if (args.Length % 2 != 0)
            throw new ArgumentException("iTween.Hash needs key/value pairs");
        var hash = new Hashtable();
        for (int i = 0; i < args.Length; i += 2)
            hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.MoveTo, args);
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, Kind.MoveBy, args);
    }

    // MoveAdd and MoveBy both translate by "amount" in the object's own space.
    public static void MoveAdd(GameObject target, Hashtable args)
    {
        Launch(target, Kind.MoveBy, args);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.RotateTo, args);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        Launch(target, Kind.ScaleTo, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.ScaleTo, args);
    }

    // The colour of the materials of the renderers on the object and its children.
    public static void ColorTo(GameObject target, Color color, float time)
    {
        Launch(target, Kind.ColorTo, Hash("color", color, "time", time));
    }

    public static void Stop(GameObject target)
    {
        foreach (var tween in target.GetComponents<iTween>())
        {
            if (!tween._stopped)
                tween.Finish();
        }
    }

    private static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween._kind = kind;
        tween._args = args;
        tween._time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween._delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        // Only an EaseType value works here, whereas iTween also accepts the ease as a string
        // name.
        tween._ease = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
        tween._isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
    }

    private void Update()
    {
        if (_stopped)
            return;
        _clock += Time.deltaTime;
        if (_clock < _delay)
            return;
        if (!_started)
            Begin();
        float t = _time <= 0f ? 1f : Mathf.Clamp01((_clock - _delay) / _time);
        Apply(t >= 1f ? 1f : Ease(_ease, t));
        if (t >= 1f)
            Finish();
    }

    // Starting (after the delay) takes the current value and ends any running tween of the same kind on the object.
    private void Begin()
    {
        _started = true;
        foreach (var other in GetComponents<iTween>())
        {
            if (other != this && other._started && !other._stopped && other._kind == _kind)
                other.Finish();
        }
        var t = transform;
        switch (_kind)
        {
            case Kind.MoveTo:
                _from = _isLocal ? t.localPosition : t.position;
                _to = (Vector3)_args["position"];
                break;
            case Kind.MoveBy:
                _to = (Vector3)_args["amount"];
                break;
            case Kind.RotateTo:
                _from = (_isLocal ? t.localRotation : t.rotation).eulerAngles;
                _to = (Vector3)_args["rotation"];
                break;
            case Kind.ScaleTo:
                _from = t.localScale;
                _to = (Vector3)_args["scale"];
                break;
            case Kind.ColorTo:
                _renderers = Array.FindAll(GetComponentsInChildren<Renderer>(true), r => r.sharedMaterial != null);
                _fromColors = new Color[_renderers.Length];
                for (int i = 0; i < _renderers.Length; i++)
                    _fromColors[i] = _renderers[i].material.color;
                break;
        }
    }

    private void Apply(float e)
    {
        var t = transform;
        switch (_kind)
        {
            case Kind.MoveTo:
                var position = _from + (_to - _from) * e;
                if (_isLocal)
                    t.localPosition = position;
                else
                    t.position = position;
                break;
            case Kind.MoveBy:
                var moved = _to * e;
                t.position += t.rotation * (moved - _applied);
                _applied = moved;
                break;
            case Kind.RotateTo:
                var euler = new Vector3(Angle(_from.x, _to.x, e), Angle(_from.y, _to.y, e), Angle(_from.z, _to.z, e));
                if (_isLocal)
                    t.localRotation = Quaternion.Euler(euler);
                else
                    t.rotation = Quaternion.Euler(euler);
                break;
            case Kind.ScaleTo:
                t.localScale = _from + (_to - _from) * e;
                break;
            case Kind.ColorTo:
                var color = (Color)_args["color"];
                for (int i = 0; i < _renderers.Length; i++)
                {
                    if (_renderers[i] != null)
                        _renderers[i].material.color = Color.Lerp(_fromColors[i], color, e);
                }
                break;
        }
    }

    /// <summary>
    /// No "oncomplete" or other callback argument is read, whereas iTween sends those messages when
    /// a tween ends.
    /// </summary>
    private void Finish()
    {
        _stopped = true;
        Destroy(this);
    }

    // From one angle towards another the short way round.
    private static float Angle(float from, float to, float e)
    {
        float delta = ((to - from) % 360f + 540f) % 360f - 180f;
        return from + delta * e;
    }

    private static float Ease(EaseType ease, float t)
    {
        const float back = 1.70158f;
        switch (ease)
        {
            case EaseType.easeInCubic:
                return t * t * t;
            case EaseType.easeInCirc:
                return 1f - (float)Math.Sqrt(1f - t * t);
            case EaseType.easeOutQuad:
                return t * (2f - t);
            case EaseType.easeOutExpo:
                return 1f - (float)Math.Pow(2, -10 * t);
            case EaseType.easeOutBack:
                return 1f + (back + 1f) * Cube(t - 1f) + back * (t - 1f) * (t - 1f);
            case EaseType.easeOutElastic:
                return t <= 0f ? 0f : (float)(Math.Pow(2, -10 * t) * Math.Sin((10 * t - 0.75) * 2 * Math.PI / 3) + 1);
            case EaseType.easeInOutSine:
                return (1f - (float)Math.Cos(Math.PI * t)) / 2f;
            case EaseType.easeInOutCubic:
                return t < 0.5f ? 4f * t * t * t : 1f - Cube(2f - 2f * t) / 2f;
            case EaseType.easeInOutBack:
                const float b = back * 1.525f;
                return t < 0.5f
                    ? (2f * t) * (2f * t) * ((b + 1f) * 2f * t - b) / 2f
                    : ((2f * t - 2f) * (2f * t - 2f) * ((b + 1f) * (2f * t - 2f) + b) + 2f) / 2f;
            default:
                return t;
        }
    }

    private static float Cube(float x)
    {
        return x * x * x;
    }
}
