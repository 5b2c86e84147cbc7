/*
 * Runs the world map screen. Start launches a zoom-in intro that restores the last selected world,
 * an endless biscuit sway, and breakLevels, which plays a break animation for queued world
 * buttons. canMove joins four busy flags, and input in Update is ignored while any is set. The
 * screen has two modes. On the world map, mapControl follows curFlow neighbours and back opens a
 * confirmation for returning to the main menu. In the level list, taskControl steps left and right
 * through taskFlow and back hides the list. showLevel and hideLevel swap menuSelection.menuButtons
 * between mainSelection and the shown icons, with lvlSelected remembering the world to reselect.
 */
using System.Collections;
using UnityEngine;
#pragma warning disable 108


using TMPro;
using System.Collections.Generic;

public class newMapManager : MonoBehaviour{
	public bool isShowingLevel;

	private Hashtable lowerAnim;
	private Hashtable biscuitAnim;

	public List<GUIButton> mainSelection = new List<GUIButton>();
	private List<GUIButton> shownSelection = new List<GUIButton>();
	public MenuSelection menuSelection;

	public menuFlowDirection curFlow;
	private menuFlowDirection taskFlow;

	public AudioClip houseLand;
	public AudioClip houseSwitch;
	public AudioClip openHouse;
	public AudioClip levelSelected;
	public AudioClip houseBreaking;

	public Color unlockedColor;
	public Color lockedColor;

	public tk2dSprite cloudTop;
	public tk2dSprite cloudBot;

	public Vector3 cloudTopPos;
	public Vector3 cloudBotPos;

	public TextMeshPro worldNameShower;
	public Transform worldNameFrame;
	private Vector3 nameUIStartPos;

	public Transform biscuitSpriteTrans;
	private int lvlSelected;

	private float mapMovementCooldown;

	public int levelToClear;

	public bool isClearingLevel;
	public bool isBreakingLevel;
	public bool isZoomingOut;
	public bool isTransiting;

	public List<newMapWorldButton> levelToBreak = new List<newMapWorldButton>();

	public AudioClip trophyHitSound;
	public AudioClip cardBreakSound;
	public AudioClip newBossHitSound;

	public bool skipHidingLevel;

	private string confirmDialog;

	private LTDescr tween;

    /// <summary>
    /// Each of the four flags is set for the length of one coroutine, so map input, ApplyAction and
    /// back presses wait until every running animation has finished.
    /// </summary>
    public bool canMove{
		get
		{
            return !isClearingLevel && !isBreakingLevel && !isZoomingOut && !isTransiting;
		}	
	}

	void Start(){
		// Stores the frame's resting position, then pushes it 5 units left so that animateZoom can
		// slide it back in.
		nameUIStartPos = worldNameFrame.position;
		worldNameFrame.Translate (-5, 0, 0);

		lowerAnim = new Hashtable();
		lowerAnim.Add("ease", LeanTweenType.easeOutExpo);
		lowerAnim.Add("delay", 0.0f);
		biscuitAnim = new Hashtable();
		biscuitAnim.Add("ease", LeanTweenType.easeInOutQuad);

        // Localized once here and reused for every back-press confirmation.
        confirmDialog = I2.Loc.ScriptLocalization.Get("Menu/Confirmation02");
        StartCoroutine(animateZoom());
        StartCoroutine (animateBiscuit ());
		StartCoroutine (breakLevels ());

	}

