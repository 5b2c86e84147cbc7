/*
 * A taunt triggered by the taunt key. It starts only when the character is free and any cooldown
 * has passed. It lasts for the ability's duration unless a hit interrupts it.
 */
using UnityEngine;
 
public class TauntComponent : AbilityComponent
{
	public TauntComponent()
	{
	}

	public override Ability GetAbilObject( Character attacker, tk2dSpriteAnimator animator)
	{
		return new Taunt( this, attacker, animator);
	}
}

public class Taunt : Ability
{
	public Taunt( TauntComponent component, Character attacker, tk2dSpriteAnimator animator)
		: base( component, attacker, animator)
	{
		_charStates = (int)CharState.taunt;
	}

	public override bool CheckAbilIntent()
	{
		return Keys.KeyPressed( Keys.KeyEnum.taunt);
	}

	public override bool CheckAbilIsValid()
	{
		return ((!attacker.isCarrying && !attacker.isHeld && !attacker.hitTaken) &&
				((cooldown < 0 || finishTime < 0) ||
					(Time.time - finishTime >= cooldown)));
	}

	public override bool CheckAbilIsStillValid()
	{
		return !attacker.hitTaken && Time.time - startTime <= duration;
	}
}
