/*
 * Directed, serialized link from one PathNode to another, carrying the character states needed to
 * traverse it. Init, run by the owning node, stores that node, folds the states into a bit mask,
 * measures the offset and cost, and subscribes to triggers that switch active on or off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PathNodeConnection
{
	/// <summary>
	/// Value of active at Init; Reset restores it.
	/// </summary>
	protected bool def_active;

	[NonSerialized]
	public PathNode fromNode;

	public PathNode toNode;

	protected Vector3 _vectFromTo;

	protected int _stateMask;

	protected float _cost;

	public bool active = true;

	public List<CharState> states = new List<CharState>();

	public List<Trigger> activatingTriggers = new List<Trigger>();

	public List<Trigger> deActivatingTriggers = new List<Trigger>();

	public Vector3 vectFromTo => _vectFromTo;

	public int stateMask => _stateMask;

	public float cost => _cost;

	public virtual void Init(PathNode inFromNode)
	{
		def_active = active;
		fromNode = inFromNode;
		_stateMask = 0;
		// E.g. states run and jump give a stateMask of (int)run | (int)jump.
		foreach (CharState state in states)
		{
			_stateMask |= (int)state;
		}
		if (toNode == null)
		{
			Debug.LogError(fromNode.ToString() + "'s connection missing to node");
		}
		else
		{
			_vectFromTo = toNode.transform.position - fromNode.transform.position;
			_cost = vectFromTo.magnitude;
		}
		foreach (Trigger activatingTrigger in activatingTriggers)
		{
			if (activatingTrigger == null)
			{
				Debug.LogError(fromNode.ToString() + "'s connection to " + toNode.ToString() + " has a null activating trigger");
			}
			else
			{
				// The handlers react only to a trigger's Enter state, so leaving a trigger changes
				// nothing.
				activatingTrigger.OnTriggerTouchChange += ActivatingTriggerHandler;
			}
		}
		foreach (Trigger deActivatingTrigger in deActivatingTriggers)
		{
			if (deActivatingTrigger == null)
			{
				Debug.LogError(fromNode.ToString() + "'s connection to " + toNode.ToString() + " has a null de-activating trigger");
			}
			else
			{
				deActivatingTrigger.OnTriggerTouchChange += DeActivatingTriggerHandler;
			}
		}
	}

	public virtual void Reset()
	{
		active = def_active;
	}

	/// <summary>
	/// Copies only states and toNode. Triggers aren't carried over, active starts true, and Init
	/// recomputes the cost from the same fromNode.
	/// </summary>
	public PathNodeConnection GetCopy()
	{
		PathNodeConnection pathNodeConnection = new PathNodeConnection();
		foreach (CharState state in states)
		{
			pathNodeConnection.states.Add(state);
		}
		pathNodeConnection.toNode = toNode;
		pathNodeConnection.Init(fromNode);
		return pathNodeConnection;
	}

	private void ActivatingTriggerHandler(Trigger t)
	{
		if (t.state == TriggerState.Enter)
		{
			active = true;
		}
	}

	private void DeActivatingTriggerHandler(Trigger t)
	{
		if (t.state == TriggerState.Enter)
		{
			active = false;
		}
	}
}
