/*
 * Plays a full-screen close-and-open transition built from tk2d sprites. During closing, a top
 * piece and a bottom piece slide together, a zipper runs along a path and the eyes blink; during
 * opening, the pieces slide apart again. startAnimation takes UI objects from the main camera's
 * UIAction components and hides them while animationRoutine closes the pieces; they are shown
 * again when the routine ends and sets closed. prepareForOpenAnimation snaps the pieces shut,
 * builds a reversed zipper path and runs openAnimation, which moves them back out and clears
 * closed. Both paths turn the sprites on first and off at the end, and the motion comes from
 * LeanTween tweens timed against coroutine waits.
 */
using UnityEngine;
using System.Collections;

public class FannyTransition : MonoBehaviour
{
	public tk2dSprite fannyTop;
	public tk2dSprite fannyBottom;
	public tk2dSprite fannyTongue;
	public tk2dSprite fannyZipper;
	public tk2dSprite fannyEyes;
	public tk2dSprite gameOverOverlay;
	public tk2dSprite zipperLine;
	
	public AudioClip downSound;
	public AudioClip zipSound;
	public AudioClip hitSound;
	public AudioClip zipperHitSound;
	public AudioClip eyesBlinkSound;
	/// <summary>
	/// Set only by setActiveElements, so it is true exactly while the transition sprites are
	/// switched on.
	/// </summary>
	public bool fading;
	/// <summary>
	/// Becomes true at the end of animationRoutine and false at the end of openAnimation.
	/// </summary>
	public bool closed;
	
	/// <summary>
	/// The zipper's path while closing; element 0 is its start, and the reversed copy is the
	/// opening path, so the array must not be empty.
	/// </summary>
	public Vector3[] zipperPositionsForClosingOrtho;
	/// <summary>
	/// Filled by prepareForOpenAnimation with the closing path in reverse order, so the zipper
	/// opens from where closing ended.
	/// </summary>
	Vector3[] reverseZipperPositionsForClosingOrtho;
	
	public string[] eyeAnimationFrame;
	
	/// <summary>
	/// Closed-state local positions; the slightly different z values keep the top, tongue and
	/// bottom pieces layered in a fixed depth order.
	/// </summary>
	private Vector3 targetTopPos = new Vector3(0,0,1);
	private Vector3 targetBotPos = new Vector3(0,0,1.14f);
	private Vector3 targetTonguePos = new Vector3(0,0,1.13f);
	
	/// <summary>
	/// Open-state positions, 15 units above or below the closed ones.
	/// </summary>
	private Vector3 startTopPos = new Vector3(0, 15, 1);
	private Vector3 startBotPos = new Vector3(0,-15,1.14f);
	private Vector3 startTonguePos = new Vector3(0,15,1.13f);
	
	/// <summary>
	/// Cached UI to hide while closing; OnLevelWasLoaded resets it to null and startAnimation
	/// refills it.
	/// </summary>
	GameObject[] uiObjects;
		
	// Use this for initialization
	void Start () {
		// Reuses the scene-load handler so the scale matches the current camera and the cached UI
		// list starts empty.
		OnLevelWasLoaded();
		gameOverOverlay.gameObject.SetActive(false);
	}
	
	public void setActiveElements(bool _active)
	{
		fading = _active;
		
		fannyTop.gameObject.SetActive( _active );
		fannyBottom.gameObject.SetActive( _active );
		fannyTongue.gameObject.SetActive( _active );
		fannyZipper.gameObject.SetActive( _active );
		fannyEyes.gameObject.SetActive ( _active );
	}
	
	public void startAnimation()
	{
		setActiveElements(true);
		
		UIAction[] cameraUIAction = null;
		if(Camera.main != null)
			cameraUIAction = Camera.main.GetComponents<UIAction>();
		// This clears uiObjects, so the search below always starts from an empty list.
		OnLevelWasLoaded();
		
		// Takes the first non-empty list in this order: component 0 OnUI, component 0 OffUI,
		// component 1 OnUI, component 1 OffUI. For example, if both lists on component 0 are empty
		// and component 1 has three OffUI objects, uiObjects gets those three.
		if(cameraUIAction != null)
		{
			if(cameraUIAction.Length > 0)
			{
				if(cameraUIAction[0].OnUI.Length > 0)
					uiObjects = cameraUIAction[0].OnUI;
				else if(cameraUIAction[0].OffUI.Length > 0)
					uiObjects = cameraUIAction[0].OffUI;
			}
			if(cameraUIAction.Length > 1 && (uiObjects == null || uiObjects.Length == 0))
			{
				if(cameraUIAction[1].OnUI.Length > 0)
					uiObjects = cameraUIAction[1].OnUI;
				else if(cameraUIAction[1].OffUI.Length > 0)
					uiObjects = cameraUIAction[1].OffUI;
			}
		}
		
		// Snaps the zipper to the start of its path before any tween moves it.
		fannyZipper.transform.localPosition = zipperPositionsForClosingOrtho[0];
		fannyEyes.SetSprite(eyeAnimationFrame[0]);
			
		StartCoroutine(animationRoutine());
	}
		
