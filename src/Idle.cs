/*
 * Goal that puts an enemy into its idle state, unless it is already in a ready state. It can start
 * while the enemy is grounded, not spawning putties and not in a jump or taunt state, and it lasts
 * while the enemy is grounded and not hard-locked.
 */
using UnityEngine;

public class Idle : Goal
{
	public Idle(IdleComponent component, Character newAttacker) : base (component, newAttacker)
	{
		_goalStateMask = (int)GoalState.idle;
	}

	public override void Start()
	{
		base.Start();

		if (!Masks.MaskContainsAny(attacker.currentStateMask, (int)CharState.ready))
		{
			attacker.nextAbilStateMask = (int)CharState.idle;
			attacker.FinishActiveAbil();
		}
	}

	/// <summary>
	/// Does not call base.GoalIsValid, so cooldown, hard lock, dialog pause and fading do not block
	/// it.
	/// </summary>
	public override bool GoalIsValid()
	{
		return !Masks.MaskContainsAny(attacker.currentStateMask, 
			(int)(CharState.jumpAttack | CharState.jumpWindup | CharState.jumpRecovery | CharState.taunt)) && 
			attacker.grounded && !attacker.isSpawningPutties; //is not doing an action that has higher goal priority. 
	}

	public override bool GoalStillValid()
	{
		return base.GoalStillValid() && attacker.grounded;//if grounded
	}
}
