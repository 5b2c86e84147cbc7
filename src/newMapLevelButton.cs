/*
 * A map button that is either a world (worldAnimation set) or a level inside a world. For a level
 * it shows one to three trophy biscuits from the saved trophy, but only while the newMapManager is
 * showing the level list and no break or clear animation is running. Highlighting a world button
 * updates the shared world name text, moves the manager's biscuit marker, stores the selected
 * world index and starts a looping bounce coroutine. Unhighlighting clears isAnimating, and the
 * coroutine then restores the cached scale and position at its next check.
 */
using System.Collections;
using UnityEngine;
#pragma warning disable 108


using TMPro;
using System.Collections.Generic;

public class newMapLevelButton : LevelSelectButton
{
	private Hashtable tweenerEase;

	public tk2dSprite bronzeBis;
	public tk2dSprite silverBis;
	public tk2dSprite goldBis;
	public tk2dSprite clearedSprite;
	[HideInInspector]
	public SaveManager.Trophies curTrophy;

	public bool worldAnimation;

	private bool isAnimating;
	private bool animationRunning;

	private Vector3 startScale;
	private Vector3 startPos;

	public string worldName;

	public newMapManager mapManager;

	public Transform biscuitSpot;

	public menuFlowDirection btnMoveOption;

	public bool isBoss;
	public bool isShop;

	public tk2dSprite indicatorSprite;
	public Animation indicatorAnimation;
	private bool showNotificator;

	/// <summary>
	/// Level buttons start with all trophy sprites hidden so that setVisualForTrophies alone
	/// decides what shows. World buttons skip the save lookup and count as unlocked.
	/// </summary>
	void Start(){
		if (!worldAnimation) {
			bronzeBis.CachedRenderer.enabled = false;
			silverBis.CachedRenderer.enabled = false;
			goldBis.CachedRenderer.enabled = false;
		}

		// Cached for StopAnimation, which snaps back to these after the bounce tweens.
		startScale = transform.localScale;
		startPos = transform.localPosition;

		if (!SaveManager.initialized) {
			SaveManager.init();
		}

		tweenerEase = new Hashtable();
		tweenerEase.Add("ease", LeanTweenType.easeInQuint);

		if (!worldAnimation) {
			curTrophy = SaveManager.getTrophy(levelId);
		} else {
			levelUnlocked = true;
		}

		// Only the button whose frame is "Level08" manages the indicator: it is shown while
		// "DoneTutorial" is still 0, and otherwise hidden with its animation stopped.
		if (standardFrame == "Level08") {
			if (SteamPlayerPrefs.GetInt ("DoneTutorial", 0) == 0) {
				showNotificator = true;
				indicatorSprite.gameObject.SetActive (true);
			} else {
				showNotificator = false;
				indicatorSprite.gameObject.SetActive (false);
				indicatorAnimation.Stop ();
			}
		}

    }

    public void setVisualForTrophies(bool force) {
		// && binds tighter than ||, so force alone skips every manager check. Trophies add up:
		// Silver turns on bronze and silver, and Gold turns on all three. Sprites are only turned
		// on here, never off.
		if (!worldAnimation && mapManager.isShowingLevel && mapManager.levelToBreak.Count == 0 && !mapManager.isClearingLevel || force) {
			if (curTrophy == SaveManager.Trophies.Bronze) {
				bronzeBis.CachedRenderer.enabled = true;
			} else if (curTrophy == SaveManager.Trophies.Silver) {
				silverBis.CachedRenderer.enabled = true;
				bronzeBis.CachedRenderer.enabled = true;
			} else if (curTrophy == SaveManager.Trophies.Gold) {
				bronzeBis.CachedRenderer.enabled = true;
				silverBis.CachedRenderer.enabled = true;
				goldBis.CachedRenderer.enabled = true;
			}
		}
	}

	public void switchToBrokenVisual() {
		// Inserts "Broken" before the last three characters, e.g. "Card_01" becomes "Card" +
		// "Broken" + "_01". A frame name shorter than three characters makes Substring throw.
		changeSprite (standardFrame.Substring(0, standardFrame.Length - 3) + "Broken" + standardFrame.Substring(standardFrame.Length - 3, 3));
	}

	public override void ApplyAction(){
		// Ignored while the manager is clearing, breaking, zooming or moving icons.
		if (!mapManager.canMove)
			return;
		
		if (levelUnlocked){
			// A level loads only while the level list is shown, except that unityLevelId 2 loads
			// at any time.
			if (mapManager.isShowingLevel || unityLevelId == 2){
				AudioManager.PlaySound(clickSound, transform.position);

				if (Level.instance != null){
					Level.instance.SetPause (false);
				}

				AudioManager.FadeOutMusic();
				SteamPlayerPrefs.SetInt("levelToLoad", unityLevelId);
				AutoFade.LoadLevel(unityLevelName, fannyTransition);
			} 
		}
	}

