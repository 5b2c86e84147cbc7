/*
 * Touches the trigger once when the player's combo counter reports a finished damage point. It
 * also marks the level task complete, slows time and swaps the camera's minimum distance. The
 * touch waits delay seconds, and SlowEffect later restores the camera distance and normal time
 * scale.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class TriggerByDamagePoint: Trigger
{
	private bool added;
	
	public float delay = 0.2f;
	
	public float slowTime = 1f;
	
	public float timeScale = 0.4f;
	
	private bool triggerOnce;
	
	public float minimumDistance;
	
	private float prevMinimumDistance;
	
	private CameraController cc;
	
	void Start()
	{
		OnStart();
		cc = GameObject.Find("MainCamera_Web").GetComponent<CameraController>();
	}
	
	public override void Update ()
	{
		base.Update();
		// comboCounter may not exist yet at Start, so subscribing is retried each frame until it
		// succeeds once.
		if (Player.instance.comboCounter!=null && !added)
		{
			Player.instance.comboCounter.OnDamagePointComplete += LevelComplete;	
			added = true;			
		}
	}
	
	public void LevelComplete()
	{
		if (!triggerOnce)
		{
			triggerOnce = true;
			Level.instance.isTaskComplete = true;
			StartCoroutine(DelayTouched());			
			Time.timeScale = timeScale;
			prevMinimumDistance = cc.minimumDistance;
			cc.minimumDistance = minimumDistance;
			StartCoroutine(SlowEffect());
		}		
	}
	
	IEnumerator DelayTouched()
	{
		yield return new WaitForSeconds(delay);
		Touch();
	}
	
	IEnumerator SlowEffect()
	{
		// WaitForSeconds runs on scaled time, so scaling by timeScale makes the wait about
		// slowTime real seconds: slowTime 1 and timeScale 0.4 wait 0.4 game seconds, which is 1
		// real second. The 0.2 s touch delay likewise takes 0.5 real seconds.
		yield return new WaitForSeconds(slowTime * timeScale);
		cc.minimumDistance = prevMinimumDistance;
		Time.timeScale = 1;
	}
	
}