	/// <summary>
	/// Plays the eye frames from last to first numTime times, about 1/35 s per frame, with the
	/// blink sound after each pass, then sets frame index 4; eyeAnimationFrame needs at least five
	/// entries. With 5 frames and numTime 2 this is 10 frames, about 0.29 s.
	/// </summary>
	IEnumerator makeBlink(int numTime)
	{
		int numAnim = 0;
		
		while(numAnim < numTime)
		{
			int j = eyeAnimationFrame.Length - 1;
			
			while(j >= 0)
			{
				fannyEyes.SetSprite(eyeAnimationFrame[j]);
				yield return new WaitForSeconds(0.028571429f);
						
				j--;
			}
			
			AudioManager.PlaySound(eyesBlinkSound, transform.position);
						
			numAnim++;
		}	
			
		fannyEyes.SetSprite(eyeAnimationFrame[4]);
	}
	
	/// <summary>
	/// Does nothing while uiObjects is null; otherwise toggles each non-null entry and also clears
	/// the player's damage text.
	/// </summary>
	void showUI(bool visible)
	{
		if(uiObjects != null)
		{
			for(int i = 0 ; i < uiObjects.Length ; ++i)
			{
				if(uiObjects[i] != null)
					uiObjects[i].SetActive(visible);
			}
			
			if(Player.instance != null && Player.instance.damagePointText != null)
				Player.instance.damagePointText.text = string.Empty;
		}
	}
	
	/// <summary>
	/// Puts the three pieces back in their open positions at once, without tweening.
	/// </summary>
	public void restartTransition()
	{
		fannyTop.transform.localPosition = startTopPos;
		fannyBottom.transform.localPosition = startBotPos;
		fannyTongue.transform.localPosition = startTonguePos;
	}
	
	IEnumerator animationRoutine()
	{
		// Only when health is at or below zero and lives are below zero: the overlay fades in
		// before closing starts, its alpha rising by deltaTime each frame, so it takes about one
		// second.
		if(Player.instance != null && Player.instance.healthPercent <= 0   && Player.instance.lives < 0)
		{
			gameOverOverlay.gameObject.SetActive(true);
			Color tempColor = gameOverOverlay.color;
			tempColor.a = 0;
			while(tempColor.a < 1)
			{
				tempColor.a += Time.deltaTime;
				gameOverOverlay.color = tempColor;
				yield return new WaitForEndOfFrame();
			}
		}
		
		AudioManager.PlaySound(downSound, transform.position);
		LeanTween.moveLocal(fannyTop.gameObject, targetTopPos, 0.5f).setEase (LeanTweenType.easeOutQuad);
		// The tongue takes 0.54 s against 0.5 s for the others, so it lands just after them.
		LeanTween.moveLocal(fannyTongue.gameObject, targetTonguePos, 0.54f).setEase (LeanTweenType.easeOutQuad);
		LeanTween.moveLocal(fannyBottom.gameObject, targetBotPos, 0.5f).setEase (LeanTweenType.easeOutQuad);
		
		showUI(false);
		
		// Matches the 0.5 s closing tweens, so the hit sound plays as the pieces meet.
		yield return new WaitForSeconds(0.5f);
			
		AudioManager.PlaySound(hitSound, transform.position);
		// The blink runs as its own coroutine and is not waited on.
		StartCoroutine(makeBlink(2));
		
		AudioManager.PlaySound(zipperHitSound, transform.position);
		LeanTween.rotateZ(fannyZipper.gameObject, Random.Range(5f, 10), 0.5f).setEase (LeanTweenType.easeInOutQuad);
		LeanTween.scale(fannyTongue.gameObject, new Vector3(Random.Range(0.2f, 1), Random.Range(0.2f, 1), 0), 0.4f).setEase (LeanTweenType.easeInOutQuad);
		
		LeanTween.moveLocal(fannyTop.gameObject, new Vector3(0.1f, 0.2f, 0), 0.2f).setEase (LeanTweenType.easeInOutQuad);
		
		yield return new WaitForSeconds(0.5f);
		
		LeanTween.moveLocal(fannyTongue.gameObject, new Vector3(fannyTongue.transform.localPosition.x, 8.0f, fannyTongue.transform.localPosition.z), 0.5f).setEase (LeanTweenType.easeOutCubic);
		LeanTween.rotateZ(fannyZipper.gameObject, Random.Range(-10f, -20f), 0.2f);
		// The array overload moves the zipper through every point of the path within 0.5 s.
		LeanTween.moveLocal(fannyZipper.gameObject, zipperPositionsForClosingOrtho , 0.5f).setEase (LeanTweenType.easeOutCubic);
		AudioManager.PlaySound(zipSound, transform.position);
		
		yield return new WaitForSeconds(0.35f);
		
		// Rotation is reset to zero so the next tween turns from 0 to between 25 and 35 degrees.
		fannyZipper.transform.rotation = Quaternion.Euler(0,0,0);
		LeanTween.rotateZ(fannyZipper.gameObject, 25 + Random.Range(0f, 10), 0.6f).setEase (LeanTweenType.easeInOutQuad);
		LeanTween.scale(fannyZipper.gameObject, new Vector3(0.1f, 0.2f, 0), 0.4f).setEase (LeanTweenType.easeInOutQuad);
		
		yield return new WaitForSeconds(0.5f);
					
		// From here, fading is false, closed is true and the cached UI is visible again.
		closed = true;
		gameOverOverlay.gameObject.SetActive(false);
		setActiveElements(false);
		
		showUI(true);
	}
	
