/*
 * Shows progress as a frame of the sprite animation on the same object, reset to frame 0 in
 * OnStart; progress 0 to 1 spans the first to last frame, e.g. 11 frames and progress 0.5 give
 * frame 5.
 */
using UnityEngine;

public class PB_SpriteSwap : ProgressBar {
	
	protected int numFrames = 1;
	protected tk2dSpriteAnimator progressBarSprite;
	
	public override void OnStart ()
	{
		base.OnStart ();
		progressBarSprite = GetComponent<tk2dSpriteAnimator>();
		// Set it down
		if (progressBarSprite != null){
			progressBarSprite.SetFrame(0);
			numFrames = progressBarSprite.TotalFrames;
		}

		if (numFrames < 0){
			Debug.LogError(" numFrames should be greater than 0");
		}
	}
	
	public override void UpdateUI ()
	{
		base.UpdateUI ();
		int frame = Mathf.Clamp( (int)(progress*(numFrames-1)), 0, numFrames-1);

		if (progressBarSprite != null){
			progressBarSprite.SetFrame( frame );
		}
	}

}
