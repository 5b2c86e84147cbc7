/*
 * Holds seek settings and builds a fresh SeekTarget for each GetGoalObjectCopy call. When selected
 * and on, it draws startSeekingRange as a green wire sphere.
 */
using System.Collections.Generic;
using UnityEngine;

public class SeekTargetComponent : GoalComponent
{
	/// <summary>
	/// Each SeekTarget reads this same list, not a copy.
	/// </summary>
	public List<PhysicsActor> targets;

	public float startSeekingRange;

	public LayerMask defaultSeekLayers;

	public LayerMask blockingLayers;

	public bool activePatrol;

	public bool randomIdle;

	public float randomIdleMinTime = 15f;

	public float randomIdleMaxTime = 30f;

	public override Goal GetGoalObjectCopy(Character attacker)
	{
		return new SeekTarget(this, attacker);
	}

	public void OnDrawGizmosSelected()
	{
		if (on)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(base.transform.position, startSeekingRange);
		}
	}
}
