/*
 * A spinning lariat special attack. It is triggered by the special key combination toward the
 * facing side and then away from it, and it needs the special power checked by CheckPower.
 * Starting it empties the player's special power. Finish records only the finish time and clears
 * autoGuard, without calling the base Finish. The attack stays active through hits taken and ends
 * only when the character is held or enters a hit or charge state.
 */
using UnityEngine;

public class SpinningLariatComponent : AttackComponent
{
	public SpinningLariatComponent()
	{
	}

	public override Ability GetAbilObject( Character attacker, tk2dSpriteAnimator animator)
	{
		return new SpinningLariat( this, attacker, animator);
	}
}

public class SpinningLariat : Attack
{
	public SpinningLariat( SpinningLariatComponent component, Character attacker, tk2dSpriteAnimator animator)
		: base( component, attacker, animator)
	{
		_charStates = (int)CharState.lariat;
	}

	public override void Start()
	{
		base.Start();

		Player.instance.specialPower = 0;
	}
	
	public override void Finish()
	{
		_finishTime = Time.time;
		autoGuard = false;
	}

	public override bool CheckAbilIntent()
	{
		// The first key follows facing and the second is its opposite. Example: facing left gives
		// moveLeft, then moveRight.
		Keys.KeyEnum dir = (attacker.GetFacingDir() == -1) ? Keys.KeyEnum.moveLeft : Keys.KeyEnum.moveRight;
		Keys.KeyEnum oppDir = (attacker.GetFacingDir() == -1) ? Keys.KeyEnum.moveRight : Keys.KeyEnum.moveLeft;
		
		return Keys.KeySpecialPress( dir, oppDir);
	}

	public override bool CheckAbilIsValid()
	{
		return base.CheckAbilIsValid() && CheckPower();
	}
	
	/// <summary>
	/// hitTaken is not checked, so the lariat keeps going when struck.
	/// </summary>
	public override bool CheckAbilIsStillValid()
	{
		return !attacker.isHeld && !Masks.MaskContainsAny(attacker.abilIntentAndValidMask, CharState.hit | CharState.charge);
	}
}
