/*
 * Inspector defaults for the jump-back goal, copied into a new JumpBack for each attacker.
 */
using UnityEngine;

public class JumpBackComponent : GoalComponent
{
	public float initalVelocity = 0.75f;
	public float minDistance = 3.0f;
	public float maxDistance = 5.0f;
	public int jumpHeight = 7;

	public override Goal GetGoalObjectCopy(Character attacker)
	{
		return new JumpBack(this, attacker);
	}
}
