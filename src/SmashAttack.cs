/*
 * A smash attack that raises the player's power meter. Start adds 3.5 power, plus the power of a
 * charge modifier when the previous ability was a charge. If the meter reaches its maximum, a flag
 * is set, and Finish uses that flag to force the player into stun. A full meter also makes the
 * attack invalid, so it cannot start again until power drops. Damage happens only on the attack
 * frames passed to the base handler.
 */
using UnityEngine;

public class SmashAttackComponent : AttackComponent
{
	public SmashAttackComponent()
	{
	}

	public override Ability GetAbilObject( Character attacker, tk2dSpriteAnimator animator)
	{
		return new SmashAttack( this, attacker, animator);
	}
}

public class SmashAttack : Attack
{
	// We'll need to know if we should go into the smash stun state after finishing
	private bool stunAfter;
	
	public SmashAttack( SmashAttackComponent component, Character attacker, tk2dSpriteAnimator animator)
		: base( component, attacker, animator)
	{
		_charStates = (int)CharState.smashAttack;
	}
	
	public override void Start()
	{
		base.Start();
		
		// A preceding charge ability supplies a modifier that adds its power bonus below.
		if (attacker.oldAbil != null && attacker.oldAbil.charStates == (int)CharState.charge)
		{
			Charge charge = attacker.oldAbil as Charge;
			modByCharge = charge.GetChargeMod();
		}
		
		Player.instance.power += 3.5f;
		
		if (modByCharge != null)
		{
			Player.instance.power += modByCharge.power;
		}
		
		// Example: maxPower 10 and power 6.5 before Start. Adding 3.5 reaches 10, so stunAfter is
		// set.
		if(Player.instance.power>=Player.instance.maxPower)
		{
			// We'll need to go into stunAfter mode when the attack finishes.
			stunAfter = true;
		}
	}

	public override void Finish()
	{
		base.Finish();

		if (stunAfter)
		{
			Player.instance.ForceStun();
			stunAfter = false;
		}
	}

	public override bool CheckAbilIntent()
	{
		bool abilIntent = false;
		
		// inputDir selects which key condition counts. For left, the key opposite the facing is
		// checked. Right needs no direction key at all.
		switch (inputDir)
		{
			case Keys.InputDir.left:
				abilIntent = (attacker.facing == CharFacing.right) ? Keys.KeyPressed( Keys.KeyEnum.moveLeft) : Keys.KeyPressed( Keys.KeyEnum.moveRight);
				break;
	
			case Keys.InputDir.right:
				abilIntent = true;
				break;
			
			case Keys.InputDir.down:
				abilIntent = Keys.KeyPressed( Keys.KeyEnum.moveDown);
				break;
			
			case Keys.InputDir.up:
				abilIntent = Keys.KeyPressed( Keys.KeyEnum.moveUp);
				break;
		}

		// The direction condition must hold together with either the smash key going down or a
		// charge having just ended.
		return (abilIntent && (Keys.KeyDown( Keys.KeyEnum.smashAttack) || (attacker.oldAbil != null && attacker.oldAbil.charStates == (int)CharState.charge)));
	}
	
	public override bool CheckAbilIsValid()
	{
		return base.CheckAbilIsValid() && Player.instance.power < Player.instance.maxPower;
	}
	
	public override bool CheckAbilIsStillValid()
	{
	    return (!endAfterApply || !applied) && !attacker.isHeld &&
		        (!attacker.hitTaken || autoGuard) && !Masks.MaskContainsAny(attacker.abilIntentAndValidMask, CharState.dead);
	}

	public override int ChangedFrameHandler( int frame )
	{
		int animSpeedMod = 0;

		// Non-attack frames skip the base handler and return 0 as the speed modifier.
		if (attackFrames.Contains(frame))
		{
			animSpeedMod = base.ChangedFrameHandler( frame );
		}

		return animSpeedMod;
	}

	/// <summary>
	/// Empty on purpose in effect: ability modifiers are ignored, and the base Modify is not
	/// called.
	/// </summary>
	public override void Modify( AbilityModType modType, params object[] parameters )
	{
		
	}
}
