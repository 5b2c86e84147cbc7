using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Object representing a track.
/// </summary>
public class Track : MonoBehaviour {
		
	public TrackNode[] nodes;
	
	public Collider clientPreviewCollider;
	
	/// <summary>
	/// Stays 0 when nodes is null, because Awake sets it only when nodes is present.
	/// </summary>
	protected int _totalNodes = 0;
	public int totalNodes { get { return _totalNodes; } }
	
    /// <summary>
    ///     Finds the index of the record whose node has <paramref name="uuid"/> in <paramref name="list"/>.
    /// </summary>
    /// <returns>
    ///     The index of the record if it exists, -1 otherwise.
    /// </returns>	
	private static int RecordListContains(List<TrackNodeRecord> list, int uuid) {
		int ret = -1;
		for (int i = 0; i < list.Count; i++) {
			if (list[i].node.uuid == uuid) {
				ret = i;
				break;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Use Awake to initialize.
	/// </summary>		
	void Awake () {
		if (nodes != null) {
			_totalNodes = nodes.Length;
		
			for (int i = 0; i < nodes.Length; i++) {
				// A node's uuid is its index in nodes, which is why GoToNode can use an index and
				// FindPath can look records up by uuid.
				nodes[i].Init(i);
			}
		}
	}
    
	/// <summary>
    ///     Determines if <paramref name="id"/> represents a valid node in the <see cref="Track.nodes"/> list.
    /// </summary>
    /// <returns>
    ///     <c>true</c>. if <paramref name="id"/> represents a valid node, <c>false</c> otherwise..
    /// </returns>	
	public bool NodeInRange (int id) {
		if (nodes == null || nodes.Length <= 0) {
			return false;
		}
		
		return (id >= 0 && id < nodes.Length);
	}
    
	/// <summary>
    ///     Finds a path from <paramref name="start"/> to <paramref name="goal"/> using pathfinding.
    /// </summary>
    /// <returns>
    ///     A list of TrackNodeConnection objects representing the path. Null if no path exists.
    /// </returns>
	public List<TrackNodeConnection> FindPath(TrackNode start, TrackNode goal) {
		// Stays null when the goal cannot be reached, and the caller relies on that.
		List<TrackNodeConnection> path = null;
		
		Debug.Log(this + " looking up path for " + start.uuid + " to " + goal.uuid);
		
		TrackNodeRecordComparer lc = new TrackNodeRecordComparer();
		
		TrackNodeRecord startNR = new TrackNodeRecord();
        startNR.node = start;
        startNR.connection = null;
        startNR.costSoFar = 0;
        startNR.estimatedTotalCost = GetHeuristicValue(start, goal);

        List<TrackNodeRecord> open = new List<TrackNodeRecord>();
        open.Add(startNR);

        List<TrackNodeRecord> closed = new List<TrackNodeRecord>();
        
		TrackNodeRecord currNode = null;
		
		// A* algorithm
        while (open.Count > 0) {
            if (open.Count > 1) {
                // The list is sorted again on every pass so that open[0] is always the record with
                // the lowest estimated total cost.
                open.Sort (lc);
            }
   
            currNode = open[0];

            if (currNode.node == goal) {
                break;
            }
			
            // Only active connections are followed, so turning a connection off reroutes clients
            // the next time a path is searched.
            TrackNodeConnection[] conns = currNode.node.GetConnections(true);
            if (conns != null) {			
                foreach (TrackNodeConnection conn in conns) {
                    TrackNode endNode = conn.toNode;
                    float endNodeCost = currNode.costSoFar + conn.cost;
					int closedIdx = RecordListContains(closed, endNode.uuid);
					int openIdx = RecordListContains(open, endNode.uuid);
					TrackNodeRecord endNode_;
					float endNodeHeuristic;
					if (closedIdx >= 0) {
						endNode_ = closed[closedIdx];
						// A route that is no better than the one already recorded is skipped.
						if (endNode_.costSoFar <= endNodeCost) {
							continue;
						}
						
						closed.RemoveAt(closedIdx);
						// When a better route to an existing record is found, its stored heuristic
						// is taken as the old estimated total minus the old cost so far.
						endNodeHeuristic = endNodeCost - endNode_.costSoFar;					
					} else if (openIdx >= 0) {
						endNode_ = open[openIdx];
						if (endNode_.costSoFar <= endNodeCost) {
							continue;
						}
						
						endNodeHeuristic = endNodeCost - endNode_.costSoFar;
					} else {
						endNode_ = new TrackNodeRecord();
						endNode_.node = endNode;
						endNodeHeuristic = GetHeuristicValue(endNode, goal);
					}
					
                    endNode_.costSoFar = endNodeCost;
                    endNode_.connection = conn;
                    endNode_.estimatedTotalCost = endNodeCost + endNodeHeuristic;
	
                    // A record taken back out of closed has openIdx < 0, so it is put back on the
                    // open list here.
                    if (openIdx < 0) {
                        open.Add(endNode_);
                    }
                }
            }
			
            open.Remove(currNode);
            closed.Add(currNode);
        }
		
		// If open empties without reaching the goal, currNode is the last record expanded and this
		// test fails, leaving path null.
		if (currNode.node == goal) {
            path = new List<TrackNodeConnection>();
            // Walks the connections backward to the start. Every record on that chain has already
            // been moved to closed, so each lookup finds it.
            while (currNode.node != start) {
				path.Add(currNode.connection);
                
                currNode = closed[RecordListContains(closed, currNode.connection.fromNode.uuid)]; 
            }
            path.Reverse();
        }
		
		return path;
	}
	
    /// <summary>
    ///     Determines the heuristic value between start and goal
    /// </summary>
    /// <returns>
    ///     The heuristic.
    /// </returns>
	private static float GetHeuristicValue(TrackNode start, TrackNode goal) {
		// Straight-line distance, which matches each connection's cost (the length of its from-to
		// vector).
		return Vector3.Distance(start.transform.position, goal.transform.position);
	}
	
    /// <summary>
    ///     Allows track to be visible in the editor.
    /// </summary>
    void OnDrawGizmos() {
		Gizmos.DrawIcon (transform.position, "TrackIcon.png"); //view the track in editor
		Gizmos.color = Color.red;
		if (nodes != null && clientPreviewCollider != null) {
			foreach (TrackNode node in nodes) {
				//view the client at each node
				if (node.showClientSizeGizmo) Gizmos.DrawWireCube (node.transform.position + (clientPreviewCollider.transform.position - clientPreviewCollider.bounds.center), clientPreviewCollider.bounds.size); 
			}
		}
		
	}
}
