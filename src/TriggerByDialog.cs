using UnityEngine;

/// <summary>
/// Mirrors the touch state of any listed trigger: the last trigger to change becomes passThrough,
/// and its touching or not decides Touch or UnTouch.
/// </summary>
public class TriggerByDialog: Trigger
{
	public Trigger[] triggers;
	
	public Trigger passThrough;
	
	public override void OnStart()
	{
		base.OnStart();
		
		
		// This trigger only tells whether the connection has been touched or not, and what
		// the instigator is. It does not differentiate between triggered and untriggered
		// events.
		foreach (Trigger t in triggers)
		{
			t.OnTriggerTouchChange += TriggerHandler;
		}
	}
		
	void TriggerHandler(Trigger t)
	{		
		if (isActive)
		{
			passThrough = t;	
				
			bool trigOnce = false;
			if (t.state==TriggerState.touching)
			{
				trigOnce=true;
				Touch();
			}
			
			if (!trigOnce)
			{
				UnTouch();
			}
		}
	}
	
	public override void DoReset()
	{
		base.DoReset();
	}
}
