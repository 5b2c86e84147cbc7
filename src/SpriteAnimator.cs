/*
 * Drives frame-by-frame playback of one sprite held by SpriteManager, which is identified by a
 * sheet index and a sprite index. SetSprite, or the three-argument SetAnimation, picks the sprite
 * and loads the animation's sheet frame list. SetDuration then spreads a total time over those
 * frames, and only after that can Play or PlayAt start, since both read the per-frame times. Each
 * OnUpdate call adds the frame delta to the elapsed time and lets UpdateAnim take at most one
 * step, which it pushes to the sheet through SpriteManager.SetSpriteFrame before raising
 * OnChangedFrame. Looping, ping-pong reversal, a frame cap and holds change how that step and the
 * ending are chosen.
 */
using UnityEngine;


public struct SpriteAnimator
{
    #region ANIM_EVENTS
    /// <summary>
    /// Raised with the animation-relative frame index, not the sheet frame, after each frame change
    /// the sheet accepted.
    /// </summary>
    public event FrameChangedDel OnChangedFrame;
    public event AnimationEndDel OnAnimationEnd;
    public event AnimationEndDel OnDeadAnimEnd;
    #endregion

    #region PROPERTIES
    private int _sheetIndex; 
    public int sheetIndex { get { return _sheetIndex; } }

    private int _spriteIndex; 
    public int spriteIndex { get { return _spriteIndex; } }

    private string _animationName; 
    public string animationName { get { return _animationName; } }

    private float _duration; 
    public float duration { get { return _duration; } }
    private float _elapsed;
    public float elapsed { get { return _elapsed; } }
    private float _totalElapsed;
    public float totalElapsed { get { return _totalElapsed; } }
    /// <summary>
    /// Fraction of the current pass; in the non-looping case elapsed runs past duration before the
    /// run ends, so this can exceed 1.
    /// </summary>
    public float elapsedPercent { get { return elapsed / duration; } }

    private int _numLoops; 
    public int numLoops { get { return _numLoops; } }
    /// <summary>
    /// 1 while playing forward, -1 during the backward half of a ping-pong pass.
    /// </summary>
    private int _playDirection; 
    public int playDirection { get { return _playDirection; } }

    private int _currentFrame; 
    public int currentFrame { get { return _currentFrame; } }
    /// <summary>
    /// Maps the animation-relative frame index to the frame index within the sheet; throws while no
    /// animation is loaded.
    /// </summary>
    public int currentSheetFrame { get { return animFrames[currentFrame]; } }
    
    private bool _isPlaying;
    public bool isPlaying { get { return _isPlaying; } }
    private bool _isPaused;
    public bool isPaused { get { return _isPaused; }}
    private bool _frameHeld;
    public bool frameHeld { get { return _frameHeld; } }

    #endregion

    #region SETTINGS
    public bool loop; 
    /// <summary>
    /// A negative value means loop without limit; otherwise looping stops once numLoops reaches it.
    /// </summary>
    public int loopCount; 
    /// <summary>
    /// When a forward pass ends, direction flips to -1 instead of wrapping, so the animation plays
    /// back down.
    /// </summary>
    public bool reverseOnComplete; 
    /// <summary>
    /// Zero means no cap; a nonzero value is the frame index at which forward stepping wraps or is
    /// clamped.
    /// </summary>
    public int stopAtFrame; 
    /// <summary>
    /// Only the ending inside UpdateAnim hides the sprite; the held-frame ending in OnUpdate leaves
    /// it visible.
    /// </summary>
    public bool hideAfterFinished;
    #endregion

    #region FIELDS
    /// <summary>
    /// Sheet frame indices of the current animation in play order, set by SetAnimation.
    /// </summary>
    private int[] animFrames; 
    /// <summary>
    /// Seconds shown per animation frame, parallel to animFrames and rebuilt by SetDuration.
    /// </summary>
    float[] tpf; 
    /// <summary>
    /// Elapsed time at which the next step is due; after each accepted step it grows by the shown
    /// frame's time.
    /// </summary>
    float nextTime;
    /// <summary>
    /// Elapsed value captured by HoldCurrentFrame and restored by ResumeFromHold.
    /// </summary>
    float timeOfHold; 
    /// <summary>
    /// Set when a step lands on the last frame (or the cap), so the next update past duration ends
    /// the run instead of stepping again.
    /// </summary>
    bool _finished;
    #endregion