	/// <summary>
	/// Example: a closing path [A,B,C] becomes [C,B,A], and the zipper starts at C.
	/// </summary>
	public void prepareForOpenAnimation()
	{	
		setActiveElements(true);
		
		reverseZipperPositionsForClosingOrtho = new Vector3[zipperPositionsForClosingOrtho.Length];
				
		for(int i = 0 ; i < zipperPositionsForClosingOrtho.Length ; ++i)
		{
			reverseZipperPositionsForClosingOrtho[i] = zipperPositionsForClosingOrtho[zipperPositionsForClosingOrtho.Length-1-i];
		}
		
		// Clears uiObjects and rescales; the opening path never shows the UI again itself.
		OnLevelWasLoaded();
				
		fannyTop.transform.localPosition = targetTopPos;
		fannyBottom.transform.localPosition = targetBotPos;
		fannyZipper.transform.localPosition = reverseZipperPositionsForClosingOrtho[0];		
		StartCoroutine(openAnimation());
	}
	
	
	/// <summary>
	/// Mirrors the closing routine: zipper along the reversed path, a blink, then the top and
	/// bottom pieces tween off-screen in 0.4 s and 0.37 s, and after a final 0.4 s wait the sprites
	/// are hidden and closed is cleared.
	/// </summary>
	public IEnumerator openAnimation()
	{
		AudioManager.PlaySound(zipSound, transform.position);
			
		LeanTween.rotateZ(fannyZipper.gameObject, Random.Range(10f, 20f), 0.2f);
		LeanTween.moveLocal(fannyZipper.gameObject, reverseZipperPositionsForClosingOrtho , 0.5f).setEase (LeanTweenType.easeOutCubic);
		
		yield return new WaitForSeconds(0.05f);
		
		StartCoroutine(makeBlink(2));

		yield return new WaitForSeconds(0.35f);
		
		fannyZipper.transform.rotation = Quaternion.Euler(0,0,0);
		// Random.Range(0f, -10) yields a value between -10 and 0, so the target angle is 15 to 25
		// degrees.
		LeanTween.rotateZ(fannyZipper.gameObject, 25 + Random.Range(0f, -10), 0.6f).setEase (LeanTweenType.easeInOutQuad);
		LeanTween.scale(fannyZipper.gameObject, new Vector3(0.1f, 0.2f, 0), 0.4f).setEase (LeanTweenType.easeInOutQuad);
		
		LeanTween.moveLocal(fannyTop.gameObject, startTopPos, 0.4f).setEase (LeanTweenType.easeOutQuad);
		LeanTween.moveLocal(fannyBottom.gameObject, startBotPos, 0.37f).setEase (LeanTweenType.easeOutQuad);		
		
		yield return new WaitForSeconds(0.4f);
		
		setActiveElements(false);
		closed = false;
	}
	
	/// <summary>
	/// Unity calls this after a scene load. An orthographic camera keeps full scale; a perspective
	/// one shrinks the transition to 0.4 in x and y.
	/// </summary>
	void OnLevelWasLoaded() {
		
		uiObjects = null;
		
		if(Camera.main != null)
		{
			if(Camera.main.orthographic)
				transform.localScale = new Vector3(1, 1, 1);
			else
				transform.localScale = new Vector3(0.4f, 0.4f, 1);
		}
	}
}
