/*
 * Finds the TimeText object at start and, when triggered, tells its TimerText to subtract
 * additionalTime; without that object the action does nothing.
 */
using UnityEngine;

public class LevelTimeAction : Action {

	// Game specific
	TimerText		timerText;
	public float	additionalTime;

	public override void OnStart()
	{
		base.OnStart();
			
		GameObject to	= GameObject.Find("TimeText");
		
		if(to != null)
		{
			timerText	= to.GetComponent<TimerText>();
		}
	}
	
	public override void TakeAction(Trigger t)
	{
		base.TakeAction(t);
		
		if(timerText != null)
		{
			timerText.amountToSubtract	= additionalTime;
			timerText.subtractTime		= true;
		}
	}
}
