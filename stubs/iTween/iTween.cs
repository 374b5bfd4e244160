// Small working replacement of the iTween tweening library: the members the game calls, tweening the transform in game time.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeOutExpo, easeInOutExpo, easeOutBounce }

    enum Kind { Move, Rotate, Scale, Shake }

    Kind kind;
    Vector3 from, to;
    float time = 1f, delay, elapsed;
    EaseType easeType = EaseType.easeOutExpo;
    bool running;

    /// <summary>
    /// An odd last argument is dropped here without a message, while iTween logs an error for an
    /// odd count and returns null.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Scale, args, (Vector3)args["scale"]);
    }

    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        Vector3 original = target.transform.localScale;
        target.transform.localScale = (Vector3)args["scale"];
        Launch(target, Kind.Scale, args, original);
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Move, args, (Vector3)args["position"]);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Rotate, args, (Vector3)args["rotation"]);
    }

    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Kind.Shake, Hash("time", time), amount);
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.Halt();
        }
    }

    // A new tween replaces a running one of the same kind on the target, so two never drive one property.
    static void Launch(GameObject target, Kind kind, Hashtable args, Vector3 to)
    {
        foreach (iTween old in target.GetComponents<iTween>())
        {
            if (old.kind == kind)
                old.Halt();
        }
        // Besides the target value, only time, delay and easetype are read from the hash; iTween's
        // other keys, such as oncomplete, islocal or looptype, are ignored here.
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.to = to;
        if (args.Contains("time"))
            tween.time = System.Convert.ToSingle(args["time"]);
        if (args.Contains("delay"))
            tween.delay = System.Convert.ToSingle(args["delay"]);
        if (args.Contains("easetype"))
            tween.easeType = (EaseType)args["easetype"];
    }

    void Halt()
    {
        if (!enabled)
            return;
        if (kind == Kind.Shake && running)
            transform.localPosition = from;
        enabled = false;
        Destroy(this);
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay)
            return;
        if (!running)
        {
            running = true;
            from = kind == Kind.Move ? transform.position : kind == Kind.Rotate ? transform.eulerAngles : kind == Kind.Scale ? transform.localScale : transform.localPosition;
        }
        float t = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
        float e = Ease(easeType, t);
        switch (kind)
        {
            case Kind.Move:
                transform.position = Vector3.Lerp(from, to, e);
                break;
            case Kind.Rotate:
                transform.rotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), e);
                break;
            case Kind.Scale:
                transform.localScale = Vector3.Lerp(from, to, e);
                break;
            case Kind.Shake:
                // Every frame takes a fresh random offset of up to the full amount, whereas iTween
                // shrinks the shake as it nears its end.
                transform.localPosition = t < 1f ? from + new Vector3(Random.Range(-to.x, to.x), Random.Range(-to.y, to.y), Random.Range(-to.z, to.z)) : from;
                break;
        }
        if (t >= 1f)
        {
            enabled = false;
            Destroy(this);
        }
    }

    static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.easeInOutExpo:
                if (t <= 0f || t >= 1f)
                    return t;
                return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : 1f - Mathf.Pow(2f, 10f - 20f * t) / 2f;
            case EaseType.easeOutBounce:
                // A fall to 1, then three bounces of falling height.
                if (t < 1f / 2.75f)
                    return 7.5625f * t * t;
                if (t < 2f / 2.75f)
                {
                    t -= 1.5f / 2.75f;
                    return 7.5625f * t * t + 0.75f;
                }
                if (t < 2.5f / 2.75f)
                {
                    t -= 2.25f / 2.75f;
                    return 7.5625f * t * t + 0.9375f;
                }
                t -= 2.625f / 2.75f;
                return 7.5625f * t * t + 0.984375f;
            default:
                return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
        }
    }
}
