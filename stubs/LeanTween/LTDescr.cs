// Stand-in for the LeanTween tweening package (LTDescr): a plain headless replacement, not the package.
using UnityEngine;

public enum LeanTweenType
{
    linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInQuint, easeOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo,
    easeInCirc, easeOutCirc, easeOutBounce, easeInOutBounce, easeOutElastic, clamp,
    // Attack.cs casts 34 where its twin line in ThrowAttack.cs names punch.
    punch = 34
}

public enum TweenAction
{
    MOVE, MOVE_X, MOVE_Y, MOVE_LOCAL, MOVE_LOCAL_X, MOVE_LOCAL_Y, MOVE_LOCAL_Z,
    SCALE, SCALE_X, SCALE_Y, SCALE_Z, ROTATE_Z, ALPHA, CALLBACK
}

/// <summary>One tween: what it drives, from/to (single values in x), timing and callbacks.</summary>
public class LTDescr
{
    static int lastId;

    public int id { get; private set; }
    public TweenAction type;
    public Transform trans;
    public System.Action<float> onUpdateFloat;

    internal GameObject obj;
    internal bool live = true;
    internal Vector3[] path;
    System.Action<float, object> onUpdateFloatObject;
    object onUpdateParam;
    System.Action onComplete;
    LeanTweenType ease = LeanTweenType.linear;
    Vector3 from, to;
    bool hasFrom, started;
    float time, passed, delay;

    internal LTDescr(GameObject obj, TweenAction type, Vector3 to, float time)
    {
        id = ++lastId;
        this.obj = obj;
        trans = obj != null ? obj.transform : null;
        this.type = type;
        this.to = to;
        this.time = time;
    }

    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setFrom(Vector3 from) { this.from = from; hasFrom = true; return this; }
    public LTDescr setOnComplete(System.Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnUpdate(System.Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }

    public LTDescr setOnUpdate(System.Action<float, object> onUpdate, object param)
    {
        onUpdateFloatObject = onUpdate;
        onUpdateParam = param;
        return this;
    }

    /// <summary>Advances by dt seconds, writes the value and calls onUpdate; true once the end is reached.</summary>
    internal bool Step(float dt)
    {
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f) return false;
            dt = -delay;
            delay = 0f;
        }
        if (!started)
        {
            started = true;
            if (!hasFrom) from = LeanTween.Read(this);
            // Turn the short way round, as eulerAngles come back in 0..360.
            if (type == TweenAction.ROTATE_Z && ease != LeanTweenType.punch)
                to.x = from.x + ((to.x - from.x) % 360f + 540f) % 360f - 180f;
        }
        passed += dt;
        float ratio = time > 0f ? System.MathF.Min(passed / time, 1f) : 1f;
        // A punch swings by `to` around the start and settles back on it.
        Vector3 value = path != null ? OnPath(LeanTween.Ease(ease, ratio))
            : ease == LeanTweenType.punch ? from + to * LeanTween.Punch(ratio)
            : from + (to - from) * LeanTween.Ease(ease, ratio);
        LeanTween.Write(this, value);
        if (onUpdateFloat != null) onUpdateFloat(value.x);
        if (onUpdateFloatObject != null) onUpdateFloatObject(value.x, onUpdateParam);
        return ratio >= 1f;
    }

    Vector3 OnPath(float ratio)
    {
        if (path.Length < 2) return path[0];
        float leg = ratio * (path.Length - 1);
        int i = System.Math.Min((int)leg, path.Length - 2);
        return Vector3.Lerp(path[i], path[i + 1], leg - i);
    }

    internal void Complete()
    {
        if (onComplete != null) onComplete();
    }
}
