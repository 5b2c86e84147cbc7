/*
 * Tracks how many watched triggers are touching. When the count reaches numTriggersRequired, it
 * touches after delay seconds. It untouches when a watched trigger returns to notTouching and the
 * count drops below the requirement.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class TriggerByMultipleTriggers: Trigger
{
	// Touching the trigger when the required number of triggers have been triggered.
	public List<Trigger> triggers = new List<Trigger>();
	
	protected int numTriggered;
	
	public int numTriggersRequired = 1;
	
	public float delay = 3;
			
	public override void OnStart()
	{
		base.OnStart();
		
		foreach (Trigger t in triggers)
		{
			if (t==null)
			{
				Debug.LogError(this+" has a null trigger");
				continue;
			}
		
			t.OnTriggerTouchChange += TriggerHandler;
		}
	}
		
	void TriggerHandler(Trigger t)
	{
		if (isActive)
		{
			if (t.state==TriggerState.touching)
			{
				numTriggered++;
				
				// Only the touch that reaches the requirement starts a delayed Touch.
				if (numTriggered == numTriggersRequired)
				{
					StartCoroutine(DelayTouched());
				}
			}
			else if (t.state == TriggerState.notTouching)
			{
				// Only a change to notTouching decrements; other states leave the count alone.
				numTriggered--;
				
				// Untouch only if this trigger is currently touch or touching.
				if (state==TriggerState.touch || state== TriggerState.touching)			{
					if (numTriggered<numTriggersRequired)
					{
						UnTouch();
					}
				}
			}
		}
	}
	
	public override void DoReset()
	{
		base.DoReset();
		numTriggered=0;
	}
	
	IEnumerator DelayTouched()
	{
		yield return new WaitForSeconds(delay);
		// The count is rechecked after the wait. With 2 required, if one of the two touching
		// triggers releases during the 3-second delay, the count is 1 and no touch happens.
		if (numTriggered >= numTriggersRequired)
		{
			Touch();
		}
	}
}
