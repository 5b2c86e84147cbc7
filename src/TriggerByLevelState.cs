/*
 * Subscribes to Level's state-change event and touches while active whenever the new state is in
 * triggeringStates.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerByLevelState: Trigger
{
	public List<LevelState> triggeringStates = new List<LevelState>();
	
		public override void OnStart()
	{
		base.OnStart();
		
		Level.instance.OnStateChange += LevelStateChange;
	}
	
	void LevelStateChange(LevelState newState)
	{
		if (isActive)
		{		
			if (triggeringStates.Contains(newState))
			{
				Touch();
			}
		}
	}

}
