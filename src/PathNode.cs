/*
 * Waypoint for PathManager, built as a trigger box so characters that touch it notify their path
 * agent. Init, called by PathManager with the node's index, sets uuid and binds each outgoing
 * connection to this node; Reset restores the connections' active flags.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class PathNode : MonoBehaviour
{
	protected int _uuid;

	public int uuid;

	public int testBitMask;

	public List<PathNodeConnection> connections = new List<PathNodeConnection>();

	/// <summary>
	/// Run is red, jump is green, and jumpOff is green with half blue; any other state gives fully
	/// transparent black.
	/// </summary>
	public static Color GetStateColor(CharState inState)
	{
		Color result = default(Color);
		switch (inState)
		{
		case CharState.run:
			result.r = 1f;
			result.a = 1f;
			break;
		case CharState.jump:
			result.g = 1f;
			result.a = 1f;
			break;
		case CharState.jumpOff:
			result.g = 1f;
			result.b = 0.5f;
			result.a = 1f;
			break;
		}
		return result;
	}

	public virtual void Init(int ID)
	{
		uuid = ID;
		// As a trigger, the box reports touches without blocking movement.
		GetComponent<Collider>().isTrigger = true;
		foreach (PathNodeConnection connection in connections)
		{
			connection.Init(this);
		}
	}

	public virtual void Reset()
	{
		foreach (PathNodeConnection connection in connections)
		{
			connection.Reset();
		}
	}

	public int GetNumConnections(bool requireActive)
	{
		if (connections == null)
		{
			return 0;
		}
		int num = 0;
		foreach (PathNodeConnection connection in connections)
		{
			if (!requireActive || connection.active)
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Returns null rather than an empty array when nothing qualifies, and FindPath checks for that
	/// null; counting first lets the array be sized exactly.
	/// </summary>
	public PathNodeConnection[] GetConnections(bool requireActive)
	{
		if (connections == null)
		{
			return null;
		}
		int numConnections = GetNumConnections(requireActive);
		if (numConnections <= 0)
		{
			return null;
		}
		PathNodeConnection[] array = new PathNodeConnection[numConnections];
		int num = 0;
		foreach (PathNodeConnection connection in connections)
		{
			if (!requireActive || connection.active)
			{
				array[num] = connection;
				num++;
			}
		}
		return array;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Character")
		{
			// This is null both when the collider has no Actor and when its Actor isn't an
			// IPathAgent.
			IPathAgent pathAgent = other.GetComponent<Actor>() as IPathAgent;
			if (pathAgent != null)
			{
				pathAgent.NodeTouched(this);
			}
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.gameObject.tag == "Character")
		{
			IPathAgent pathAgent = other.GetComponent<Actor>() as IPathAgent;
			if (pathAgent != null)
			{
				pathAgent.NodeUnTouched(this);
			}
		}
	}
}
