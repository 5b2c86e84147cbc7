/*
 * Sets up a menu button sprite that fades in and slides into place at startup, then swaps between
 * localized idle and highlighted frames as it is selected or deselected. Start shows the idle
 * frame and runs startAnimation. That coroutine fades alpha from 0 to 1, triggers the shared shake
 * and moves the sprite, then sets isReady roughly 0.85–0.95 seconds later. animateActive and
 * animateDeactive do nothing until isReady. Each cancels running tweens and slides to endPos or
 * startPos, and the active state keeps a small jitter around endPos.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;

public class mainMenuButtonAnimation : MonoBehaviour {

	public Vector2 	startPos;
	public Vector2 	endPos;
	private Hashtable	tweenSetting;

	public tk2dSprite 	spriteObject;
	public string 		idleFrame;
	public string 		overFrame;
	private bool		isIdleAnimating;
	private bool		isReady;
	public mainMenuAnimation	mainAnimation;

	public bool 	isFirstSelected;
	private bool	isSelected;

	// Use this for initialization
	void Start () {
		spriteObject.SetSprite(idleFrame + "_" + LocalizationManager.CurrentLanguageCode);
		StartCoroutine(startAnimation());
	}
	
	/// <summary>
	/// Each frame closes a 10*deltaTime fraction of the remaining gap, so at 60 fps about a sixth
	/// per frame, slowing as it nears the target.
	/// </summary>
	IEnumerator TweenColor(Color _color)
	{
		while ( spriteObject.color != _color )
		{
			spriteObject.color = Color.Lerp(spriteObject.color, _color, 10 * Time.deltaTime);
			yield return new WaitForEndOfFrame ();
		}
	}

	IEnumerator startAnimation(){

		if(isFirstSelected){
			spriteObject.SetSprite(overFrame + "_" + LocalizationManager.CurrentLanguageCode);
		}

		// Alpha is zeroed before the waits so the button stays hidden until the fade starts.
		spriteObject.color = new Color(spriteObject.color.r, spriteObject.color.g, spriteObject.color.b, 0);
		yield return new WaitForSeconds(0.1f);
		// The ±0.05 s random offset lets buttons sharing this script appear at slightly different
		// times.
		yield return new WaitForSeconds(0.3f + Random.Range(-.05f, .05f));
		StartCoroutine(TweenColor( new Color(spriteObject.color.r, spriteObject.color.g, spriteObject.color.b, 1f)));

		mainAnimation.startShake();

		if(!isFirstSelected){
			// Move tkSprite towards line
			LeanTween.moveLocal( spriteObject.gameObject, new Vector3(0f, 0f, spriteObject.transform.localPosition.z),  .9f).setEase(LeanTweenType.easeOutExpo);
		} else {
			// Move tkSprite out
			LeanTween.moveLocal( spriteObject.gameObject, new Vector3(endPos.x, endPos.y, spriteObject.transform.localPosition.z), 0.9f).setEase(LeanTweenType.easeOutExpo);
		}

		yield return new WaitForSeconds(.5f);

		// Start Idle animation
		if(isFirstSelected){			
			StartCoroutine(idleAnimation());
		}
		// Until this point, selection calls are ignored so they cannot cancel the intro tweens.
		isReady = true;
	}

    public void animateActive()
    {

        if (isReady)
        {
            spriteObject.SetSprite(overFrame + "_" + LocalizationManager.CurrentLanguageCode);
            isSelected = true;
            // Clears intro or jitter tweens that would otherwise fight the new move.
            LeanTween.cancel(spriteObject.gameObject);
            LeanTween.moveLocal(spriteObject.gameObject, new Vector3(endPos.x, endPos.y, spriteObject.transform.localPosition.z), 0.1f).setEase(LeanTweenType.easeOutExpo);
            StartCoroutine(idleAnimation());
        }
    }

	IEnumerator idleAnimation(){
		isIdleAnimating = true;
        yield return new WaitForSeconds(0.1f);
        // Each pass starts a 1 s tween to a point within ±0.05 of endPos and waits 1 s, so moves
        // chain back to back; the flag is only checked between passes.
        while (isIdleAnimating)
        {
            LeanTween.moveLocal(spriteObject.gameObject, new Vector3(endPos.x + Random.Range(-.05f, .05f), endPos.y + Random.Range(-.05f, .05f), spriteObject.transform.localPosition.z), 1f).setEase(LeanTweenType.easeInOutSine);
            yield return new WaitForSeconds(1f);

        }
	}

	public void animateDeactive(){
        if (isReady)
        {

            // Ends the jitter loop at its next check.
            isIdleAnimating = false;

            spriteObject.SetSprite(idleFrame + "_" + LocalizationManager.CurrentLanguageCode);
            isSelected = false;

            LeanTween.cancel(spriteObject.gameObject);
            LeanTween.moveLocal(spriteObject.gameObject, new Vector3(startPos.x, startPos.y, spriteObject.transform.localPosition.z), 0.1f).setEase(LeanTweenType.easeOutExpo);
        }
	}
	/// <summary>
	/// Rebuilds the sprite name for the current language, picking the highlighted frame only when
	/// isSelected is set by animateActive.
	/// </summary>
	public void updateLocalization(){
		if(isSelected) {
			spriteObject.SetSprite(overFrame + "_" + LocalizationManager.CurrentLanguageCode);
		} else {
			spriteObject.SetSprite(idleFrame + "_" + LocalizationManager.CurrentLanguageCode);
		}
	}
}
