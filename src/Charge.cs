/*
 * Runs a charge ability on the smash-attack key. ChargeMod holds one tier's force, damage and
 * power. The intent needs the key held past keyPressTime, a press begun after the last finish, and
 * the cooldown elapsed. The charge stays valid for at most holdTime. GetChargeMod maps the curve
 * value to a tier.
 */
using UnityEngine;

[System.Serializable]
public class ChargeMod
{
	public Vector3 forceVect;
	public int damage;
	public float power;
}

public class Charge : Ability
{
	float keyPressTime;
	float holdTime;
	AnimationCurve chargeSpeedCurve;
	ChargeMod[] modifier;
	
	public Charge(ChargeComponent component, Character attacker, tk2dSpriteAnimator animator) :
		base (component, attacker, animator)
		{
			_charStates = (int)CharState.charge;
			keyPressTime = component.keyPressTime;
			holdTime = component.holdTime;
			chargeSpeedCurve = component.chargeSpeedCurve;
			modifier = component.bonusModifier;
		}
	
	public override void Finish()
	{
		base.Finish();
		attacker.hitTaken = false;
	}
	
	public override bool CheckAbilIntent()
	{
		bool keyPressed = Keys.KeyPressed(Keys.KeyEnum.smashAttack);
		bool keyDown = Keys.KeyDownPastTime(Keys.KeyEnum.smashAttack, keyPressTime);
		float downTime = KeyTimes.GetDownTime(Keys.KeyEnum.smashAttack);
		bool cooledDown = Time.time - finishTime >= cooldown;
		// Because downTime must come after finishTime, a key still held from the previous charge
		// cannot start a new one.
		return (keyPressed && keyDown && downTime > finishTime && cooledDown);
	}
	
	public override bool CheckAbilIsValid()
	{
		if(!attacker.isHeld && !attacker.isCarrying
				&& attacker.grounded)
			return true;
		else
			return false;
	}
	
	public override bool CheckAbilIsStillValid()
	{
		return (Masks.MaskContainsAny(attacker.abilIntentAndValidMask, (int)CharState.charge) &&
		        Time.time - startTime <= holdTime &&
		        !Masks.MaskContainsAny(attacker.abilIntentAndValidMask, (int)CharState.dead));
	}
	
	public ChargeMod GetChargeMod()
	{
		float chargeTime = chargeSpeedCurve.Evaluate(Time.time - startTime);
		// Thresholds 5, 10 and 15 choose index 0, 1 or 2. A curve value of 12 gives modifier[1]; a
		// value of 3 gives -1, and the method returns null.
		int modIndex = chargeTime >= 15.0f ? 2 : (chargeTime >= 10.0f ? 1 : (chargeTime >= 5.0f ? 0 : -1));
		if(modIndex >= 0)
			return modifier[modIndex];
		return null;
	}
}
