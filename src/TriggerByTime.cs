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
	
	public TriggerByTime()
	{
	}
	
	public void SelectTime()
	{
		if (useRandomRange)
		{
			// Reseeding with the same value before every draw makes each interval identical, and
			// it also resets Unity's global random state used elsewhere.
			UnityEngine.Random.InitState(randomSeed);
			timeToNextTrigger = UnityEngine.Random.Range(timeRangeBetweenTriggers[0], timeRangeBetweenTriggers[1]);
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
