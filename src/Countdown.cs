/*
 * Runs a three-beat start countdown. On trigger it shows the animation and plays affectedAudios 0,
 * 1 and 2 one second apart. It then clears isCountDown, starts the level timer, hides the sprite,
 * raises OnCountDownEnd and re-enables levelStartTrigger, which OnStart disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Countdown : Action{

	public delegate void CountDownEventDel();
	public event CountDownEventDel OnCountDownEnd;
	private tk2dSpriteAnimator countDownAnim;
	public Trigger levelStartTrigger;
	public List<AudioClip> affectedAudios = new List<AudioClip>();
	public bool played = false;
	
	public override void OnStart(){
		base.OnStart();
		
		countDownAnim = this.GetComponent<tk2dSpriteAnimator>();
		countDownAnim.Sprite.CachedRenderer.enabled = false;
		
		if(levelStartTrigger != null){
			levelStartTrigger.isActive = false;
		}
	}

	public override void TakeAction(Trigger t){
		
	
	
		base.TakeAction( t);
		countDownAnim.Sprite.CachedRenderer.enabled = true;

			// The animation and isCountDown start only on the first trigger; later triggers still
			// run the sounds and the end steps.
			if(played == false){
				countDownAnim.Play ();
				played = true;
				Level.instance.isCountDown = true;
			}



		StartCoroutine (StartCountDown ());




	}

	private IEnumerator StartCountDown(){
	
		// Needs at least three clips in affectedAudios.
		AudioManager.PlaySound (affectedAudios[0], this.transform);
		
		yield return new WaitForSeconds (1.0f);
		
		AudioManager.PlaySound (affectedAudios[1], this.transform);
		
		yield return new WaitForSeconds (1.0f);

		AudioManager.PlaySound (affectedAudios[2], this.transform);
		
		yield return new WaitForSeconds (1.0f);
		
		Level.instance.isCountDown = false;
		Level.instance.timerStarted = true;
		countDownAnim.Sprite.CachedRenderer.enabled = false;
		
		if(OnCountDownEnd != null){
			OnCountDownEnd();
		}
		
		if(levelStartTrigger != null){
			levelStartTrigger.isActive = true;
		}
	
	}

	public override void DoReset(){
		base.DoReset();
	}



}
