using UnityEngine;
using System.Collections.Generic;

public class TriggerByProgressBar: Trigger
{
	// Touching the trigger when a progress bar's value changes to a value between
	// specified in the triggerRange field.
	// This received its name because the original intended behavior was to activate
	// when a Progress Bar filled or emptied a particular amount.
	public List<ProgressBar> progressBars = new List<ProgressBar>();
	
	public float[] triggerRange = new float[2];
	
		public override void OnStart()
	{
		base.OnStart();
		foreach (ProgressBar pb in progressBars)
		{
			pb.OnProgressChanged += PBarProgressEventHandler;
		}
	}
	
	void PBarProgressEventHandler(float value)
	{
		if(isActive)
		{
			if (triggerRange[0]<0 || (value >= triggerRange[0]))
			{
				if (triggerRange[1]<0 || (value <= triggerRange[1]))
				{
					Touch();
				}
			}		
		}
	}
}
