/*
 * Inspector settings for a charge; holdTime defaults to 1 second, capping how long the charge
 * stays valid.
 */
using UnityEngine;

public class ChargeComponent : AbilityComponent
{
	public float keyPressTime;
	public float holdTime = 1.0f;
	public AnimationCurve chargeSpeedCurve;
	public ChargeMod[] bonusModifier;
	
	public override Ability GetAbilObject(Character attacker, tk2dSpriteAnimator animator)
	{
		return new Charge(this, attacker, animator);
	}
}
