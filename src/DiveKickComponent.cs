/*
 * Dive velocity for a right-facing character; DiveKickAttack mirrors x when facing left.
 */
using UnityEngine;

public class DiveKickComponent : AttackComponent
{
	public Vector3 diveVector = new Vector3(5.0f, -5.0f, 0);
	
	public override Ability GetAbilObject(Character attacker, tk2dSpriteAnimator animator)
	{
		return new DiveKickAttack(this, attacker, animator);
	}
}
