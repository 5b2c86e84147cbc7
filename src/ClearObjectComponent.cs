/*
 * Inspector settings for ClearObject. GetGoalObjectCopy builds a new goal from them for each
 * attacker, and the gizmo shows the ray range.
 */
using UnityEngine;

public class ClearObjectComponent : GoalComponent
{
	public LayerMask layersToCheck;
	public bool canJump;
	public bool canBreak;
	public float range = 2.0f;

	public override Goal GetGoalObjectCopy(Character attacker)
	{
		return new ClearObject(this, attacker);
	}

	public void OnDrawGizmosSelected()
	{
		if (on)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere(this.transform.position, range);
		}
	}
}
