/*
 * Defines a box-shaped path region with connections to other regions that can be active or
 * inactive. Init must run first: it stores the id, centres bounds on the object's position and
 * lets each connection initialise against this region. Queries count or collect connections,
 * optionally only the active ones. The Scene view draws the box and one line per connection.
 */
using UnityEngine;

public class PathRegion : MonoBehaviour
{
	public Vector3 size;

	public Bounds bounds;

	public Color gizmoColor;

	public PathRegionConnection[] connections;

	protected int _uuid;

	public int uuid { get { return _uuid; } }

	public void Init(int id)
	{
		_uuid = id;
		// bounds is taken from the position at Init time and does not follow later moves.
		bounds.center = transform.position;
		bounds.size = size;
		
		if(connections != null)
		{
			foreach(PathRegionConnection connection in connections)
			{
				connection.Init(this);
			}
		}
	}

	public void Reset()
	{
		if(connections != null)
		{
			foreach(PathRegionConnection connection in connections)
			{
				connection.Reset();
			}
		}
	}

	public int GetNumConnections(bool requireActive)
	{
		if(connections != null)
		{
			int numConnections = 0;
			
			foreach(PathRegionConnection connection in connections)
			{
				if(!requireActive || connection.active)
				{
					numConnections ++;
				}
			}

			return numConnections;
		}
		
		return 0;
	}

	public PathRegionConnection[] GetConnections(bool requireActive)
	{
		if(connections != null)
		{
			// The count sizes the result exactly, so the fill loop must use the same filter.
			int numConnections = GetNumConnections(requireActive);

			if(numConnections > 0)
			{
				PathRegionConnection[] allConnections = new PathRegionConnection[numConnections];
				int ndx = 0;
				
				foreach(PathRegionConnection connection in connections)
				{
					if(!requireActive || connection.active)
					{
						allConnections[ndx] = connection;
						ndx ++;
					}
				}

				return allConnections;
			}
		}

		// Returns null, not an empty array, when no connection qualifies, so callers must check
		// for null.
		return null;
	}

	void OnDrawGizmos()
	{
		Gizmos.color = gizmoColor;
		Gizmos.DrawWireCube(transform.position, size);
		Gizmos.color = new Color(gizmoColor.r, gizmoColor.g, gizmoColor.b, 0.5f);
		Gizmos.DrawCube(transform.position, Vector3.one * 0.5f);
		
		if(connections != null)
		{
			foreach(PathRegionConnection connection in connections)
			{
				if(connection.toRegion != null)
				{
					var color = gizmoColor;
					
					// Inactive connections are drawn faded at alpha 0.4, active ones opaque.
					if(!connection.active)
					{
						color.a = 0.4f;
					}
					else
					{
						color.a = 1.0f;
					}
					
					Vector3 myPos = transform.position;
					Vector3 connPos = connection.toRegion.transform.position;
					Gizmos.color = color;
					Gizmos.DrawLine(myPos, connPos);
					// The sphere sits 0.9 units from the target, back toward this region, marking
					// the connection's direction.
					Gizmos.DrawSphere(connPos + (myPos - connPos).normalized * 0.9f, 0.15f);
				}
			}
		}
	}
}
