// Stand-in for 2D Toolkit (tk2d): a plain headless replacement, not the package.
// Plays clips from a tk2dSpriteAnimation on the tk2dBaseSprite of its GameObject, stepping at the
// clip's fps by the scaled Time.deltaTime in Update.
using System;
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
    [SerializeField] tk2dSpriteAnimation library;

    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
    // Fired when the shown frame changes while playing or through SetFrame; not for a clip's
    // start frame.
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationFrameChanged;

    // Play state, not copied by Instantiate.
    [NonSerialized] tk2dBaseSprite sprite;
    [NonSerialized] tk2dSpriteAnimationClip currentClip;
    [NonSerialized] float clipTime;     // in frames since the clip started (frame steps, not wrapped)
    [NonSerialized] float clipFps;
    [NonSerialized] int frame;          // index of the frame shown
    [NonSerialized] bool playing, paused;
    [NonSerialized] bool timing;        // TotalElapsedTime runs from Play until Stop, past a Once clip's end
    [NonSerialized] float elapsed;
    [NonSerialized] int version;        // bumped by Play, SetFrame, Stop and Pause so a callback ends the stepping

    public tk2dSpriteAnimation Library { get { return library; } set { library = value; } }
    // The library's first clip: nothing chooses another default.
    public tk2dSpriteAnimationClip DefaultClip { get { return library != null && library.clips.Length > 0 ? library.clips[0] : null; } }

    public tk2dBaseSprite Sprite
    {
        get
        {
            if (sprite == null)
                sprite = GetComponent<tk2dBaseSprite>();
            return sprite;
        }
    }

    /// <summary>The clip played last, else the default clip.</summary>
    public tk2dSpriteAnimationClip CurrentClip
    {
        get
        {
            if (currentClip == null && DefaultClip != null)
            {
                currentClip = DefaultClip;
                clipFps = currentClip.fps;
            }
            return currentClip;
        }
    }

    public bool Playing { get { return playing; } }
    public bool Paused { get { return paused; } }
    public int CurrentFrame { get { return frame; } }
    public int TotalFrames { get { return CurrentClip != null ? currentClip.frames.Length : 0; } }
    public float ClipFps { get { return CurrentClip != null ? clipFps : 0f; } }
    public float ClipTimeSeconds { get { return ClipFps > 0f ? clipTime / clipFps : 0f; } }
    public float Duration { get { return ClipFps > 0f ? currentClip.frames.Length / clipFps : 0f; } }
    public float ElapsedPercent { get { return Duration > 0f ? ClipTimeSeconds / Duration : 0f; } }
    public float TotalElapsedTime { get { return elapsed; } }

    void Awake()
    {
        sprite = GetComponent<tk2dBaseSprite>();
    }

    public tk2dSpriteAnimationClip GetClipByName(string name)
    {
        return library != null ? library.GetClipByName(name) : null;
    }

    public bool IsPlaying(string name) { return playing && currentClip != null && currentClip.name == name; }
    public bool IsPlaying(tk2dSpriteAnimationClip clip) { return playing && clip != null && currentClip == clip; }

    /// <summary>Plays the current clip (or the default one) from its start.</summary>
    public void Play() { Play(CurrentClip); }

    public void Play(string name) { Play(GetClipByName(name)); }

    /// <summary>Starts the clip from its first frame; a clip already playing goes on (PlayFromFrame restarts it).</summary>
    public void Play(tk2dSpriteAnimationClip clip)
    {
        if (clip != currentClip || !playing || paused)
            Play(clip, 0f, 0f);
    }

    /// <summary>Starts the clip clipStartTime seconds in, at overrideFps when above 0.</summary>
    public void Play(tk2dSpriteAnimationClip clip, float clipStartTime, float overrideFps)
    {
        if (clip == null)
            return;
        version++;
        currentClip = clip;
        clipFps = overrideFps > 0f ? overrideFps : clip.fps;
        clipTime = Mathf.Max(0f, clipStartTime * clipFps);
        playing = true;
        paused = false;
        timing = true;
        elapsed = 0f;
        if (clip.frames.Length == 0)
            return;
        ShowFrame(FrameAt(clip, (int)clipTime), false);
    }

    /// <summary>Plays the current clip starting at the given frame.</summary>
    public void PlayFromFrame(int frame)
    {
        tk2dSpriteAnimationClip clip = CurrentClip;
        if (clip != null)
            Play(clip, ClipFps > 0f ? frame / ClipFps : 0f, clipFps);
    }

    public void Stop()
    {
        version++;
        playing = false;
        timing = false;
    }

    public void StopAndResetFrame()
    {
        Stop();
        if (CurrentClip != null && currentClip.frames.Length > 0)
        {
            clipTime = 0f;
            ShowFrame(0, false);
        }
    }

    public void Pause()
    {
        version++;
        paused = true;
    }

    public void Resume()
    {
        paused = false;
    }

    /// <summary>Shows a frame of the current clip (wrapped into it) and reports it; keeps play state.</summary>
    public void SetFrame(int currFrame)
    {
        tk2dSpriteAnimationClip clip = CurrentClip;
        if (clip == null || clip.frames.Length == 0)
            return;
        int n = clip.frames.Length;
        currFrame = ((currFrame % n) + n) % n;
        version++;
        clipTime = currFrame;
        ShowFrame(currFrame, true);
    }

    void Update()
    {
        if (!timing || paused)
            return;
        float dt = Time.deltaTime;
        elapsed += dt;
        tk2dSpriteAnimationClip clip = currentClip;
        if (!playing || clip == null || clip.frames.Length == 0)
            return;

        float target = clipTime + dt * clipFps;
        int v = version;
        // Every frame step passed in this update is shown and reported in turn.
        for (int step = (int)clipTime + 1; step <= (int)target; step++)
        {
            if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && step >= clip.frames.Length)
            {
                clipTime = clip.frames.Length;
                playing = false;
                if (AnimationCompleted != null)
                    AnimationCompleted(this, clip);
                return;
            }
            clipTime = step;
            ShowFrame(FrameAt(clip, step), true);
            if (version != v)
                return;
        }
        clipTime = target;
    }

    static int FrameAt(tk2dSpriteAnimationClip clip, int step)
    {
        int n = clip.frames.Length;
        return clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once ? Mathf.Min(step, n - 1) : step % n;
    }

    void ShowFrame(int index, bool report)
    {
        tk2dSpriteAnimationClip clip = currentClip;
        bool changed = index != frame;
        frame = index;
        tk2dSpriteAnimationFrame f = clip.frames[index];
        if (f == null)
            return;
        if (Sprite != null)
            Sprite.SetSprite(f.spriteId);
        if (!report)
            return;
        if (changed && AnimationFrameChanged != null)
            AnimationFrameChanged(this, clip, index);
    }
}
