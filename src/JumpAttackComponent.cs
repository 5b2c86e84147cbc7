/*
 * Inspector settings and factory for JumpAttack; the two frame indices time the launch and the
 * fall.
 */
using UnityEngine;

public class JumpAttackComponent : AttackComponent
{
	public Vector3 jumpVector;

	public int jumpFrame;

	public int fallFrame;

	public string effectName = string.Empty;

	public override Ability GetAbilObject(Character attacker, tk2dSpriteAnimator animator)
	{
		return new JumpAttack(this, attacker, animator);
	}
}
