/*
 * Shows the inherited progress as a frame of the sprite animation found on this object in OnStart.
 */
using UnityEngine;

public class LoadingBar : ProgressBar {

	protected int numFrames = 1;
	protected tk2dSpriteAnimator progressBarSprite;
    private int frame = 0;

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
        base.UpdateUI();
        frame = Mathf.Clamp((int)(progress * (numFrames - 1)), 0, numFrames - 1);

        // Any progress above zero shows at least frame 1: with 10 frames, progress 0.05 gives
        // 0.45, truncated to 0, then raised to 1.
        if (progress > 0 && frame == 0)
        {
            frame = 1;
        }

		if (progressBarSprite != null){
			progressBarSprite.SetFrame( frame );
		}
	}

}
