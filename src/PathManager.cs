/*
 * Scene-wide pathfinding queries, reached through static methods on one found instance that Awake
 * must set up first. Awake gathers the scene's active PathNode and PathRegion objects and
 * initializes each with its array index, and each node takes that index as its uuid. Region
 * queries map points to regions and check direct links. Node queries find the nearest node and run
 * an A* search over active connections, returning the connections from start to goal.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathManager : MonoBehaviour
{
	public static PathManager instance;

	protected PathNode[] pathNodes;

	protected PathRegion[] regions;

	private void Awake()
	{
		instance = Object.FindObjectOfType(typeof(PathManager)) as PathManager;
		pathNodes = Object.FindObjectsOfType(typeof(PathNode)) as PathNode[];
		if (pathNodes != null)
		{
			for (int i = 0; i < pathNodes.Length; i++)
			{
				pathNodes[i].Init(i);
			}
		}
		regions = Object.FindObjectsOfType(typeof(PathRegion)) as PathRegion[];
		if (regions != null)
		{
			for (int j = 0; j < regions.Length; j++)
			{
				regions[j].Init(j);
			}
		}
	}

	public static void Reset()
	{
		if (instance.pathNodes != null)
		{
			PathNode[] array = instance.pathNodes;
			foreach (PathNode pathNode in array)
			{
				pathNode.Reset();
			}
		}
		if (instance.regions != null)
		{
			PathRegion[] array = instance.regions;
			foreach (PathRegion pathRegion in array)
			{
				pathRegion.Reset();
			}
		}
	}

	/// <summary>
	/// The first region in array order whose bounds contain the point wins, so overlaps resolve to
	/// the earlier one; -1 means none does.
	/// </summary>
	public static int GetRegionFromPoint(Vector3 position)
	{
		if (instance.regions == null)
		{
			Debug.LogError("no regions to check against for Get Region");
			return -1;
		}
		PathRegion[] array = instance.regions;
		foreach (PathRegion pathRegion in array)
		{
			if (pathRegion.bounds.Contains(position))
			{
				return pathRegion.uuid;
			}
		}
		return -1;
	}

	public static bool AreRegionsConnected(int r1, int r2)
	{
		// Ids index regions directly, so out-of-range ids, including -1 from GetRegionFromPoint,
		// give false.
		int num = instance.regions.Length;
		if (r1 < 0 || r1 > num - 1 || r2 < 0 || r2 > num - 1)
		{
			return false;
		}
		// Only direct, active links from r1 to r2 count; a two-hop route reports false.
		PathRegionConnection[] connections = instance.regions[r1].GetConnections(true);
		if (connections == null)
		{
			return false;
		}
		PathRegionConnection[] array = connections;
		foreach (PathRegionConnection pathRegionConnection in array)
		{
			if (pathRegionConnection.toRegion.uuid == r2)
			{
				return true;
			}
		}
		return false;
	}

	public static bool PointsInConnectedRegion(Vector3 p1, Vector3 p2)
	{
		int regionFromPoint = GetRegionFromPoint(p1);
		int regionFromPoint2 = GetRegionFromPoint(p2);
		if (regionFromPoint < 0 || regionFromPoint2 < 0)
		{
			return false;
		}
		if (regionFromPoint == regionFromPoint2)
		{
			return true;
		}
		return AreRegionsConnected(regionFromPoint, regionFromPoint2);
	}

	public static PathNode ClosestNodeToPoint(Vector3 p)
	{
		PathNode result = null;
		// Nodes 100000 or more units away are never chosen; if none is closer the result is null.
		float num = 100000f;
		if (instance.pathNodes != null)
		{
			PathNode[] array = instance.pathNodes;
			foreach (PathNode pathNode in array)
			{
				float num2 = Vector3.Distance(p, pathNode.transform.position);
				if (num2 < num)
				{
					num = num2;
					result = pathNode;
				}
			}
		}
		return result;
	}

	public static PathNode ClosestNodeToPoint(Vector3 p, int lm)
	{
		PathNode result = null;
		float num = 100000f;
		if (instance.pathNodes != null)
		{
			PathNode[] array = instance.pathNodes;
			foreach (PathNode pathNode in array)
			{
				Vector3 vector = pathNode.transform.position - p;
				float magnitude = vector.magnitude;
				// Distance is checked before the ray, so rays are cast only for nodes that would
				// beat the best so far; nodes whose line from p hits layer mask lm are skipped.
				if (magnitude < num && !Physics.Raycast(p, vector.normalized, magnitude, lm))
				{
					num = magnitude;
					result = pathNode;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Returns a new list running the path backwards, with the ends of each copied connection
	/// swapped: A→B, B→C becomes C→B, B→A. Both lists are logged.
	/// </summary>
	public static List<PathNodeConnection> ReversePath(List<PathNodeConnection> path)
	{
		List<PathNodeConnection> list = new List<PathNodeConnection>();
		foreach (PathNodeConnection item in path)
		{
			Debug.Log(item.fromNode.uuid + " to " + item.toNode.uuid);
		}
		for (int num = path.Count - 1; num >= 0; num--)
		{
			PathNodeConnection copy = path[num].GetCopy();
			PathNode toNode = copy.toNode;
			copy.toNode = copy.fromNode;
			// Init makes the old toNode the new fromNode and recomputes the offset and cost for
			// that direction.
			copy.Init(toNode);
			list.Add(copy);
		}
		foreach (PathNodeConnection item2 in list)
		{
			Debug.Log(item2.fromNode.uuid + " to " + item2.toNode.uuid);
		}
		return list;
	}

	public static int PathContainsToNode(List<PathNodeConnection> list, int uuid)
	{
		int result = -1;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].toNode.uuid == uuid)
			{
				result = i;
				break;
			}
		}
		return result;
	}

	public static int PathContainsFromNode(List<PathNodeConnection> list, int uuid)
	{
		int result = -1;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].fromNode.uuid == uuid)
			{
				result = i;
				break;
			}
		}
		return result;
	}

	private static int RecordListContains(List<PathNodeRecord> list, int uuid)
	{
		int result = -1;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].node.uuid == uuid)
			{
				result = i;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// A* search with list2 as the open list and list3 as the closed list. Returns null with no
	/// nodes or an unreachable goal, an empty list when start is goal, and otherwise the
	/// connections in travel order.
	/// </summary>
	public static List<PathNodeConnection> FindPath(PathNode start, PathNode goal)
	{
		List<PathNodeConnection> list = null;
		if (instance.pathNodes == null)
		{
			return null;
		}
		PathNodeRecordComparer comparer = new PathNodeRecordComparer();
		PathNodeRecord pathNodeRecord = new PathNodeRecord();
		pathNodeRecord.node = start;
		pathNodeRecord.connection = null;
		pathNodeRecord.costSoFar = 0f;
		pathNodeRecord.estimatedTotalCost = GetHeuristicValue(start, goal);
		List<PathNodeRecord> list2 = new List<PathNodeRecord>();
		list2.Add(pathNodeRecord);
		List<PathNodeRecord> list3 = new List<PathNodeRecord>();
		PathNodeRecord pathNodeRecord2 = null;
		while (list2.Count > 0)
		{
			if (list2.Count > 1)
			{
				// The cheapest estimatedTotalCost moves to index 0; open records change cost in
				// place, so the list is sorted every pass.
				list2.Sort(comparer);
			}
			pathNodeRecord2 = list2[0];
			if (pathNodeRecord2.node == goal)
			{
				break;
			}
			PathNodeConnection[] connections = pathNodeRecord2.node.GetConnections(true);
			if (connections != null)
			{
				PathNodeConnection[] array = connections;
				foreach (PathNodeConnection pathNodeConnection in array)
				{
					PathNode toNode = pathNodeConnection.toNode;
					float num = pathNodeRecord2.costSoFar + pathNodeConnection.cost;
					int num2 = RecordListContains(list3, toNode.uuid);
					int num4 = RecordListContains(list2, toNode.uuid);
					PathNodeRecord pathNodeRecord3;
					float num3;
					// A closed node reached more cheaply is reopened and added back to list2
					// below, keeping its heuristic part, estimatedTotalCost minus costSoFar.
					if (num2 >= 0)
					{
						pathNodeRecord3 = list3[num2];
						if (pathNodeRecord3.costSoFar <= num)
						{
							continue;
						}
						list3.RemoveAt(num2);
						num3 = pathNodeRecord3.estimatedTotalCost - pathNodeRecord3.costSoFar;
					}
					else if (num4 >= 0)
					{
						// An open node reached more cheaply is updated in place and not added a
						// second time.
						pathNodeRecord3 = list2[num4];
						if (pathNodeRecord3.costSoFar <= num)
						{
							continue;
						}
						num3 = pathNodeRecord3.estimatedTotalCost - pathNodeRecord3.costSoFar;
					}
					else
					{
						pathNodeRecord3 = new PathNodeRecord();
						pathNodeRecord3.node = toNode;
						num3 = GetHeuristicValue(toNode, goal);
					}
					// E.g. costSoFar 4 plus connection cost 3 gives 7; with heuristic 5,
					// estimatedTotalCost is 12.
					pathNodeRecord3.costSoFar = num;
					pathNodeRecord3.connection = pathNodeConnection;
					pathNodeRecord3.estimatedTotalCost = num + num3;
					if (num4 < 0)
					{
						list2.Add(pathNodeRecord3);
					}
				}
			}
			list2.Remove(pathNodeRecord2);
			list3.Add(pathNodeRecord2);
		}
		// If list2 emptied first, the last expanded record isn't the goal and null is returned.
		if (pathNodeRecord2.node == goal)
		{
			list = new List<PathNodeConnection>();
			while (pathNodeRecord2.node != start)
			{
				list.Add(pathNodeRecord2.connection);
				pathNodeRecord2 = list3[RecordListContains(list3, pathNodeRecord2.connection.fromNode.uuid)];
			}
			list.Reverse();
		}
		return list;
	}

	/// <summary>
	/// Connection costs are straight-line lengths too, so by the triangle inequality this never
	/// overestimates.
	/// </summary>
	private static float GetHeuristicValue(PathNode start, PathNode goal)
	{
		return Vector3.Distance(start.transform.position, goal.transform.position);
	}
}
