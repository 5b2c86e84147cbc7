/*
 * Inspector settings and factory for Land; fallDistanceRange holds the inclusive minimum and
 * maximum distance from the fall's start.
 */
using UnityEngine;

public class LandComponent : AbilityComponent
{
	public float[] fallDistanceRange = new float[2];

	public override Ability GetAbilObject(Character attacker, tk2dSpriteAnimator animator)
	{
		return new Land(this, attacker, animator);
	}
}
