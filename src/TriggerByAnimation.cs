/*
 * Touches the trigger from the state of a legacy Animation, polled each frame after the base
 * Update: on every frame it plays with triggerOnStart, or once on the first frame after it stops
 * with triggerOnStop.
 */
using UnityEngine;

public class TriggerByAnimation : Trigger
{
    public UnityEngine.Animation triggeringAnimation;

    public bool triggerOnStart = false;
    public bool triggerOnStop = false;

    private bool __animationStarted = false;

    /// <summary>
    /// Hides the base Start with new and only checks the reference.
    /// </summary>
    public new void Start()
    {
        if (triggeringAnimation == null)
        {
            Debug.LogError(this + ": triggeringAnimation not set");
        }
    }

    public override void Update()
    {
        base.Update();
        if (triggeringAnimation != null)
        {
            if (triggeringAnimation.isPlaying)
            {
                __animationStarted = true;
                if (triggerOnStart)
                {
                    // Called on every playing frame; minTimeBetweenTrigger and maxTriggerCount
                    // decide how many calls are accepted.
                    this.Touch();
                }
            }
            else if (__animationStarted)
            {
                __animationStarted = false;
                if (triggerOnStop)
                {
                    this.Touch();
                }
            }
        }
    }
}