    /// <summary>
    /// Plays the clear animation for a finished level. isClearingLevel is set first, so breakLevels
    /// and showLevelRoutineAndNewBoss wait until it ends.
    /// </summary>
    public IEnumerator completeLevel()
    {
        isClearingLevel = true;
        yield return new WaitUntil(()=>isShowingLevel == true);
        // Waits for the list to be shown and for the zoom-in to pass 6.6. animateZoom tweens
        // toward 6.62, so this releases near the end of that tween.
        yield return new WaitUntil(()=> Camera.main.orthographicSize > 6.6f);

        // Counts from the end of the list: with 5 buttons, levelToClear 0 picks index 4 and
        // levelToClear 3 picks index 1. Any value of 4 or more is clamped to 0.
        int index = Mathf.Max(0, menuSelection.menuButtons.Count - levelToClear - 1);
        menuSelection.leftRightKeys = false;
        menuSelection.UnhighlightExceptForButtonAndAnimate(menuSelection.menuButtons[index]);

        newMapLevelButton tempBtn = menuSelection.menuButtons[index].GetComponent<newMapLevelButton>();

        // Bronze gives 1, Silver 2 and Gold 3. The loop then pops in that many biscuits, each from
        // scale 1.5 down to 0.75.
        int numTrophy = 0;
        if (tempBtn.curTrophy == SaveManager.Trophies.Bronze) {
            numTrophy = 1;
        } else if (tempBtn.curTrophy == SaveManager.Trophies.Silver) {
            numTrophy = 2;
        } else if (tempBtn.curTrophy == SaveManager.Trophies.Gold) {
            numTrophy = 3;
        }

        for (int x = 0; x < numTrophy; x++) {
            if (x == 0) {
                tempBtn.bronzeBis.CachedRenderer.enabled = true;
                tempBtn.bronzeBis.transform.localScale = new Vector3(1.5f, 1.5f, 0.5f);
                LeanTween.scale(tempBtn.bronzeBis.gameObject, new Vector2 (0.75f, 0.75f), 0.24f).setEase(LeanTweenType.easeInExpo);
            } else if (x == 1) {
                tempBtn.silverBis.CachedRenderer.enabled = true;
                tempBtn.silverBis.transform.localScale = new Vector3(1.5f, 1.5f, 0.5f);
                LeanTween.scale(tempBtn.silverBis.gameObject, new Vector2 (0.75f, 0.75f), 0.24f).setEase(LeanTweenType.easeInExpo);
            } else if (x == 2) {
                tempBtn.goldBis.CachedRenderer.enabled = true;
                tempBtn.goldBis.transform.localScale = new Vector3(1.5f, 1.5f, 0.5f);
                LeanTween.scale(tempBtn.goldBis.gameObject, new Vector2 (0.75f, 0.75f), 0.24f).setEase(LeanTweenType.easeInExpo);
            }
        }

        yield return new WaitForSeconds(0.2f);

        AudioManager.PlaySound(trophyHitSound, transform.position);

        LeanTween.scale(menuSelection.menuButtons[index].gameObject, new Vector3(0.3f, 0.3f), 0.45f).setEase(LeanTweenType.punch);
        tempBtn.switchToBrokenVisual();

        AudioManager.PlaySound(cardBreakSound, transform.position);

        yield return new WaitForSeconds(0.3f);

        tempBtn.clearedSprite.gameObject.SetActive(true);
        tempBtn.clearedSprite.transform.localScale = new Vector3(0.01f, 0.01f, 1);
        LeanTween.scale(tempBtn.clearedSprite.gameObject, new Vector2(1f, 1f), 0.24f).setEase(LeanTweenType.easeOutBounce);

        yield return new WaitForSeconds(0.24f);

        menuSelection.menuButtons[index].transform.localScale = new Vector3(4f, 4f, 1f);
        // Cleared before reselecting, because setVisualForTrophies ignores non-forced calls while
        // isClearingLevel is set.
        isClearingLevel = false;
        menuSelection.UnhighlightExceptForButtonAndAnimate(menuSelection.menuButtons[index]);
        menuSelection.leftRightKeys = false;

        yield return new WaitForSeconds(0.8f);

        if (!skipHidingLevel) {
            hideLevel();
        }

        // -1 marks no pending clear; animateZoom checks it.
        levelToClear = -1;
    }

