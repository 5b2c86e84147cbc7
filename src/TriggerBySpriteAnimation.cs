using UnityEngine;

/// <summary>
/// Touches on the frame the animator starts playing and/or the frame it stops, detected by polling
/// Playing each Update.
/// </summary>
public class TriggerBySpriteAnimation: Trigger
{
	// This is used to trigger when a tk2dSpriteAnimation starts and stops.
	public tk2dSpriteAnimator triggerSprite;
	
	bool animationStarted;
	
	public bool triggerOnStart;	// Invokes the trigger when the animation starts
	
	public bool triggerOnStop;	// Invokes the trigger when the animation stops
	
	public override void Update ()
	{
		base.Update();
		
		if (!animationStarted)
		{
			if (triggerSprite.Playing)
			{
				animationStarted = true;
				if (triggerOnStart)
				{
					Touch();
				}
			}
		}
		
		if (animationStarted)
		{
			if (!triggerSprite.Playing)
			{
				animationStarted = false;
				if (triggerOnStop)
				{
					Touch();
				}
			}
		}
	}
}
