using UnityEngine;

/// <summary>
/// Node tracking records.
/// </summary>
public class TrackNodeRecord {
    /// <summary>
    /// One search entry for A*: the node, the connection used to reach it, and its known and
    /// estimated costs.
    /// </summary>
    public TrackNode node;
    public TrackNodeConnection connection;
    public float costSoFar;
    public float estimatedTotalCost;
}
