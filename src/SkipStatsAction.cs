/*
 * An Action that, whenever any trigger takes it, calls Skip on the assigned StatsManager.
 */
using UnityEngine;

internal class SkipStatsAction : Action {

	public StatsManager affected;

	public override void TakeAction (Trigger t)
	{
		affected.Skip ();
	}

}
