/*
 * Animates a trigger-driven button with a tk2d sprite animator. Touching plays the default clip
 * (the press), and releasing plays a matching reverse clip so the button springs back. OnStart
 * must run first: it caches the animator and the reverse clip, and subscribes to the trigger's
 * touch changes.
 */
using UnityEngine;

public class AnimatedButton : Trigger
{
    public int numOfPresses = 1;
    public bool incrementedPress = false;
    protected int numFrames;
    protected tk2dSpriteAnimator spriteAnimator;
    protected tk2dSpriteAnimationClip reverseClip;

    public override void OnStart()
    {
        base.OnStart();

        spriteAnimator = GetComponent<tk2dSpriteAnimator>();
        if (spriteAnimator != null)
        {
            numFrames = spriteAnimator.TotalFrames;
            // The reverse clip's name is the default clip's name with "Reverse" appended, e.g.
            // "Press" becomes "PressReverse". If no such clip exists, release plays nothing.
            reverseClip = spriteAnimator.GetClipByName(spriteAnimator.DefaultClip.name + "Reverse");
        }
        else
        {
            Debug.LogError(this + " has no sprite animator.");
        }

        OnTriggerTouchChange += TriggerHandler;
    }

    public virtual void TriggerHandler(Trigger trigger)
    {
        switch (trigger.state)
        {
            case TriggerState.touch:
                // While incrementedPress is set, touching does not replay the press animation.
                if (!incrementedPress)
                {
                    spriteAnimator.Play(spriteAnimator.DefaultClip);
                }
                break;
            case TriggerState.notTouching:
                if (reverseClip != null)
                {
                    spriteAnimator.Play(reverseClip);
                }
                break;
        }
    }

    public override void DoReset()
    {
        base.DoReset();

        // Playing and then stopping reselects the default clip before SetFrame, so the button
        // rests on frame 0 of the press clip rather than wherever a reverse clip left it.
        spriteAnimator.Play(spriteAnimator.DefaultClip);
        spriteAnimator.Stop();
        spriteAnimator.SetFrame(0);
    }
}
