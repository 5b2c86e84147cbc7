/*
 * Inspector settings for FollowPath: the end nodes and line-of-sight layers, copied into a new
 * goal for each attacker.
 */
using UnityEngine;

public class FollowPathComponent : GoalComponent
{
	public LayerMask losCheckLayers;
	public PathNode startNode;
	public PathNode endNode;

	public override Goal GetGoalObjectCopy(Character attacker)
	{
		return new FollowPath(this, attacker);
	}
}
