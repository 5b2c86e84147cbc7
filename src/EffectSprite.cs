/*
 * A pooled animated sprite. Awake records its starting scale, rotation and maxAge and hooks
 * animation completion. SetActive starts or stops the clip, so each activation ends either when
 * the clip completes or after maxAge seconds, whichever comes first.
 */
using UnityEngine;
using System.Collections;

public class EffectSprite : Actor
{
    public string animationName;
    public float maxAge = -1f;

    float _def_maxAge;
    Vector3 _initScale; public Vector3 initScale { get { return _initScale; } }
    Quaternion _initRot; public Quaternion initRot { get { return _initRot; } }

    tk2dSprite sprite;
    tk2dSpriteAnimator spriteAnimator;

    public override void Awake()
    {
        base.Awake();

        sprite = GetComponent<tk2dSprite>();
        spriteAnimator = GetComponent<tk2dSpriteAnimator>();

        if (spriteAnimator != null)
            spriteAnimator.AnimationCompleted += AnimFinishedHandler;
        
        _initScale = transform.localScale;
        _initRot = transform.rotation;

        _def_maxAge = maxAge;
    }

    public virtual void SetActive(bool val)
    {
        gameObject.SetActive(val);

        if (val)
        {
            spriteAnimator.Play();
            // The coroutine is started only after the object is active, since Unity cannot start
            // coroutines on an inactive object; deactivating the object also ends a pending timer.
            if (maxAge >= 0f)
                StartCoroutine(StopAfterDelay());
        }
        else
        {
            spriteAnimator.Stop();
            // Restores the inspector maxAge so that a per-call value from FireEffect does not
            // carry over to the next use.
            maxAge = _def_maxAge;
        }
    }

    // Reset Stuff
    public virtual void DoReset()
    {
        SetActive(false);
    }

    public virtual void AnimFinishedHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        SetActive(false);
    }

    public void SetFlip(bool flipx, bool flipy)
    {
        sprite.FlipX = flipx;
        sprite.FlipY = flipy;
    }

    IEnumerator StopAfterDelay()
    {
        yield return new WaitForSeconds(maxAge);
        SetActive(false);
    }
}
