/*
 * Counts end events from the listed dialogs and touches the trigger when the count reaches
 * numPointsRequired; DoReset zeroes the count.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerByDialogEnd: Trigger
{
	protected int numPointsTriggered;
	
	public List<ActiveDialog> Dialogs = new List<ActiveDialog>();
	
	private int counter;
	
	public int numPointsRequired = 1;
	
	void Start()
	{
		OnStart();
		foreach (ActiveDialog d in Dialogs)
		{			
			counter++;
			d.OnDialogEnd+=EndDialogHandler;
		}
	}
		
	void EndDialogHandler()
	{
		if (isActive)
		{
			numPointsTriggered++;
			// Ends arriving while inactive are not counted, and ends arriving while already
			// touching don't touch again.
			if (numPointsTriggered >= numPointsRequired && state!=TriggerState.touching)
			{
				Touch();
			}
		}
	}
	
	public override void DoReset()
	{
		base.DoReset();
		numPointsTriggered=0;
	}
}
