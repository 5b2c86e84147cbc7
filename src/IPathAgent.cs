/*
 * Contract for agents that move along path nodes, with touch and untouch events and queries for
 * last, current and closest nodes.
 */
using UnityEngine;

public interface IPathAgent {
	event NodeTouchDelegate OnNodeTouched;
	event NodeTouchDelegate OnNodeUnTouched;
	
	PathNode lastNode { get; }
	PathNode currentNode { get; }
	PathNode closestNode { get; }
	PathNode closestNodeInSight { get; }
	
	void NodeTouched(PathNode node);
	void NodeUnTouched(PathNode node);
}
