/*
 * Shows progress by swapping a GUITexture's image among barImages: with 4 images, progress 0.5
 * picks index 2 and progress 1 is clamped to index 3.
 */
using UnityEngine;

public class PB_ImageSwap : ProgressBar {
	
	public Color color;
	public GUITexture progressBarTexture;
	public Texture2D[] barImages;
	
	public override void OnStart ()
	{
		base.OnStart ();
		progressBarTexture.color = new Color( color.r, color.g, color.b, 0.5f );
	}
	
	public override void UpdateUI ()
	{
		base.UpdateUI ();
		progressBarTexture.texture = barImages[ Mathf.Clamp( (int)(progress*barImages.Length), 0, barImages.Length-1 )  ];
	}
}