	public override void SetHighlight(){
		AudioManager.PlaySound(hoverSound, transform.position);

		if (worldAnimation) {
			if (isShop && showNotificator) {
                indicatorSprite.SetSprite("EnterShop02");
                LeanTween.scale(indicatorSprite.gameObject, new Vector2 (1.2f, 1.2f), 0.3f).setEase(LeanTweenType.easeOutBounce);
			}
			AudioManager.PlaySound (mapManager.houseSwitch, transform.position);

			mapManager.worldNameShower.text = I2.Loc.ScriptLocalization.Get (worldName);

			// Stops running tweens and resets rotation and scale so that repeated highlights start
			// each punch from the same base.
			LeanTween.cancel (mapManager.worldNameShower.gameObject);
			LeanTween.cancel (mapManager.worldNameFrame.gameObject);

			mapManager.worldNameFrame.gameObject.transform.rotation = Quaternion.Euler (0, 0, 0);
			mapManager.worldNameFrame.gameObject.transform.localScale = new Vector3 (1, 1, 1);
			mapManager.worldNameShower.gameObject.transform.localScale = Vector3.one;

			LeanTween.rotateZ (mapManager.worldNameFrame.gameObject, 5f, 0.35f).setEase (LeanTweenType.punch);
			LeanTween.scaleY (mapManager.worldNameFrame.gameObject, 1f, 0.25f).setEase (LeanTweenType.punch);

			mapManager.placeBiscuit (biscuitSpot);

			// animateZoom reads this index on the next visit to restore the selection. It is
			// skipped while a scene fade is running.
			if (!AutoFade.Fading) {
				SteamPlayerPrefs.SetInt ("lastSelectedWorld", menuSelection.getSelectedIndex ());
			}

			// isAnimating asks for the loop, and animationRunning marks a cycle in progress, so a
			// quick re-highlight does not start a second coroutine.
			if (!isAnimating) {
				isAnimating = true;

				if (!animationRunning) {
					StartCoroutine (isHighlight ());
				}
			}
		} else {
			if (levelUnlocked) {
				// Enlarges unlocked level buttons; SetUnhighlight shrinks them back to 4.
				gameObject.transform.localScale = new Vector3 (4.5f, 4.5f, 1);
			}
		}

		setVisualForTrophies (false);
		mapManager.curFlow = btnMoveOption;

		if (pressTipSprite != null) {
			pressTipSprite.SetActive (true);
		}
	}

	private void StopAnimation(){
		LeanTween.cancel (gameObject);
		transform.localScale = startScale;
		transform.localPosition = startPos;

		setVisualForTrophies (false);
	}

	/// <summary>
	/// Each cycle squashes, hops up 0.2, settles, stretches and punches. After every wait it checks
	/// isAnimating, so an unhighlight stops the loop within one wait (at most 0.3 s).
	/// </summary>
	IEnumerator isHighlight(){
		while (isAnimating) {
			animationRunning = true;
			LeanTween.scale (gameObject, new Vector2 (4.25f, 3.3f), 0.2f).setEase (LeanTweenType.easeOutSine);
			yield return new WaitForSeconds (0.2f);

			if (!isAnimating) {
				StopAnimation ();
				animationRunning = false;
				break;
			}

			LeanTween.moveLocalY (gameObject, startPos.y + 0.2f, 0.2f).setEase (LeanTweenType.easeOutSine);
			yield return new WaitForSeconds (0.05f);

			if (!isAnimating) {
				StopAnimation ();
				animationRunning = false;
				break;
			}

			LeanTween.scale (gameObject, new Vector2 (4f, 4f), 0.15f).setEase (LeanTweenType.easeOutSine);
			yield return new WaitForSeconds (0.15f);

			if (!isAnimating) {
				StopAnimation ();
				animationRunning = false;
				break;
			}

			LeanTween.moveLocalY (gameObject, startPos.y, 0.2f).setEase (LeanTweenType.easeOutSine);
			LeanTween.scale (gameObject, new Vector2 (3.8f, 4.2f), 0.2f).setEase (LeanTweenType.easeOutSine);
			yield return new WaitForSeconds (0.2f);

			if (!isAnimating) {
				StopAnimation ();
				animationRunning = false;
				break;
			}

			// Snaps to base scale so that the punch starts from 4 and not from a stretched scale.
			gameObject.transform.localScale = new Vector3 (4f, 4f, 1);
			LeanTween.scale (gameObject, new Vector2 (0.2f, 0.2f), 0.45f).setEase (LeanTweenType.punch);

			yield return new WaitForSeconds (0.3f);

			if (!isAnimating) {
				StopAnimation ();
				animationRunning = false;
				break;
			}

			animationRunning = false;
		}
	}

	public override void SetUnhighlight()
	{
		// Mirrors the 4.5 enlargement from SetHighlight.
		if (levelUnlocked){
			gameObject.transform.localScale = new Vector3 (4f, 4f, 1);
		} 

		if (isShop && showNotificator) {
            indicatorSprite.SetSprite("EnterShop");
            LeanTween.scale(indicatorSprite.gameObject, new Vector2(0.7f, 0.7f), 0.3f).setEase(LeanTweenType.easeOutBounce);
		}

		setVisualForTrophies (false);
		// This only signals isHighlight, which does the actual reset at its next check.
		if (isAnimating) {
			isAnimating = false;
		}

		if (pressTipSprite != null) {
			pressTipSprite.SetActive(false);
		}
	}
}
