/// <summary>
/// Holds patrol pause settings; GetGoalObjectCopy builds a new PatrolPath from them.
/// </summary>
public class PatrolPathComponent : FollowPathComponent
{
	public float pauseTimeAtEnds;

	public CharState[] pauseCharStates;

	public override Goal GetGoalObjectCopy(Character attacker)
	{
		return new PatrolPath(this, attacker);
	}
}
