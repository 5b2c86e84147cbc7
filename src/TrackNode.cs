using UnityEngine;

/// <summary>
/// A track node object.
/// </summary>
public class TrackNode : MonoBehaviour {
	protected int _uuid;
    /// <summary>
    ///     Defines the TrackNode's id.
    /// </summary>
	public int uuid { get { return _uuid; } }
	
	[SerializeField]
	protected bool _alterRotation = false;
    /// <summary>
    ///     If true, allows the targetRotation to be used to affect the rotation of the transform this node affects.
    /// </summary>
    public bool alterRotation { get { return _alterRotation; } }
    /// <summary>
    ///     Defines the target rotation transform of the object using this node.
    /// </summary>
    public Vector3 targetRotation;
	
    /// <summary>
    ///     The list of TrackNodeConnections where each represents a path to a node.
    /// </summary>
	public TrackNodeConnection[] connections;

    /// <summary>
    ///     Enables a visual reference for the size of a TrackClient in the editor. Used to align tracks with preceding tracks.
    /// </summary>
    public bool showClientSizeGizmo;
	/// <summary>
    ///     Allows <see cref="TrackNode"/> to be visible in the unity editor.
    /// </summary>
    public bool drawGizmo = true;
	
	/// <summary>
    ///     Assigns a id (<paramref name="id"/>) to the TrackNode.
	/// </summary>
	/// <param name="id">The ID to assign the node.</param>
	public virtual void Init(int id) {
		// The id is the node's index in its Track, assigned in Track.Awake.
		_uuid = id;
		if (connections != null) {
			foreach (TrackNodeConnection conn in connections) {
				conn.Init(this);
			}
		}
	}
	
    /// <summary>
    ///     Counts the number of node connections. 
    /// </summary>
    /// <returns>
    ///     The number of connections.
    /// </returns>
    /// <param name="requireActive">
    ///     If true, only active connections are counted.
    /// </param>
	public int GetNumConnections (bool requireActive) {
		if (connections == null) {
			return 0;
		}
		
		int result = 0;
		foreach (TrackNodeConnection conn in connections) {
			if (!requireActive || conn.active) {
				result++;
			}
		}
		return result;
	}
	
	/// <summary>
    ///     Gets all connections, optionally only the active ones.
    /// </summary>
    /// <returns>
    ///     The connections represented as a list of TrackNodeConnections. Null if there are none.
    /// </returns>
	/// <param name="requireActive">
    ///     If true, only active connections are returned.
    /// </param>
	public TrackNodeConnection[] GetConnections(bool requireActive) {
		// Returns null rather than an empty array when there are no connections, and FindPath
		// checks for that.
		if (connections == null) {
			return null;
		}
		
		// Counts first so the result array is exactly the right size.
		int numConns = GetNumConnections(requireActive);
		if (numConns <= 0) {
			return null;
		}
		
		TrackNodeConnection[] result = new TrackNodeConnection[numConns];
		int i = 0;
		foreach (TrackNodeConnection conn in connections) {
			if (!requireActive || conn.active) {
				result[i] = conn;
				i++;
			}
		}
		return result;
	}
	 
    /// <summary>
    ///     Renders TrackNode and TrackNodeConnection items within the editor.
	/// </summary>
	void OnDrawGizmos() {
		Color c = new Color(0.6f, 0.2f, 0.8f, 0.5f);
		Gizmos.color = c;
		if (drawGizmo) Gizmos.DrawIcon (transform.position, "TrackNodeIcon.png"); //draw an icon for this node
		
		if (connections != null) {
			int i = 0;
			foreach (TrackNodeConnection conn in connections) {
				if (conn.toNode != null) {
					Vector3 dir = conn.toNode.transform.position - transform.position;
					if (!conn.active) {
						// Inactive connections are drawn faded.
						c.a = 0.3f;
					} else {
						c.a = 1;
					}
					//draw lines between this node and it's connections
					Gizmos.color = c;
					Gizmos.DrawLine (transform.position, conn.toNode.transform.position);
					//draw cubes at the end to indicate direction of flow for these nodes
					Gizmos.DrawCube (transform.position + dir.normalized * (dir.magnitude - 0.255f), new Vector3 (0.05f, 0.05f, 0.05f));
				}
				i++;
			}
		}
	}
}