    #region NON_STATIC
    /// <summary>
    /// Rebinds to another sprite and clears playing and paused; the loaded frames and times are
    /// kept.
    /// </summary>
    public void SetSprite(int inSheetIndex, int inSpriteIndex){

        _sheetIndex = inSheetIndex;
        _spriteIndex = inSpriteIndex; 
        _isPlaying = false; 
        _isPaused = false; 
    }

    // To be used when SetSprite has already been called, otherwise use SetAnimation(sheetIndex, spriteIndex, animName)
    public bool SetAnimation(string inAnimationName)
    {
        _animationName = inAnimationName;
        // The method reports true whatever the sheet returns for this name.
        animFrames = SpriteManager.instance.spriteSheets[sheetIndex].GetAnimFrames(animationName);
        return true; 
    }

    public bool SetAnimation(int inSheetIndex, int inSpriteIndex, string inAnimationName)
    {
        _sheetIndex = inSheetIndex; 
        _spriteIndex = inSpriteIndex;
        _animationName = inAnimationName;
        animFrames = SpriteManager.instance.spriteSheets[sheetIndex].GetAnimFrames(animationName);
        return true;
    }

    public void SetDuration(float inDuration){

        if (inDuration <= 0){
            Debug.LogError("Duration for " + ToString () + " must be greater than 0"); 
            return; 
        }
        if (!SpriteManager.SheetIndexInRange(sheetIndex)){
            Debug.LogError("Sheet index is out of range on " + this + " when attempting to set duration, try re-setting the sprite"); 
            return; 
        }
        if (animFrames == null || animFrames.Length <= 0){
            Debug.LogError("Attempting to set duration of " + ToString () + " before setting the animation. Must set animation first");
            return; 
        }
        
        _duration = 0; 
        tpf = new float[animFrames.Length];
        // Each frame gets an even share of inDuration, scaled by the sheet's time scale for that
        // frame, and duration is the sum, so it can differ from inDuration. Example: 1 second over
        // 4 frames gives 0.25 each; if frame 2 has scale 2, tpf is [0.25, 0.25, 0.5, 0.25] and
        // duration is 1.25.
        float timeUnit = inDuration / animFrames.Length; 
        for (int i = 0; i < tpf.Length; i++){
            tpf[i] = timeUnit * SpriteManager.instance.spriteSheets[sheetIndex].GetTimeScale(animFrames[i]);
            _duration += tpf[i];
        }
    }

    /// <summary>
    /// Returns a copy, so edits to it do not reach playback; SetTpf and AddToTpf change the real
    /// times and keep duration equal to their sum.
    /// </summary>
    public float[] GetTimesPerFrame(){
        if (tpf == null) { return null; }
        float[] temp = new float[tpf.Length]; 
        tpf.CopyTo(temp, 0);
        return temp; 
    }

    public void SetTpf(int frame, float time)
    {
        if (tpf == null || frame < 0 || frame >= tpf.Length)
            return;
        float oldTime = tpf[frame];
        tpf[frame] = time;
        // Shifts duration by the change so it stays the sum: replacing 0.25 with 0.4 adds 0.15.
        _duration += time - oldTime;
    }

    public void AddToTpf(int frame, float timeToAdd)
    {
        if (tpf == null || frame < 0 || frame >= tpf.Length)
            return;
        tpf[frame] += timeToAdd; 
        _duration += timeToAdd;
    }

    /// <summary>
    /// -1 signals that no animation is loaded.
    /// </summary>
    public int GetNumFrames(){
        if (animFrames == null)
            return -1;
        return animFrames.Length;
    }

