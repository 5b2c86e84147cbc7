/*
 * Clips its sprite so the visible width follows progress through clipTopRight.x.
 */
using UnityEngine;

public class DynamicProgressBar : ProgressBar{

	private tk2dClippedSprite healthbar;
	// Use this for initialization
	public override void OnStart(){
		healthbar = this.GetComponent<tk2dClippedSprite>();
	}

	public override void UpdateUI(){
		base.UpdateUI();
		healthbar.clipTopRight = new Vector2(progress, 1f);
	}


}
