using UnityEngine;

public class TriggerByTime: Trigger
{
	// Fire this trigger repeatedly after a certain amount of time has passed since it last
	// was activated.
	// can done through being fixed to a certain amount of time (useRandomRange=false)
	// or being chosen random between a range of values 
	// (useRandomRange=true)
	public int randomSeed;
	
	public bool useRandomRange=true;
	
	public float[] timeRangeBetweenTriggers = new float[2];
	
	/// <summary>
	/// -1 means no timer running; it is set whenever SelectTime runs and cleared when deactivated.
	/// </summary>
	protected float timeChosen = -1;
	
	protected float timeToNextTrigger;
	
	private System.Random rng;
	
	public TriggerByTime()
	{
	}
	
	public void SelectTime()
	{
		if (useRandomRange)
		{
			// A private generator is seeded once, so intervals vary and Unity's global random state is untouched.
			if (rng == null) rng = new System.Random(randomSeed);
			timeToNextTrigger = timeRangeBetweenTriggers[0] + (float)rng.NextDouble() * (timeRangeBetweenTriggers[1] - timeRangeBetweenTriggers[0]);
		}
		else
		{
			timeToNextTrigger = timeRangeBetweenTriggers[0];			
		}
		timeChosen = Time.time;
	}
	
	
	public override void OnStart()
	{
		base.OnStart();
		if (isActive)
		{
			SelectTime();
		}
	}
	
	public override void Update()
	{
		base.Update();
		
		if (isActive)
		{
			if (timeChosen>=0)
			{
				if (Time.time - timeChosen >= timeToNextTrigger)
				{
					Touch();
					SelectTime();
				}
			}
		}
	}
	
	public override void OnActiveChange()
	{
		base.OnActiveChange();
		
		if (isActive)
		{
			SelectTime();
		}
		else
		{
			timeChosen = -1;
		}
	}
	
	public override void DoReset()
	{
		base.DoReset();
		
		timeChosen = -1;
		if (isActive)
		{
			SelectTime();
		}
	}
}
