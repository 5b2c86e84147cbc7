using UnityEngine;

/// <summary>
/// Represents a movement of a TrackClient on a Track.
/// </summary>
[System.Serializable]
public class TrackNodeMove {
	/// <summary>
	/// Node to move to; only its uuid is passed on to GoToNode.
	/// </summary>
	public TrackNode targetNode; //target node
	public bool movePassengers = true; //whether or not any occupants should be moved 
}
