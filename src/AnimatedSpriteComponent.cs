/*
 * Drives a sprite through a SpriteAnimator. After the base setup resolves sheet and sprite
 * indices, a changed animation is passed to the animator with its duration and loop settings.
 * Update then ticks the animator each frame.
 */
using UnityEngine;

public class AnimatedSpriteComponent : SpriteComponent 
{
	public float duration = 1.0f;
	public bool loop = true;
	public int loopCount = -1;
	public string secondAnimation = string.Empty;
	public bool playOnStart;
	public bool reverseOnComplete;
	public SpriteAnimator spriteAnimator;

	protected int animSwitch;

	void Start()
	{
		Init();
	}
	
	public override void Init ()
	{
		base.Init();
		
		if(animChanged)
		{
			// Both indices stay -1 until a sheet and sprite are found, so the animator is not
			// configured before then.
			if(sheetIndex >= 0 && spriteIndex >= 0)
			{
				spriteAnimator.SetSprite(sheetIndex, spriteIndex);
				spriteAnimator.SetAnimation(animName);
				spriteAnimator.SetDuration(duration);
				spriteAnimator.loop = loop;
				spriteAnimator.loopCount = loopCount;
				spriteAnimator.reverseOnComplete = reverseOnComplete;
				spriteAnimator.OnChangedFrame += OnChangedFrameHandler;

				if(playOnStart)
				{
					spriteAnimator.Play();
				}
			}
		}
	}

	void OnChangedFrameHandler(int frame)
	{

	}

	void Update()
	{
		// spriteAnimator must be assigned before the first Update.
		spriteAnimator.OnUpdate();
	}
}
