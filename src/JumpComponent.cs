/*
 * Inspector settings and factory for Jump; the horizontal launch speed is the current x speed
 * times initVelFactor, clamped to the distance range.
 */
using UnityEngine;

public class JumpComponent : AbilityComponent
{
	public float launchHeight;

	public float minDistance;

	public float maxDistance;

	public float initVelFactor = 0.5f;

	public PhysicMaterial physMaterial;

	/// <summary>
	/// Inclusive [min, max] of prior jumps; -1 disables a bound.
	/// </summary>
	public int[] jumpNumberRange = new int[2];

	public int jumpFrame;

	public string effectName = string.Empty;

	public override Ability GetAbilObject(Character attacker, tk2dSpriteAnimator animator)
	{
		return new Jump(this, attacker, animator);
	}
}
