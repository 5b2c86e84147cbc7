/*
 * Changes the global time scale when triggered and can restore it to 1 after resetTime seconds
 * through a coroutine. It can also play the tk2d animator found on this object in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TimeAction : Action {
	public bool				changeTime;
	public float			newTime						= 1f;
	public bool				resetAfterTime;
	public float			resetTime					= -1f;
	public bool				playAnimation;

	private tk2dSpriteAnimator	timeAnimator;

	void Awake()
	{
		timeAnimator = GetComponent<tk2dSpriteAnimator>();
	}

	public override void TakeAction(Trigger t)
	{
		base.TakeAction(t);

		if(changeTime)
		{
			Time.timeScale	= newTime;
		}

		if(resetAfterTime && resetTime > 0f)
		{
			StartCoroutine(ResetTime());
		}
		
		if(playAnimation)
		{
			timeAnimator.Play();
		}
	}

	IEnumerator ResetTime()
	{
		// WaitForSeconds counts scaled time, so with newTime 0.5 and resetTime 2 the reset comes
		// after 4 real seconds.
		yield return new WaitForSeconds(resetTime);

		Time.timeScale				= 1f;
	}
}
