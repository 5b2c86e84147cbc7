/*
 * Active while the character's isHeld flag is set. On start it drops anything it is carrying and
 * zeroes its linear and angular velocity.
 */
using UnityEngine;

public class Held : Ability
{
	public Held(HeldComponent component, Character attacker, tk2dSpriteAnimator animator)
		: base(component, attacker, animator)
	{
		_charStates = (int)CharState.held;
	}

	public override void Start()
	{
		base.Start();
		if (attacker.isCarrying)
		{
			attacker.RemoveCarry();
		}
		attacker.rigidbody.velocity = Vector3.zero;
		attacker.rigidbody.angularVelocity = Vector3.zero;
	}

	public override bool CheckAbilIsValid()
	{
		return attacker.isHeld;
	}

	public override bool CheckAbilIsStillValid()
	{
		return attacker.isHeld;
	}
}
