/*
 * Touches on the first Update after start, and after each level load, because OnStart resets the
 * trigger and zeroes its trigger count.
 */
using UnityEngine;

public class TriggerByLevelLoad: Trigger
{
	// Startup level triggers.
	public float fadeInTime = 2;
	
	void OnLevelWasLoaded(int level)
	{
		OnStart();
	}
	
	public override void OnStart()
	{
		base.OnStart();
		DoReset();
		_triggerCount=0;
	}
	
	public override void Update()
	{
		base.Update();
		if (triggerCount==0)
		{
			Touch();
		}
	}
	
}
