/// <summary>
/// Search bookkeeping for one node in FindPath: arrival connection, costs.
/// </summary>
public class PathNodeRecord
{
	public PathNode node;

	public PathNodeConnection connection;

	public float costSoFar;

	public float estimatedTotalCost;
}
