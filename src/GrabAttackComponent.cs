/*
 * Factory that creates a GrabAttack from these Grab settings.
 */
using UnityEngine;

public class GrabAttackComponent : GrabComponent
{
	public override Ability GetAbilObject(Character attacker, tk2dSpriteAnimator animator)
	{
		return new GrabAttack(this, attacker, animator);
	}
}
