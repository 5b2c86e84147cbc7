/*
 * Inspector component that creates a Held ability for a character.
 */
using UnityEngine;

public class HeldComponent : AbilityComponent
{
	public override Ability GetAbilObject(Character attacker, tk2dSpriteAnimator animator)
	{
		return new Held(this, attacker, animator);
	}
}
