/*
 * Shows progress by narrowing a GUITexture: OnStart records its full width and tints it with alpha
 * 0.5, and UpdateUI sets the width to full width times progress, e.g. 200 × 0.25 gives 50 pixels.
 */
using UnityEngine;

public class PB_ImageScale : ProgressBar {
	
	public Color color;
	public GUITexture progressBarTexture;
	protected float origWidth;
	
	public override void OnStart ()
	{
		base.OnStart ();
		origWidth = progressBarTexture.pixelInset.width;
		progressBarTexture.color = new Color( color.r, color.g, color.b, 0.5f );
	}
	
	public override void UpdateUI ()
	{
		base.UpdateUI ();
		progressBarTexture.pixelInset = new Rect (progressBarTexture.pixelInset.xMin, progressBarTexture.pixelInset.yMin, (int) (origWidth * progress), progressBarTexture.pixelInset.height);
	}
}
