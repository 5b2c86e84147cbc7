/*
 * Queues sticker numbers and plays a reveal for each in turn: the sticker shrinks in from 3x while
 * a black bar slides in, then punches with sounds, then both slide out to x = -6.
 * animateNewSticker appends to the queue and starts the coroutine only when none is running. The
 * coroutine drains the queue front first and clears isAnimating once it is empty, so stickers
 * added mid-playback are shown afterwards. Start must run first, since it creates the list and
 * records the resting positions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class newStickerAnimation : MonoBehaviour {

	public tk2dSprite 			stickerSprite;
	public tk2dSprite			blackBarSprite;
	private List<int>			stickerToShow;
	private bool				isAnimating;
	private Vector3				startPosSticker;
	private Vector3				startPosNew;
	private Hashtable			animSettings;

	public AudioClip			hitSound;
	public AudioClip			swoosh;
	public AudioClip			newStickerJingle;

	// Use this for initialization
	void Start () {

		animSettings = new Hashtable();
		animSettings.Add ("ease", LeanTweenType.clamp);

		startPosSticker = stickerSprite.transform.localPosition;
		startPosNew =  blackBarSprite.transform.localPosition;

		stickerSprite.CachedRenderer.enabled = false;
		blackBarSprite.gameObject.SetActive(false);
		stickerToShow = new List<int>();
	}

	public void animateNewSticker(int stickerNumber){
		stickerToShow.Add (stickerNumber);
		if (!isAnimating) {
			StartCoroutine (animateSticker ());
		}
	}

	IEnumerator animateSticker(){

		isAnimating = true;

		while (stickerToShow.Count>0) {
			// Stops the previous sticker's slide-out tweens before positions are reset.
			LeanTween.cancel (stickerSprite.gameObject);
			LeanTween.cancel (blackBarSprite.gameObject);

			Debug.Log ("Starting anim for sticker");
			// Two-digit formatting gives names such as 7 → "Sticker_07" and 12 → "Sticker_12".
			stickerSprite.SetSprite ("Sticker_" + stickerToShow [0].ToString ("00"));
			stickerToShow.RemoveAt(0);

			// Restores the position, since the previous pass left the sticker at x = -6.
			stickerSprite.transform.localPosition = startPosSticker;
			stickerSprite.transform.localScale = new Vector3(3f,3f,3f);

			LeanTween.scale (stickerSprite.gameObject, new Vector2 (1.2f, 1.2f), .4f).setEase (LeanTweenType.easeOutQuint);
		
			blackBarSprite.transform.localPosition = new Vector3(-5f, blackBarSprite.transform.localPosition.y, blackBarSprite.transform.localPosition.z);
			blackBarSprite.gameObject.SetActive(true);

			stickerSprite.CachedRenderer.enabled = true;
			LeanTween.moveLocalX ( blackBarSprite.gameObject, startPosNew.x,  .4f).setEase (LeanTweenType.easeInCubic);

			PlayAudio (swoosh);

			animSettings ["ease"] = LeanTweenType.easeOutCirc;

			// Per sticker the waits total 0.34 + 0.9 + 0.2 + 0.5 = 1.94 s.
			yield return new WaitForSeconds(.34f);

			PlayAudio (swoosh);
			LeanTween.scale (stickerSprite.gameObject, new Vector2 (.2f, .2f), .2f).setEase (LeanTweenType.punch);

			PlayAudio(hitSound);
			PlayAudio (newStickerJingle);

			yield return new WaitForSeconds(.9f);

			// The bar leaves first and the sticker follows 0.2 s later.
			LeanTween.moveLocalX ( blackBarSprite.gameObject, -6f,  .5f).setEase (LeanTweenType.easeOutCirc);
			yield return new WaitForSeconds(.2f);

			LeanTween.moveLocalX ( stickerSprite.gameObject, -6f,  .5f).setEase (LeanTweenType.easeOutCirc);
			yield return new WaitForSeconds(.5f);	
		}
		isAnimating = false;
	}

	private void PlayAudio(AudioClip sound){
		AudioManager.PlaySound(sound, transform);
	}


}
