/*
 * Goal that walks an enemy along a chain of node connections that PathManager finds between two
 * nodes. Start resumes at the step matching the attacker's current node and requests that
 * connection's state. Each touched node that ends the current connection advances one step,
 * updates the facing and requests the next state. Finish unhooks the node handler and rebuilds a
 * route that was left early. The goal stays valid until the final node is reached or the attacker
 * enters a seek, attack or clear-object goal state.
 */
using UnityEngine;
using System.Collections.Generic;

public class FollowPath : Goal
{
	protected PathNode _startNode;
	protected PathNode _endNode;

	/// <summary>
	/// path[i].toNode is where step i ends, and path[i].stateMask is the state used to travel it.
	/// </summary>
	public List<PathNodeConnection> path;

	public PathNodeConnection currentConnect;

	/// <summary>
	/// Index into path; totalSteps holds the last index.
	/// </summary>
	protected int currentStep;
	protected int totalSteps;

	public int lastCheckStart;
	public int lastCheckEnd;

	public LayerMask losCheckLayer;

	public FollowPath(FollowPathComponent component, Character newAttacker) : base (component, newAttacker)
	{
		_goalStateMask = (int)GoalState.followPath;

		if (component.startNode != null && component.endNode != null)
		{
			SetPath(component.startNode, component.endNode);
		}

		losCheckLayer = component.losCheckLayers;

		// Subscribed once for the goal's lifetime; unlike the node handler, it is not removed in
		// Finish.
		attacker.OnSpawn += CharacterSpawnHandler;

		lastCheckStart = -1;
		lastCheckEnd = -1;
	}

	protected virtual void SetPath(PathNode start, PathNode end)
	{
		_startNode = start;
		_endNode = end;
		path = PathManager.FindPath(start, end);
	}

	public override void Start()
	{
		base.Start();

		// Added here and removed in Finish, so node touches advance the path only while the goal
		// runs.
		attacker.OnNodeTouched += NodeTouchedHandler;

		int indexOfCurrentNode = -1;
		if (attacker.currentNode != null)
		{
			indexOfCurrentNode = PathManager.PathContainsFromNode(path, attacker.currentNode.uuid);
		}

		// A non-negative index is used as the step to resume from; otherwise the route starts at
		// step 0.
		if (indexOfCurrentNode >= 0)
		{
			currentConnect = path[indexOfCurrentNode];
			currentStep = indexOfCurrentNode;
		}
		else
		{
			currentConnect = path[0];
			currentStep = 0;
		}
		// With 4 connections, totalSteps is 3, so NodeTouchedHandler can advance at most to
		// path[3].
		totalSteps = path.Count - 1;

		SetFacing();

		attacker.nextAbilStateMask = currentConnect.stateMask;
		attacker.FinishActiveAbil();
	}

	public override void Update()
	{
		base.Update();

		// Requests the connection's state again once the attacker has left it, but not during
		// locomotion or taunt states.
		if (!Masks.MaskContainsAny(attacker.currentStateMask, currentConnect.stateMask) &&
			!Masks.MaskContainsAny(attacker.currentStateMask, (int)(CharState.locomotionState | CharState.taunt)))
		{
			attacker.nextAbilStateMask = currentConnect.stateMask;
			attacker.FinishActiveAbil();
		}
	}

	public override void Finish()
	{
		base.Finish();

		attacker.OnNodeTouched -= NodeTouchedHandler;

		// A route left before its last node is rebuilt, so the goal can be selected again later.
		bool interrupted = path != null && path.Count > 0 && attacker.currentNode != path[path.Count - 1].toNode;

		// With path cleared, GoalIsValid fails unless the interrupted route is rebuilt below.
		currentConnect = null;
		path = null;

		if (interrupted && _startNode != null && _endNode != null)
		{
			SetPath(_startNode, _endNode);
		}
	}

	protected virtual void NodeTouchedHandler(PathNode node)
	{
		// Touches after the last step are ignored, which keeps ++currentStep inside path.
		if (currentStep < totalSteps)
		{
			if (node == currentConnect.toNode)
			{
				currentConnect = path[++currentStep];
				SetFacing();
				attacker.nextAbilStateMask = currentConnect.stateMask;
				// While airborne, the next state is only queued; the active ability is not
				// finished in mid-air.
				if (attacker.grounded)
				{
					attacker.FinishActiveAbil();
				}
			}
		}
	}

	protected void SetFacing()
	{
		var dist = currentConnect.toNode.transform.position - attacker.collider.bounds.center;
		// Only the sign of x matters, and an x of exactly 0 faces left.
		attacker.facing = dist.x > 0.0f ? CharFacing.right : CharFacing.left;
	}

	private void CharacterSpawnHandler()
	{
		lastCheckStart = -1;
		lastCheckEnd = -1;
	}

	public override bool GoalIsValid()
	{
		return attacker.grounded &&
			!Masks.MaskContainsAny(attacker.currentStateMask, (int)(CharState.jumpWindup | CharState.jumpAttack)) &&
			path != null && path.Count > 0;
	}

	public override bool GoalStillValid()
	{
		bool baseValid = base.GoalStillValid();
		return baseValid &&
			!attacker.hitTaken &&
			!Masks.MaskContainsAny(attacker.abilIntentAndValidMask, (int)(CharState.reaction)) &&
			!Masks.MaskContainsAny(attacker.currentGoalState, (int)(GoalState.seekTarget | GoalState.attackTarget | GoalState.clearObject)) &&
			attacker.currentNode != path[path.Count - 1].toNode;
	}
}
