/*
 * A downward stomp special attack. It is valid only when special power allows it and the closest
 * hit target is a Character whose active ability includes the stun state. Starting it empties the
 * player's special power. Finish records the finish time and clears autoGuard without calling the
 * base Finish. While active, the stomp survives hits when autoGuard is on.
 */
using UnityEngine;

public class StompComponent : AttackComponent
{
	public StompComponent()
	{
	}

	public override Ability GetAbilObject( Character attacker, tk2dSpriteAnimator animator)
	{
		return new Stomp( this, attacker, animator);
	}
}

public class Stomp : Attack
{
	public Stomp( StompComponent component, Character attacker, tk2dSpriteAnimator animator)
		: base( component, attacker, animator)
	{
		_charStates = (int)CharState.stomp;
	}

	public override void Start()
	{
		base.Start();

		Player.instance.specialPower = 0f;
	}

	public override void Finish()
	{
		_finishTime = Time.time;
		autoGuard = false;
	}

	public override bool CheckAbilIntent()
	{
		return	Keys.KeySpecialPress( Keys.KeyEnum.moveDown);
	}
	
	public override bool CheckAbilIsValid()
	{
		if (base.CheckAbilIsValid() && CheckPower())
		{
			// Without a detected target, there is nothing to stomp.
			if (closestHit == null)
			{
				return false;
			}
			
			Character victim = closestHit.actor as Character;

			if (victim != null)
			{
				// Only a character currently in the stun ability can be stomped. Other actors, and
				// characters in any other state, make the ability invalid.
				return Masks.MaskContainsAll(victim.activeAbility.charStates, CharState.stun);
			}
			return false;
		}

		return false;
	}

	public override bool CheckAbilIsStillValid()
	{
		return !attacker.isHeld &&
			(!attacker.hitTaken || autoGuard) &&
				!Masks.MaskContainsAny(attacker.abilIntentAndValidMask, CharState.hit | CharState.charge);
	}
}
