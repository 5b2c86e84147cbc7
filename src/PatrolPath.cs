/*
 * Goal that walks a character back and forth between a start node and an end node. The forward
 * path comes from FollowPath, and _reversePath comes from FindPath run from end to start. Start
 * picks the list by which end node is nearer and resumes at the connection leaving the current
 * node. Node touches advance the step, and reaching a list's last node switches lists. An optional
 * pause at each end holds _pauseCharStates until Update resumes.
 */
using System.Collections.Generic;
using UnityEngine;

public class PatrolPath : FollowPath
{
	private bool _reverse;
	private float _pauseTimeAtEnds;

	private int _pauseCharStates;
	/// <summary>
	/// -1 means no pause is running.
	/// </summary>
	public float pauseStartTime = -1f;
	private List<PathNodeConnection> _reversePath;

	public float pauseTimeAtEnds => _pauseTimeAtEnds;

	public PatrolPath(PatrolPathComponent component, Character attacker)
		: base(component, attacker)
	{
		_goalStateMask = (int)GoalState.patrolPath;
		_pauseTimeAtEnds = component.pauseTimeAtEnds;
		_pauseCharStates = 0;
		_reverse = false;
		if (component.pauseCharStates != null)
		{
			CharState[] pauseCharStates = component.pauseCharStates;
			foreach (CharState charState in pauseCharStates)
			{
				_pauseCharStates |= (int)charState;
			}
		}
		_reversePath = PathManager.FindPath(component.endNode, component.startNode);
	}

	protected override void SetPath(PathNode start, PathNode end)
	{
		base.SetPath(start, end);
		_reversePath = PathManager.FindPath(end, start);
	}

	public override void Start()
	{
		attacker.OnNodeTouched += NodeTouchedHandler;
		// num3 stays -1 with no current node; 0 only marks that a lookup on the chosen list is
		// needed.
		float num = Vector3.Distance(attacker.collider.bounds.center, _startNode.transform.position);
		float num2 = Vector3.Distance(attacker.collider.bounds.center, _endNode.transform.position);
		int num3 = -1;
		if (attacker.currentNode != null)
		{
			num3 = 0;
		}
		// E.g. being 2 units from the end node and 8 from the start node selects _reversePath.
		if (num2 < num)
		{
			if (num3 == 0)
			{
				// A result of -1, when the node starts no connection on the list, falls back to
				// the first connection.
				num3 = PathManager.PathContainsFromNode(_reversePath, attacker.currentNode.uuid);
			}
			if (num3 >= 0)
			{
				currentConnect = _reversePath[num3];
				currentStep = num3;
			}
			else
			{
				currentConnect = _reversePath[0];
				currentStep = 0;
			}
			totalSteps = _reversePath.Count - 1;
			_reverse = true;
		}
		else
		{
			if (num3 == 0)
			{
				num3 = PathManager.PathContainsFromNode(path, attacker.currentNode.uuid);
			}
			if (num3 >= 0)
			{
				currentConnect = path[num3];
				currentStep = num3;
			}
			else
			{
				currentConnect = path[0];
				currentStep = 0;
			}
			totalSteps = path.Count - 1;
			_reverse = false;
		}
		SetFacing();
		attacker.nextAbilStateMask = currentConnect.stateMask;
		attacker.FinishActiveAbil();
	}

	public override void Update()
	{
		base.Update();
		// Resumes only outside a fixed set of states, with a pause running and pauseTimeAtEnds
		// elapsed: a pause started at 10.0 with 2 seconds resumes on the first Update at or after
		// 12.0.
		if (!Masks.MaskContainsAny(attacker.currentStateMask, (CharState)184328) && pauseStartTime >= 0f && Time.time - pauseStartTime >= pauseTimeAtEnds)
		{
			pauseStartTime = -1f;
			attacker.nextAbilStateMask = currentConnect.stateMask;
			attacker.FinishActiveAbil();
		}
	}

	public override bool GoalStillValid()
	{
		// Goal's lock check, not FollowPath's, whose end-of-path test ended the patrol at its end node.
		bool flag = !Masks.MaskContainsAny(attacker.currentStateMask, CharState.hardLockState);
		// The goal also becomes invalid after a hit, with a reaction intended, or while the seek,
		// attack or clear goal states are set.
		if (flag && (!attacker.hitTaken && !Masks.MaskContainsAny(attacker.abilIntentAndValidMask, CharState.reaction)))
		{
			return !Masks.MaskContainsAny(attacker.currentGoalState, GoalState.seekTarget | GoalState.attackTarget | GoalState.clearObject);
		}
		return false;
	}

	protected override void NodeTouchedHandler(PathNode node)
	{
		// Only touching the current connection's target node advances the step, and never past
		// totalSteps.
		if (currentStep < totalSteps && node == currentConnect.toNode)
		{
			if (_reverse)
			{
				currentConnect = _reversePath[++currentStep];
			}
			else
			{
				currentConnect = path[++currentStep];
			}
			SetFacing();
			attacker.nextAbilStateMask = currentConnect.stateMask;
			if (attacker.grounded)
			{
				attacker.FinishActiveAbil();
			}
			Debug.Log("moved to next connect " + currentConnect.fromNode.uuid + " -- " + currentConnect.toNode.uuid);
		}
		// Runs on any touch of the forward path's final node, whatever the current step.
		if (!_reverse && node == path[path.Count - 1].toNode)
		{
			_reverse = true;
			currentStep = 0;
			totalSteps = _reversePath.Count - 1;
			currentConnect = _reversePath[0];
			SetFacing();
			if (pauseTimeAtEnds > 0f)
			{
				// During a pause the character gets _pauseCharStates; Update later supplies the
				// connection's mask.
				attacker.nextAbilStateMask = _pauseCharStates;
				pauseStartTime = Time.time;
			}
			else
			{
				attacker.nextAbilStateMask = currentConnect.stateMask;
			}
			if (attacker.grounded)
			{
				attacker.FinishActiveAbil();
			}
		}
		else if (_reverse && node == _reversePath[_reversePath.Count - 1].toNode)
		{
			_reverse = false;
			currentStep = 0;
			totalSteps = path.Count - 1;
			currentConnect = path[0];
			SetFacing();
			if (pauseTimeAtEnds > 0f)
			{
				attacker.nextAbilStateMask = _pauseCharStates;
				pauseStartTime = Time.time;
			}
			else
			{
				attacker.nextAbilStateMask = currentConnect.stateMask;
			}
			if (attacker.grounded)
			{
				attacker.FinishActiveAbil();
			}
		}
	}
}
