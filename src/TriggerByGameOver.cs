/*
 * On the player's game-over event, flags the level as lost by lives and touches the trigger after
 * delay seconds (10 by default).
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class TriggerByGameOver: Trigger
{
	public float delay = 10;
	
	void Start()
	{
		OnStart();
		Player.instance.OnGameOver += GameOver;
	}
	
	public void GameOver()
	{
		Level.instance.isGameoverByLive = true;
		StartCoroutine(DelayTouched());
	}
	
	IEnumerator DelayTouched()
	{
		yield return new WaitForSeconds(delay);
		Touch();
	}
}