    /// <summary>
    /// Call once per frame. totalElapsed keeps counting through holds, while elapsed is put back by
    /// ResumeFromHold.
    /// </summary>
    public void OnUpdate(){
        if (isPlaying){
            _elapsed += Time.deltaTime;
            _totalElapsed += Time.deltaTime;
            // While a frame is held no steps happen; a non-looping hold still ends the run once
            // elapsed passes duration.
            if (!_frameHeld)
                UpdateAnim();
            else if (!loop)
            {
                if (elapsed > duration)
                {
                    Stop();
                    if (OnAnimationEnd != null)
                        OnAnimationEnd();
                    // OnDeadAnimEnd fires in addition to OnAnimationEnd, and only for the
                    // animation named "dead".
                    if (animationName == "dead")
                    {
                        if (OnDeadAnimEnd != null)
                            OnDeadAnimEnd();
                    }
                }
            }
        }
    }

    
    public bool finished { get { return _finished; } }
    /// <summary>
    /// Takes at most one frame step per call, so frames shorter than the update interval make
    /// playback fall behind elapsed rather than skip frames.
    /// </summary>
    void UpdateAnim(){

        // Ping-pong turn: once a forward pass overruns, and looping is off, unlimited or still
        // within its count, direction flips and the overrun carries into the backward pass.
        if (reverseOnComplete && elapsed > duration && playDirection > 0){
            if (!loop || loopCount < 0 || numLoops <= loopCount){
                _playDirection = -1; 
                _elapsed -= duration;
                nextTime = 0;
            }
        }

        // Looping branch, taken while loops remain; a negative loopCount never runs out.
        if (loop && (loopCount < 0 || numLoops < loopCount)){

            // A pass is complete: count it, carry the overrun into the next pass and restore
            // forward direction after a backward pass. nextTime becomes 0, so the next check steps
            // immediately.
            if (elapsed > duration){
                _numLoops++;
                _elapsed -= duration;
                nextTime = 0;
                if (playDirection < 0){
                    _playDirection = 1;
                }
            }

            if (elapsed > nextTime){
                int nextFrame = currentFrame + playDirection;
                // Without reversal the index wraps. Example: 5 frames with stopAtFrame 3, a
                // forward step from frame 2 reaches 3 and goes to 0, and a backward step below 0
                // goes to frame 4. With reversal the index is clamped, so an end is held until the
                // direction flips.
                if (!reverseOnComplete)
                {
                    if ((playDirection > 0) && (nextFrame >= animFrames.Length || (stopAtFrame != 0 && nextFrame >= stopAtFrame)))
                        nextFrame = 0;
                    else if (playDirection < 0 && nextFrame < 0)
                        nextFrame = animFrames.Length - 1;
                }
                else
                    nextFrame = Mathf.Clamp(nextFrame, 0, stopAtFrame != 0 ? stopAtFrame : animFrames.Length - 1);
                // Frame index, timing and event advance only if the sheet accepted the frame;
                // otherwise the same step is tried again on the next update.
                if (SpriteManager.SetSpriteFrame(sheetIndex, spriteIndex, animFrames[nextFrame]))
                {
                    _currentFrame = nextFrame;
                    nextTime += tpf[nextFrame];
                    if (OnChangedFrame != null)
                        OnChangedFrame(nextFrame);
                }                
            }
        }
        else if (elapsed <= duration){
            // Non-looping pass, or loops used up, still within its duration: step on schedule.
            if (elapsed > nextTime){
                int nextFrame = currentFrame + playDirection;
                // Landing on the last index, such as frame 3 of 4, marks the run finished; it then
                // ends on the first update after duration passes.
                if (nextFrame >= animFrames.Length - 1)
                {
                    _finished = true;
                }
                // Clamp when not looping or when reversing; the wrap branches below only apply
                // when loop is set but its count is used up.
                if (reverseOnComplete || !loop)
                {
                    nextFrame = Mathf.Clamp(nextFrame, 0, stopAtFrame != 0 ? stopAtFrame : animFrames.Length - 1);
                }
                else if (playDirection > 0 && (nextFrame >= animFrames.Length || (stopAtFrame != 0 && nextFrame >= stopAtFrame)))
                    nextFrame = 0;
                else if (playDirection < 0 && nextFrame < 0)
                    nextFrame = animFrames.Length - 1;
                if (SpriteManager.SetSpriteFrame(sheetIndex, spriteIndex, animFrames[nextFrame]))
                {
                    _currentFrame = nextFrame;
                    nextTime += tpf[nextFrame];
                    if (OnChangedFrame != null)
                        OnChangedFrame(nextFrame);
                }                
            }
        }
        else
        {
            // Past duration: end the run if the last frame was reached, otherwise take one more
            // step toward it.
            if (finished)
            {
                _finished = false; 
                // Stop puts the sprite back on the first animation frame before the end events
                // fire.
                Stop();
                if (hideAfterFinished)
                    SpriteManager.SetSpriteActiveAndVisible(sheetIndex, spriteIndex, false);
                if (OnAnimationEnd != null)
                    OnAnimationEnd();
                if (animationName == "dead")
                {
                    if (OnDeadAnimEnd != null)
                        OnDeadAnimEnd(); 
                }
            }
            else
            {
                int nextFrame = currentFrame + playDirection;
                // In this branch reaching the cap also counts as finished.
                if (nextFrame >= animFrames.Length - 1 || (stopAtFrame != 0 && nextFrame >= stopAtFrame))
                {
                    _finished = true;
                }
                if (!reverseOnComplete && loop){
                    if (playDirection > 0 && nextFrame >= animFrames.Length)
                        nextFrame = 0;
                    else if (playDirection < 0 && nextFrame < 0)
                        nextFrame = animFrames.Length - 1;
                }
                else
                    nextFrame = Mathf.Clamp(nextFrame, 0, stopAtFrame != 0 ? stopAtFrame : animFrames.Length - 1);

                if (SpriteManager.SetSpriteFrame(sheetIndex, spriteIndex, animFrames[nextFrame]))
                {
                    _currentFrame = nextFrame;
                    nextTime += tpf[nextFrame];
                    if (OnChangedFrame != null)
                        OnChangedFrame(nextFrame);
                }
            }
        }
    }

