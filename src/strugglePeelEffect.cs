/*
 * Plays a peel animation over the player by hiding the player's sprite and showing this object's
 * own animated mesh, with control taken from the user meanwhile. peelOff plays the peel-off clip
 * and then chains into the peel-on sequence. That sequence waits for any screen fade, plays the
 * peel-on clip with particles and a camera shake, and hands control back. The combo counter text
 * is refreshed each time the peeling flag changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class strugglePeelEffect : MonoBehaviour {

	private MeshRenderer renderer;
	private tk2dSpriteAnimator peelAnimator;

	public ParticleSystem peelSwoosh;
	public ParticleSystem peelHit;

	public bool peeling = false;

	void Awake(){
		renderer = GetComponent<MeshRenderer>();
		peelAnimator = GetComponent<tk2dSpriteAnimator>();
	}


	public void peelOff(){
		// Both entry points ignore calls while a peel is running, and they set manual control
		// before the coroutine starts.
		if(!peeling){
			Player.instance.controlState = CharControlState.manual;
			StartCoroutine(peelOffEffectAnim());
		}
	}

	public void peelOn(){
		if(!peeling){ 
			Player.instance.controlState = CharControlState.manual;

			StartCoroutine(peelEffectAnim());
		}
	}

	private IEnumerator peelEffectAnim(){
		renderer.enabled = false;
		Player.instance.GetSpriteAnimator().Sprite.CachedRenderer.enabled = false;
		peeling = true;
		if(Player.instance.comboCounter != null){
			Player.instance.comboCounter.UpdateCounterText();
		}
		// Waits out any running screen fade, then one more second, before the peel-on clip plays.
		while(AutoFade.Fading){
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSeconds(1.0f);

		renderer.enabled = true;
		peelAnimator.Play("PeelOn");
		peelSwoosh.Play();
		yield return new WaitForSeconds(0.2f);
		cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.3f, 0.3f), 5f, 0.34f);
		// After 0.2 s the player's sprite reappears, this mesh hides again and user control
		// returns.
		Player.instance.GetSpriteAnimator().Sprite.CachedRenderer.enabled = true;
		peelHit.Play();
		renderer.enabled = false;
		Player.instance.controlState = CharControlState.user;
		peeling = false;
		if(Player.instance.comboCounter != null){
			Player.instance.comboCounter.UpdateCounterText();
		}
		yield return new WaitForEndOfFrame();
	}

	private IEnumerator peelOffEffectAnim(){
		Player.instance.GetSpriteAnimator().Sprite.CachedRenderer.enabled = false;
		Player.instance.locked = true;
		renderer.enabled = false;
		peeling = true;
		if(Player.instance.comboCounter != null){
			Player.instance.comboCounter.UpdateCounterText();
		}
		renderer.enabled = true;
		peelAnimator.Play("PeelOff");
		Player.instance.locked = false;
		// peeling stays true through both clips, because the peel-on sequence is started directly
		// from here rather than through peelOn.
		while(peelAnimator.Playing){
			yield return new WaitForEndOfFrame();
		}
		renderer.enabled = false;

		yield return new WaitForEndOfFrame();
		StartCoroutine(peelEffectAnim());
	}

}
