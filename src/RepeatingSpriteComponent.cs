/*
 * Draws one sprite repeated several times in a direction through a SpriteRepeater. Init binds the
 * repeater once to the sprite found by the base setup. SetRepeats then passes on only the settings
 * that differ from the last-applied copies kept in the last* fields. Reset clears the repeater and
 * resets those copies so the next Init applies everything again.
 */
using UnityEngine;

public class RepeatingSpriteComponent : SpriteComponent 
{
	public SpriteRepeatDirection repeatDirection;
	public int repeatCount;
	public Vector3 overlap = Vector3.zero;

	SpriteRepeatDirection lastRepeatDirection;
	Vector3 lastOverlap = Vector3.zero;
	int lastRepeatCount;
	SpriteRepeater spriteRepeater = new SpriteRepeater();
	bool spriteSet;
	/// <summary>
	/// Starts at a layer value not expected in use, so the first SetRepeats sends the layer.
	/// </summary>
	int lastLayer = -1000;

	public override void Init ()
	{
		base.Init();
		
		if(sheetIndex >= 0 && spriteIndex >= 0)
		{
			if(!spriteSet)
			{
				spriteRepeater.SetSprite(sheetIndex, spriteIndex);
				spriteSet = true;
			}

			SetRepeats(repeatCount);
		}
	}

	public void SetRepeats(int repeatCount)
	{
		if(spriteSet)
		{
			// The frame is reapplied after an animation change because the new animation has its
			// own frame list.
			if(animChanged || frameChanged)
			{
				if(animChanged)
				{
					spriteRepeater.SetAnimation(animName);
				}
					
				spriteRepeater.SetFrame(animFrame);
			}
			
			if(overlap != lastOverlap)
			{
				spriteRepeater.SetOverlap(overlap);
				lastOverlap = overlap;
			}
			
			if(repeatDirection != lastRepeatDirection)
			{
				lastRepeatDirection = repeatDirection;
				spriteRepeater.SetRepeatDirection(repeatDirection);
			}
			
			if(repeatCount != lastRepeatCount)
			{
				lastRepeatCount = repeatCount;
				spriteRepeater.SetRepeats(repeatCount);
			}

			if(spriteLayer != lastLayer)
			{
				spriteRepeater.SetLayer(spriteLayer);
				lastLayer = spriteLayer;
			}
		}
	}

	public override void Reset ()
	{
		base.Reset ();

		spriteSet = false;
		lastLayer = -10000;
		lastOverlap = Vector3.zero;
		// A value of -1 makes the next SetRepeats apply the count even when it is 0.
		lastRepeatCount = -1;
		lastRepeatDirection = SpriteRepeatDirection.right;
		spriteRepeater.ClearSprites();
	}
}
