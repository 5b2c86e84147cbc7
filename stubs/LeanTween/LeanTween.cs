// Stand-in for the LeanTween tweening package (LeanTween): a plain headless replacement, not the package.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts, runs and cancels tweens. A hidden updater on a kept GameObject advances every live tween
/// once per frame; when that object is destroyed (PlayerLoop.Reset), the live tweens go with it.
/// </summary>
public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static Updater updater;

    sealed class Updater : MonoBehaviour
    {
        void Update()
        {
            foreach (LTDescr t in tweens.ToArray())
            {
                if (!t.live) continue;
                if (t.trans == null) { Drop(t); continue; } // its object was destroyed
                if (t.Step(Time.deltaTime) && t.live)
                {
                    Drop(t);
                    t.Complete();
                }
            }
        }

        void OnDestroy()
        {
            if (!ReferenceEquals(updater, this)) return;
            updater = null;
            tweens.Clear();
        }
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) { return Add(gameObject, TweenAction.MOVE, to, time); }
    public static LTDescr moveX(GameObject gameObject, float to, float time) { return Add(gameObject, TweenAction.MOVE_X, to, time); }
    public static LTDescr moveY(GameObject gameObject, float to, float time) { return Add(gameObject, TweenAction.MOVE_Y, to, time); }
    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) { return Add(gameObject, TweenAction.MOVE_LOCAL, to, time); }
    /// <summary>Moves along the points of a path, each leg an equal share of the time.</summary>
    public static LTDescr moveLocal(GameObject gameObject, Vector3[] path, float time)
    {
        LTDescr tween = Add(gameObject, TweenAction.MOVE_LOCAL, path[path.Length - 1], time);
        // The points are joined by straight legs here, unlike LeanTween, which reads the array as
        // a Bézier path in groups of four control points.
        tween.path = path;
        return tween;
    }
    public static LTDescr moveLocalX(GameObject gameObject, float to, float time) { return Add(gameObject, TweenAction.MOVE_LOCAL_X, to, time); }
    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) { return Add(gameObject, TweenAction.MOVE_LOCAL_Y, to, time); }
    public static LTDescr moveLocalZ(GameObject gameObject, float to, float time) { return Add(gameObject, TweenAction.MOVE_LOCAL_Z, to, time); }
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) { return Add(gameObject, TweenAction.SCALE, to, time); }
    public static LTDescr scaleX(GameObject gameObject, float to, float time) { return Add(gameObject, TweenAction.SCALE_X, to, time); }
    public static LTDescr scaleY(GameObject gameObject, float to, float time) { return Add(gameObject, TweenAction.SCALE_Y, to, time); }
    public static LTDescr rotateZ(GameObject gameObject, float to, float time) { return Add(gameObject, TweenAction.ROTATE_Z, to, time); }
    public static LTDescr alpha(GameObject gameObject, float to, float time) { return Add(gameObject, TweenAction.ALPHA, to, time); }

    /// <summary>Tweens a bare number from one value to another; the value reaches the caller through setOnUpdate.</summary>
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(gameObject, TweenAction.CALLBACK, to, time).setFrom(new Vector3(from, 0f, 0f));
    }

    /// <summary>Stops every tween on the object, without calling its onComplete.</summary>
    public static void cancel(GameObject gameObject)
    {
        foreach (LTDescr t in tweens.ToArray())
            if (ReferenceEquals(t.obj, gameObject)) Drop(t);
    }

    /// <summary>Stops the object's tween with this id, if it is still running.</summary>
    public static void cancel(GameObject gameObject, int id)
    {
        foreach (LTDescr t in tweens.ToArray())
            if (t.id == id && ReferenceEquals(t.obj, gameObject)) Drop(t);
    }

    static LTDescr Add(GameObject gameObject, TweenAction type, float to, float time)
    {
        return Add(gameObject, type, new Vector3(to, 0f, 0f), time);
    }

    static LTDescr Add(GameObject gameObject, TweenAction type, Vector3 to, float time)
    {
        if (updater == null)
        {
            tweens.Clear();
            GameObject host = new GameObject("LeanTween");
            Object.DontDestroyOnLoad(host);
            updater = host.AddComponent<Updater>();
        }
        LTDescr tween = new LTDescr(gameObject, type, to, time);
        // The list has no limit here, unlike LeanTween, which keeps a fixed number of tween slots
        // (400 by default).
        tweens.Add(tween);
        return tween;
    }

    static void Drop(LTDescr tween)
    {
        tween.live = false;
        tweens.Remove(tween);
    }

    /// <summary>The target's current value (single values in x).</summary>
    internal static Vector3 Read(LTDescr t)
    {
        Transform tr = t.trans;
        switch (t.type)
        {
            case TweenAction.MOVE: return tr.position;
            case TweenAction.MOVE_X: return new Vector3(tr.position.x, 0f, 0f);
            case TweenAction.MOVE_Y: return new Vector3(tr.position.y, 0f, 0f);
            case TweenAction.MOVE_LOCAL: return tr.localPosition;
            case TweenAction.MOVE_LOCAL_X: return new Vector3(tr.localPosition.x, 0f, 0f);
            case TweenAction.MOVE_LOCAL_Y: return new Vector3(tr.localPosition.y, 0f, 0f);
            case TweenAction.MOVE_LOCAL_Z: return new Vector3(tr.localPosition.z, 0f, 0f);
            case TweenAction.SCALE: return tr.localScale;
            case TweenAction.SCALE_X: return new Vector3(tr.localScale.x, 0f, 0f);
            case TweenAction.SCALE_Y: return new Vector3(tr.localScale.y, 0f, 0f);
            case TweenAction.ROTATE_Z: return new Vector3(tr.eulerAngles.z, 0f, 0f);
            case TweenAction.ALPHA: return new Vector3(GetColor(tr).a, 0f, 0f);
            default: return Vector3.zero;
        }
    }

    internal static void Write(LTDescr t, Vector3 v)
    {
        Transform tr = t.trans;
        Vector3 p;
        switch (t.type)
        {
            case TweenAction.MOVE: tr.position = v; break;
            case TweenAction.MOVE_X: p = tr.position; p.x = v.x; tr.position = p; break;
            case TweenAction.MOVE_Y: p = tr.position; p.y = v.x; tr.position = p; break;
            case TweenAction.MOVE_LOCAL: tr.localPosition = v; break;
            case TweenAction.MOVE_LOCAL_X: p = tr.localPosition; p.x = v.x; tr.localPosition = p; break;
            case TweenAction.MOVE_LOCAL_Y: p = tr.localPosition; p.y = v.x; tr.localPosition = p; break;
            case TweenAction.MOVE_LOCAL_Z: p = tr.localPosition; p.z = v.x; tr.localPosition = p; break;
            case TweenAction.SCALE: tr.localScale = v; break;
            case TweenAction.SCALE_X: p = tr.localScale; p.x = v.x; tr.localScale = p; break;
            case TweenAction.SCALE_Y: p = tr.localScale; p.y = v.x; tr.localScale = p; break;
            case TweenAction.ROTATE_Z: p = tr.eulerAngles; p.z = v.x; tr.eulerAngles = p; break;
            case TweenAction.ALPHA:
                Color c = GetColor(tr);
                c.a = v.x;
                SetColor(tr, c);
                break;
        }
    }

    // Alpha goes to the tk2d sprite's colour (what tk2d draws), else the renderer's material colour.
    static Color GetColor(Transform tr)
    {
        tk2dBaseSprite sprite = tr.GetComponent<tk2dBaseSprite>();
        if (sprite != null) return sprite.color;
        Renderer renderer = tr.GetComponent<Renderer>();
        return renderer != null ? renderer.material.color : Color.white;
    }

    static void SetColor(Transform tr, Color c)
    {
        tk2dBaseSprite sprite = tr.GetComponent<tk2dBaseSprite>();
        if (sprite != null) { sprite.color = c; return; }
        Renderer renderer = tr.GetComponent<Renderer>();
        if (renderer != null) renderer.material.color = c;
    }

    /// <summary>Penner's easing curves on a 0..1 ratio.</summary>
    internal static float Ease(LeanTweenType ease, float t)
    {
        const float PI = System.MathF.PI;
        switch (ease)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - Pow(-2f * t + 2f, 2) / 2f;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1f - Pow(1f - t, 3);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Pow(-2f * t + 2f, 3) / 2f;
            case LeanTweenType.easeInQuint: return Pow(t, 5);
            case LeanTweenType.easeOutQuint: return 1f - Pow(1f - t, 5);
            case LeanTweenType.easeInSine: return 1f - System.MathF.Cos(t * PI / 2f);
            case LeanTweenType.easeOutSine: return System.MathF.Sin(t * PI / 2f);
            case LeanTweenType.easeInOutSine: return -(System.MathF.Cos(PI * t) - 1f) / 2f;
            case LeanTweenType.easeInExpo: return t <= 0f ? 0f : System.MathF.Pow(2f, 10f * t - 10f);
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - System.MathF.Pow(2f, -10f * t);
            case LeanTweenType.easeInCirc: return 1f - System.MathF.Sqrt(1f - t * t);
            case LeanTweenType.easeOutCirc: return System.MathF.Sqrt(1f - (t - 1f) * (t - 1f));
            case LeanTweenType.easeOutBounce: return OutBounce(t);
            case LeanTweenType.easeInOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                return System.MathF.Pow(2f, -10f * t) * System.MathF.Sin((10f * t - 0.75f) * (2f * PI / 3f)) + 1f;
            default: return t; // linear (and clamp, which no caller eases by)
        }
    }

    static float OutBounce(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1f / d) return n * t * t;
        if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }

    /// <summary>Punch shape: out to 1 fast, a smaller swing back, then rest at 0 (a damped sine).</summary>
    internal static float Punch(float t)
    {
        const float Peak = 0.7164f; // the raw curve's first peak (t ~ 0.14), so the swing reaches 1
        return System.MathF.Sin(3f * System.MathF.PI * t) * (1f - t) * (1f - t) / Peak;
    }

    static float Pow(float x, int n)
    {
        float r = 1f;
        for (int i = 0; i < n; i++) r *= x;
        return r;
    }
}
