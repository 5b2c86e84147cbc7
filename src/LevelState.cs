/// <summary>
/// Level lifecycle states, where none is 0 and therefore the default.
/// </summary>
public enum LevelState
{
	none,
	starting,
	playing,
	paused,
	restarting,
	doneRestarting
}
