/*
 * On trigger, breaks every listed Breakable that is not null and not yet broken, so repeated
 * triggers leave broken ones alone; null entries are reported once at start and skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class BreakAction : Action
{
    public List<Breakable> breakablesToBreak = new List<Breakable>();
    public override void OnStart()
    {
        base.OnStart();
        foreach(Breakable breakable in breakablesToBreak)
        {
            if (breakable == null) Debug.LogError(this + " has a null breakable to break");
		}
    }
	
	public override void TakeAction(Trigger t)
	{
		base.TakeAction(t);
		foreach(Breakable breakable in breakablesToBreak)
		{
            if(breakable != null && !breakable.broken)
                breakable.Break();
		}
	}
}
