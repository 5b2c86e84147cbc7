/*
 * Creates an Idle goal for the given attacker.
 */
using UnityEngine;

public class IdleComponent : GoalComponent 
{
	public override Goal GetGoalObjectCopy(Character attacker)
	{
		return new Idle(this, attacker);
	}
}