    /// <summary>
    /// Runs once from Start. isBreakingLevel is set at once, so canMove is false through the wait
    /// for the fade and for any clear. With an empty queue the flag drops after 0.2 s.
    /// </summary>
    IEnumerator breakLevels(){
        isBreakingLevel = true;
        
        while (AutoFade.Fading)
            yield return new WaitForEndOfFrame();
        
        while (isClearingLevel){
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(0.2f);

        // Each queued button shakes the camera and itself twice, switches to its broken sprite and
        // then pauses, about 1 s per button. The list is not emptied afterwards, so while it holds
        // entries setVisualForTrophies shows trophies only when forced.
        foreach (newMapWorldButton btn in levelToBreak){
            AudioManager.PlaySound(houseBreaking, transform.position);

            if (btn.breakParticle != null){
                btn.breakParticle.Play();
            }

            LeanTween.move(Camera.main.gameObject, new Vector3(2, 0.5f, 0), 0.2f).setEase(LeanTweenType.punch);
            LeanTween.moveLocalX(btn.gameObject, 0.1f, 0.15f).setEase(LeanTweenType.punch);
            LeanTween.scaleX(btn.gameObject, 0.4f, 0.2f).setEase(LeanTweenType.punch);

            yield return new WaitForSeconds(0.2f);
            LeanTween.move(Camera.main.gameObject, new Vector3(2, 0.5f, 0), 0.2f).setEase(LeanTweenType.punch);
            LeanTween.moveLocalX(btn.gameObject, 0.2f, 0.2f).setEase(LeanTweenType.punch);
            LeanTween.scaleX(btn.gameObject, 0.8f, 0.3f).setEase(LeanTweenType.punch);

            btn.setToBrokenSprite();

            AudioManager.PlaySound(houseBreaking, transform.position);      

            yield return new WaitForSeconds(0.8f);
        }

        isBreakingLevel = false;
	}

	IEnumerator animateZoom(){
		isZoomingOut = true;

		// The stored world index is reset to 0 when the button there is a world button that is
		// locked. Buttons without newMapWorldButton keep the index.
		if (menuSelection.menuButtons [SteamPlayerPrefs.GetInt ("lastSelectedWorld", 0)].GetComponent<newMapWorldButton> ()) {
			if (!(menuSelection.menuButtons [SteamPlayerPrefs.GetInt ("lastSelectedWorld", 0)].GetComponent<newMapWorldButton> ().isUnlocked)) {
				SteamPlayerPrefs.SetInt ("lastSelectedWorld", 0);
			}
		}

		menuSelection.UnhighlightExceptForButtonAndAnimate (menuSelection.menuButtons [SteamPlayerPrefs.GetInt ("lastSelectedWorld", 0)]);

		while (AutoFade.Fading)
			yield return new WaitForEndOfFrame ();

		yield return new WaitForSeconds (0.2f);

        // Tweens the camera's orthographic size to 6.62 over 1.4 s, while clouds and the name
        // frame slide in over 1 s.
        LeanTween.value(Camera.main.gameObject, Camera.main.orthographicSize, 6.62f, 1.4f).setOnUpdate((float val) =>
        {
            Camera.main.orthographicSize = val;
        }).setEase(LeanTweenType.easeOutExpo);

        LeanTween.moveLocal (cloudTop.gameObject, cloudTopPos, 1f).setEase (LeanTweenType.easeOutExpo);
        LeanTween.moveLocal (cloudBot.gameObject, cloudBotPos, 1f).setEase (LeanTweenType.easeOutExpo);

        LeanTween.move (worldNameFrame.gameObject, nameUIStartPos, 1f).setEase (LeanTweenType.easeOutExpo);

        yield return new WaitUntil(()=> Camera.main.orthographicSize > 6f);

		// With a clear pending, the stored world's ApplyAction is invoked once the zoom passes 6.
		// isZoomingOut stays set for another 0.8 s.
		if (levelToClear != -1) {
			menuSelection.menuButtons [SteamPlayerPrefs.GetInt ("lastSelectedWorld", 0)].ApplyAction ();
		}

		yield return new WaitForSeconds (0.8f);

		isZoomingOut = false;
	}

	public void removeButton(GUIButton _toRemove){
		// The list is assigned by reference, so menuSelection now shares mainSelection and later
		// edits to either show in both.
		mainSelection.Remove (_toRemove);
		menuSelection.menuButtons = mainSelection;
	}

	public void showLevel(List<GUIButton> _icons){
		// isShowingLevel is set before the coroutine starts, so a second call during the
		// transition is ignored.
		if (!isShowingLevel){
			isShowingLevel = true;

			StartCoroutine (showLevelRoutine (_icons));
		}
	}

	public void showLevelListNewBoss(List<GUIButton> _icons){
		if (!isShowingLevel){
			isShowingLevel = true;

			StartCoroutine (showLevelRoutineAndNewBoss (_icons));
		}
	}

	public void animateBreak(newMapWorldButton _btn){
		levelToBreak.Add (_btn);
	}

	/// <summary>
	/// Icons slide to y 0, each starting 0.1 s after the one before. The selected world index is
	/// read before menuButtons is replaced, so it still points into the world list that
	/// hideLevelRoutine restores. Navigation then starts from the last icon.
	/// </summary>
	IEnumerator showLevelRoutine(List<GUIButton> _icons){
		isTransiting = true;
		float curDelay = 0;
		shownSelection = _icons;

		foreach (GUIButton icon in _icons){
            LeanTween.moveY(icon.gameObject, 0f, 0.8f).setEase(LeanTweenType.easeOutExpo).setDelay(curDelay);
            curDelay += 0.1f;
		}
		lvlSelected = menuSelection.getSelectedIndex ();
		menuSelection.menuButtons = _icons;
		taskFlow = menuSelection.menuButtons [menuSelection.menuButtons.Count - 1].GetComponent<menuFlowDirection> ();

		yield return new WaitForSeconds (0.2f);
		menuSelection.UnhighlightExceptForButtonAndAnimate (menuSelection.menuButtons [menuSelection.menuButtons.Count - 1]);
		menuSelection.leftRightKeys = false;
		yield return new WaitForSeconds (0.6f);
		isTransiting = false;
	}

	/// <summary>
	/// Icon 0 flies in from x 22 while the others are pushed 2.5 right, lowered, then bounce back.
	/// The last icon's bounce takes 0.3 + 0.15 × index seconds. At least three icons are needed,
	/// because the target uses icons 1 and 2.
	/// </summary>
	IEnumerator showLevelRoutineAndNewBoss(List<GUIButton> _icons){
		isTransiting = true;
		float curDelay = 0;
		shownSelection = _icons;

		for (int x = 1; x < _icons.Count; x++) {
            _icons[x].gameObject.transform.Translate (2.5f, 0, 0);
            LeanTween.moveY(_icons[x].gameObject, 0f, 0.6f).setEase(LeanTweenType.easeOutExpo).setDelay(curDelay);
            curDelay += 0.1f;
		}
		lvlSelected = menuSelection.getSelectedIndex ();
		menuSelection.menuButtons = _icons;
        _icons[0].transform.position = new Vector3(22, 0, -1);

		while (isClearingLevel)
			yield return new WaitForSeconds (0.1f);

        // Two times x1 minus x2, minus 2.5: one spacing beyond icon 1, away from icon 2, then
        // shifted by the 2.5 offset. With x1 4 and x2 6 the target is 4 − 6 + 4 − 2.5 = −0.5.
        float goalPos = _icons[1].transform.position.x - _icons[2].transform.position.x + _icons[1].transform.position.x - 2.5f;
        LeanTween.moveX(_icons[0].gameObject, goalPos, 0.85f).setEase(LeanTweenType.easeInExpo);
        yield return new WaitForSeconds(0.8f);

        for (int x = 1; x < _icons.Count; x++) {
            LeanTween.moveX(_icons[x].gameObject, _icons[x].transform.position.x - 2.5f, 0.3f + 0.15f * x).setEase(LeanTweenType.easeOutBounce);
		}

		AudioManager.PlaySound (newBossHitSound, transform.position);

		float moveSide = 0.3f;

		LeanTween.move (Camera.main.gameObject, new Vector3 (moveSide, moveSide), 0.3f).setEase (LeanTweenType.punch);
		LeanTween.rotateZ (Camera.main.gameObject, 5f, 0.4f).setEase (LeanTweenType.punch);

		yield return new WaitForSeconds (0.3f);

		taskFlow = menuSelection.menuButtons [menuSelection.menuButtons.Count - 1].GetComponent<menuFlowDirection> ();

		menuSelection.UnhighlightExceptForButtonAndAnimate (menuSelection.menuButtons [0]);
		// Unlike showLevelRoutine, this leaves left and right keys on in menuSelection while icon
		// 0 is selected.
		menuSelection.leftRightKeys = true;

		yield return new WaitForSeconds (0.8f);
		isTransiting = false;
	}

	public void placeBiscuit(Transform _mapButton){
		// Cancels only the previous squash by its id, so the sway rotation from animateBiscuit
		// keeps running.
		if (tween != null)
            LeanTween.cancel(biscuitSpriteTrans.gameObject, tween.id);

        // Resets the scale before each punch so that squashes do not build on a half-finished one.
        // z is kept when the marker moves.
        biscuitSpriteTrans.localScale = new Vector3(1, 1, 0.68f);
		tween = LeanTween.scaleY(biscuitSpriteTrans.gameObject, 0.32f, 0.4f).setEase(LeanTweenType.punch);
        biscuitSpriteTrans.position = new Vector3 (_mapButton.position.x, _mapButton.position.y, biscuitSpriteTrans.position.z);
	}

	IEnumerator animateBiscuit(){
		while (Application.isPlaying) {
            // Sways ±6 degrees, one second each way, for as long as the application plays.
            LeanTween.rotateZ (biscuitSpriteTrans.gameObject, 6f, 1f).setEase (LeanTweenType.easeInOutSine);
            yield return new WaitForSeconds (1f);
            LeanTween.rotateZ (biscuitSpriteTrans.gameObject, -6f, 1f).setEase (LeanTweenType.easeInOutSine);
            yield return new WaitForSeconds (1f);
        }
    }
    
    IEnumerator hideLevelRoutine(){
        float curDelay = 0;

        // Icons go back up to y 15 with the same 0.1 s stagger used to show them.
        foreach (GUIButton icon in shownSelection){
			lowerAnim ["delay"] = curDelay;
            LeanTween.moveY(icon.gameObject, 15f, 0.8f).setEase(LeanTweenType.easeOutExpo).setDelay(curDelay);
            curDelay += 0.1f;
		}

		menuSelection.UnhighlightOthers (null);
		// Restores the world list and reselects the world that opened this list.
		menuSelection.menuButtons = mainSelection;
		menuSelection.leftRightKeys = false;
		menuSelection.UnhighlightExceptForButtonAndAnimate(menuSelection.menuButtons[lvlSelected]);

		yield return new WaitForSeconds(0.8f);

    }

	public void hideLevel(){
		if (isShowingLevel){
			isShowingLevel = false;
			StartCoroutine (hideLevelRoutine ());
		}
	}

	private void mapControl(){
        // Each move sets a 0.3 s cooldown, and input is read only after it runs out, which paces
        // held sticks to about three steps a second.
        if (mapMovementCooldown > 0) {
            mapMovementCooldown -= Time.deltaTime;
        }
        else if (canMove) {
            if (curFlow == null) return;

            // Axis must pass 0.8. A locked world neighbour returns at once, which also skips the
            // checks for the other directions in this frame.
            if (curFlow.upOption != null && Keys.GetAxisRaw("Vertical") > 0.8f) {
                if (curFlow.upOption.GetComponent<newMapWorldButton>() != null && !curFlow.upOption.GetComponent<newMapWorldButton>().isUnlocked) return;

                mapMovementCooldown = 0.3f;
                menuSelection.UnhighlightExceptForButtonAndAnimate(curFlow.upOption);
            }
            if (curFlow.downOption != null && Keys.GetAxisRaw("Vertical") < -0.8f) {
                if (curFlow.downOption.GetComponent<newMapWorldButton>() != null && !curFlow.downOption.GetComponent<newMapWorldButton>().isUnlocked) return;

                mapMovementCooldown = 0.3f;
                menuSelection.UnhighlightExceptForButtonAndAnimate(curFlow.downOption);
            }
            if (curFlow.leftOption != null && Keys.GetAxisRaw("Horizontal") < -0.8f) {
                if (curFlow.leftOption.GetComponent<newMapWorldButton>() != null && !curFlow.leftOption.GetComponent<newMapWorldButton>().isUnlocked) return;

                mapMovementCooldown = 0.3f;
                menuSelection.UnhighlightExceptForButtonAndAnimate(curFlow.leftOption);
            }
            if (curFlow.rightOption != null && Keys.GetAxisRaw("Horizontal") > 0.8f) {
                if (curFlow.rightOption.GetComponent<newMapWorldButton>() != null && !curFlow.rightOption.GetComponent<newMapWorldButton>().isUnlocked) return;

                mapMovementCooldown = 0.3f;
                menuSelection.UnhighlightExceptForButtonAndAnimate(curFlow.rightOption);
            }
        }
	}

	private void taskControl(){
		if (mapMovementCooldown > 0){
			mapMovementCooldown -= Time.deltaTime;
		} else if (canMove){

			if (taskFlow == null) return;

			// Steps only to unlocked level buttons and moves taskFlow along, so the left check
			// that follows reads the new taskFlow.
			if (taskFlow.rightOption != null && Keys.GetAxisRaw("Horizontal") > 0.8f && taskFlow.rightOption.GetComponent<newMapLevelButton>().levelUnlocked){

				mapMovementCooldown = 0.3f;
				menuSelection.UnhighlightExceptForButtonAndAnimate (taskFlow.rightOption);
				taskFlow = taskFlow.rightOption.GetComponent<menuFlowDirection>();

			}
			if (taskFlow.leftOption != null && Keys.GetAxisRaw("Horizontal") < -0.8f && taskFlow.leftOption.GetComponent<newMapLevelButton>().levelUnlocked){

				mapMovementCooldown = 0.3f;
				menuSelection.UnhighlightExceptForButtonAndAnimate (taskFlow.leftOption);
				taskFlow = taskFlow.leftOption.GetComponent<menuFlowDirection>();

			}
		}
	}

	void Update(){
		if (isShowingLevel){
			// Back key or right mouse button. In the list it hides the list; on the map it asks to
			// leave.
			if (Keys.KeyDown(Keys.KeyEnum.back) || Input.GetMouseButtonDown (1)) {
				if (!isClearingLevel && canMove) {
					hideLevel ();
				}
			}

			taskControl ();

		} else {

			if (Keys.KeyDown (Keys.KeyEnum.back) || Input.GetMouseButtonDown (1)) {
                if (!isClearingLevel && canMove) {
                    ConfirmDialogMenu.showConfirmDialogMenu(base.gameObject, menuSelection, this, "ApplyActionConfirmed", string.Empty, confirmDialog);
                }
			}

			mapControl ();
		}
	}

	/// <summary>
	/// Called by name through the confirm dialog's "ApplyActionConfirmed" string, so renaming it
	/// breaks the dialog. It stores 1 as levelToLoad before fading to the main menu scene.
	/// </summary>
	public void ApplyActionConfirmed(){
		SteamPlayerPrefs.SetInt("levelToLoad", 1);
		AutoFade.LoadLevel ("NewMainMenu_Web", false);
	}
}