    #endregion

    #region SETTERS
    public void Play(){
        // Ignored while playing; a paused animator is not playing, so Play restarts it from frame
        // 0 rather than resuming. SetDuration must have run first, since tpf[0] is read.
        if (!isPlaying)
        {
            _playDirection = 1; 
            _elapsed = 0;
            _totalElapsed = 0;
            // The first step comes due after frame 0's own time.
            nextTime = tpf[0];
            _numLoops = 0;
            _frameHeld = false;
            _isPlaying = true;
            _currentFrame = 0; 
            if (SpriteManager.SetSpriteFrame(sheetIndex, spriteIndex, animFrames[0]))
            {
                if (OnChangedFrame != null)
                    OnChangedFrame(currentFrame);
            }
            
        }
    }

    //Used for setting a specific frame (given by index of animFrames), playing at that point forward. Does not go back. 
    public void PlayAt(int frame){

        // Unlike Play, this runs even while playing and leaves numLoops and totalElapsed as they
        // were.
        _playDirection = 1;
        _elapsed = 0;
        nextTime = 0; 
        _frameHeld = false;
        _isPlaying = true;

        // elapsed becomes the summed time of the frames before frame, so later steps keep their
        // schedule. Example: tpf [0.25, 0.25, 0.5] and frame 2 give elapsed 0.5 and nextTime 1.0.
        for (int i = 0; i < frame; i++){
            _elapsed += tpf[i];
        }

        nextTime = _elapsed + tpf[frame];
        _currentFrame = frame;
        if (SpriteManager.SetSpriteFrame(sheetIndex, spriteIndex, animFrames[frame]))
        {
            if (OnChangedFrame != null)
                OnChangedFrame(frame);
        }
    }

    public bool GoToFrame(int frame){
        if (frame < 0 || frame >= animFrames.Length)
        {
            Debug.LogWarning(this + " attempting to set frame that is out of range: " + frame);
            return false;
        }
        // currentFrame changes even if the sheet rejects the frame, and timing is untouched, so
        // the next step keeps the old schedule.
        _currentFrame = frame; 
        return SpriteManager.SetSpriteFrame(sheetIndex, spriteIndex, animFrames[frame]);        
    }
   
    public void HoldCurrentFrame(){
        if (!_frameHeld){
            timeOfHold = elapsed;
            _frameHeld = true;
        }
    }

    public void ResumeFromHold(){
        if (_frameHeld){
            // Discards the time spent held, so the animation continues as if no time had passed.
            _elapsed = timeOfHold;
            _frameHeld = false;
        }
    }

    public void Pause(){
        _isPlaying = false;
        _isPaused = true;
    }

    public void Resume(){
        // Only undoes Pause; after Stop it does nothing.
        if (isPaused){
            _isPlaying = true;
            _isPaused = false;
        }
    }

    public void Stop(){
        _isPlaying = false;
        _isPaused = false;
        // Playback returns to frame 0; currentFrame and OnChangedFrame follow only if the sheet
        // accepted it.
        if (SpriteManager.SetSpriteFrame(sheetIndex, spriteIndex, animFrames[0]))
        {
            _currentFrame = 0;
            if (OnChangedFrame != null)
                OnChangedFrame(currentFrame);
        }
    }
    #endregion
}
