/*
 * Subscribes to OnReset on each listed object that implements IResetable, and touches while active
 * whenever any of them resets; other entries are skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerByReset: Trigger
{
	// Touching the trigger when an object recieves a reset.
	public List<MonoBehaviour> resetableObjects = new List<MonoBehaviour>();
	
	public override void OnStart()
	{
		base.OnStart();	
		foreach (MonoBehaviour res in resetableObjects)
		{			
			if (res is IResetable)
			{
				IResetable obj = res as IResetable;
				obj.OnReset += ResetHandler;
			}
		}
	}
		
	void ResetHandler()
	{
		if (isActive)
		{
			Touch();
		}
	}
}
