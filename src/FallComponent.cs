/*
 * Inspector settings for Fall; an empty endOnGroundEffect means no landing effect.
 */
using UnityEngine;

public class FallComponent : AbilityComponent
{
	public float rotationCorrectSpeed = 1.0f;
	public string endOnGroundEffect = string.Empty;

	public override Ability GetAbilObject(Character attacker, tk2dSpriteAnimator animator)
	{
		return new Fall(this, attacker, animator);
	}
}
