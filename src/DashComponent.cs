/*
 * Inspector settings for Dash. The frame fields are animation frame numbers, and an empty effect
 * name turns off that effect.
 */
using UnityEngine;

public class DashComponent : AbilityComponent
{
	public string dashLayer;
	public int dashStartFrame;
	public int dashStopFrame;
	public int dashLandFrame;
	public float groundDistance;
	public float airDistance;
	public PhysicMaterial physMaterial;
	public string startEffectName = string.Empty;
	public string finishEffectName = string.Empty;

	public override Ability GetAbilObject(Character attacker, tk2dSpriteAnimator animator)
	{
		return new Dash(this, attacker, animator);
	}
}
