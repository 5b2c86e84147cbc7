/*
 * Holds retreat settings and builds a fresh Retreat from them for each GetGoalObjectCopy call.
 */
using UnityEngine;

public class RetreatComponent : GoalComponent
{
	public float startRetreatRange = 3f;

	public LayerMask blockingLayers;

	public bool retreatOnlyWhenHit;

	public float minRetreatDistance = 2f;

	public float maxRetreatDistance = 5f;

	public override Goal GetGoalObjectCopy(Character attacker)
	{
		return new Retreat(this, attacker);
	}

	public void OnDrawGizmosSelected()
	{
		if (on)
		{
			Gizmos.color = Color.blue;
			// Drawn as a sphere, though Retreat compares only x distance.
			Gizmos.DrawWireSphere(base.transform.position, startRetreatRange);
		}
	}
}
