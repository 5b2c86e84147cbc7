using UnityEngine;

/// <summary>
/// A class for tracking node connections.
/// </summary>
[System.Serializable]
public class TrackNodeConnection {
    /// <summary>
    ///     Node where the connection begins.
    /// </summary>
    protected TrackNode _fromNode;
	/// <summary>
    ///     Node where the connection ends.
	/// </summary>
	[SerializeField]
    protected TrackNode _toNode; 

    /// <summary>
    ///     Direction between the nodes.
    /// </summary>
    protected Vector3 _vectFromTo; 
    /// <summary>
    ///     The magnitude of the <see cref="TrackNodeConnection.vectFromTo"/> vector.
    /// </summary>
    protected float _cost;
	
    /// <summary>
    ///     If disabled, a TrackClient moving on the TrackNode containing this connection will not use this connection path.
    /// </summary>
    public bool active = true;
    /// <summary>
    ///     Weight defines the speed at which a TrackClient will be moving on this connection path.
		/// </summary>
    public float weight = 1.0f;
    
    /// <summary>
    ///     Node where the connection begins.
    /// </summary>
	public TrackNode fromNode { get { return _fromNode; } }
    /// <summary>
    ///     Node where the connection ends.
    /// </summary>
	public TrackNode toNode { get { return _toNode; } }

    /// <summary>
    ///     Direction between the nodes.
    /// </summary>
    public Vector3 vectFromTo { get { return _vectFromTo; } }
    /// <summary>
    ///     The magnitude of the <see cref="TrackNodeConnection.vectFromTo"/> vector.
    /// </summary>
    public float cost { get { return _cost; } }
	
    /// <summary>
    ///     Initializes the connection based on the node it came from.
    /// </summary>
	/// <param name="inFromNode">TrackNode where the connection begins.</param>
	public void Init (TrackNode inFromNode) {
		// This must run before cost or vectFromTo are read; TrackNode.Init calls it from
		// Track.Awake. It fails if toNode is null.
		_fromNode = inFromNode;
		// Fixed from the node positions at the time this runs, so moving a node later does not
		// update the vector or the cost.
		_vectFromTo = toNode.transform.position - fromNode.transform.position;
		_cost = vectFromTo.magnitude;
	}
}
