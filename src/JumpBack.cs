/*
 * Goal that makes a hit enemy jump away by requesting the jump state. Each instance draws a chance
 * from 0 to 99 once, at construction. GoalIsValid is checked at most once every two seconds, and
 * it passes only while the enemy is hit, grounded, not attacking and not in hit reaction, and a
 * new roll falls below that chance.
 */
using UnityEngine;

public class JumpBack : Goal 
{
	public float initalVelocity;
	public float minDistance;
	public float maxDistance;
	public int jumpHeight;

	private float lastCheckTime;
	private float checkTime;
	private int rngTime;

	public JumpBack(JumpBackComponent component, Character newAttacker) : base (component, newAttacker)
	{
		_goalStateMask = (int)GoalState.jumpBack;

		initalVelocity = component.initalVelocity;
		minDistance = component.minDistance;
		maxDistance = component.maxDistance;
		jumpHeight = component.jumpHeight;

		lastCheckTime = -1.0f;
		checkTime = 2.0f;
		rngTime = Random.Range(0, 100);
	}

	public override void Start()
	{
		base.Start();

		attacker.nextAbilStateMask = (int)CharState.jump;
		attacker.FinishActiveAbil();
	}

	public override bool GoalIsValid()
	{
		// Calls inside the window return false without rolling. A check that gets through restarts
		// the window even if the later tests fail: a check at 5.0 means the next roll comes after
		// 7.0.
		if (Time.time - lastCheckTime > checkTime)
		{
			lastCheckTime = Time.time;
		}
		else
		{
			return false;
		}

		// With rngTime 30, a roll of 0 to 29 passes, which is about a 30 percent chance.
		return Masks.MaskContainsAny(attacker.currentStateMask, (int)CharState.hit) && 
			Random.Range(0, 100) < rngTime &&
			!Masks.MaskContainsAny(attacker.currentStateMask, 
				(int)(CharState.attackRecovery | CharState.attackWindup | CharState.attack | CharState.hitReaction)) && attacker.grounded; //and attacker isn't jumping
	}

	public override bool GoalStillValid()
	{
		return base.GoalStillValid() && Masks.MaskContainsAny(attacker.currentStateMask, (int)CharState.jump);
	}
}
