/*
 * Drives the sticker album screen. Start localizes every sticker entry, marks the ones SaveManager
 * reports as owned and counts them, then fills eighteen on-screen StickerButtons from two
 * consecutive pages of stickerBook. Update switches input between a back-menu camera and the
 * sticker grid, and moves the highlight along each button's neighbour links with a short cooldown.
 * Crossing a button flagged with gotoRight or gotoLeft turns the page pair. A big-sticker overlay
 * opened by showBigSticker can be dismissed by any key once its fade-in has cleared animating and
 * the cooldown has run out. All input is ignored while the first-run tutorial dialog is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// One sticker's serialized data; description stays null until localize runs, which Start does for
/// every entry.
/// </summary>
[System.Serializable] public class stickerBookInfo{
	public string name;
	public string spriteName;
	public int internalNumber;
	public int bigStickerID;
	private string _description;
	public bool unlocked;

	public stickerBookInfo(){}

	public string description{
		get{ return _description;}
	}

	public void localize(){
		// spriteName also serves as the localization key, e.g. "Stickerbook/" + spriteName.
		_description = I2.Loc.ScriptLocalization.Get ("Stickerbook/" + spriteName);
	}
}

public class StickerBookManager : MonoBehaviour
{
	/// <summary>
	/// Slots 0-8 show the left page and slots 9-17 the right page, so updateBook needs at least 18
	/// entries here.
	/// </summary>
	public List<StickerButton> stickerList;

	[System.Serializable]public class stickerPage{
		public List<stickerBookInfo> stickerList;
	}

	/// <summary>
	/// Pages are shown two at a time starting at pageNumber.
	/// </summary>
	public List<stickerPage> stickerBook;

	public TextMeshPro stickerCollectionText;
	public TextMeshPro leftPageNumber;
	public TextMeshPro rightPageNumber;

	/// <summary>
	/// Index of the left page; it starts at 0 and only moves in steps of two, so it stays even.
	/// </summary>
	int pageNumber=0;
	int spriteCount=0;
	public MenuSelection backMenuSelection;
	public MenuSelection stickerSelection;
	public Camera backCamera;
	public Camera stickerCamera;

	StickerButton curButton;

	/// <summary>
	/// Seconds left before grid navigation accepts input again; Update only counts it down while
	/// curButton is set.
	/// </summary>
	public float curCooldown=0;

	public bool showingBigSticker = false;
	public tk2dSprite bigSprite;
	public tk2dSprite blackBackground;
	public Color backShown;
	public Color backHidden;

	public Hashtable punchAnimSetting;

	/// <summary>
	/// Set by showBigSticker and cleared when the fade-in finishes; while it is set, the overlay
	/// cannot be dismissed.
	/// </summary>
	bool animating = false;

	public TextMeshPro stickerInfoTextMesh;

	public ActiveDialog dialogTutorial;
	public bool inTutorial = false;

	// Use this for initialization
	void Start ()
	{
		backMenuSelection.UnhighlightExceptForButton(null);
		backMenuSelection.enabled=false;
		backCamera.enabled=false;
		stickerCamera.enabled=true;
		stickerSelection.enabled=true;

		curButton = stickerSelection.menuButtons[0].GetComponent<StickerButton>();

		pageNumber = 0;
		spriteCount = 0;

		foreach (stickerPage st in stickerBook) {
			foreach(stickerBookInfo sticker in st.stickerList){
				sticker.localize();
				if(SaveManager.getSticker(sticker.internalNumber)){
					sticker.unlocked=true;
					spriteCount++;
				}
			}
		}

		// The total is a fixed 3*30 = 90 rather than being counted from stickerBook, so 12 owned
		// stickers show as 12/90 after the localized label.
		stickerCollectionText.text = I2.Loc.ScriptLocalization.Get ("Stickerbook/Collection") + "  " + spriteCount +"/" + (3*30);
		updatePageNumber ();
		updateBook ();

		blackBackground.color = backHidden;

		bigSprite.CachedRenderer.enabled = false;

		// The pref is 0 until waitForTutorialEnd writes 1, so the tutorial appears only on the
		// first visit.
		if (SteamPlayerPrefs.GetInt ("TutorialBook", 0) == 0) {
			inTutorial = true;
			dialogTutorial.forceShow ();
			StartCoroutine (waitForTutorialEnd ());
		}
	}

	/// <summary>
	/// Checks once per frame until the dialog hides, then releases input and records that the
	/// tutorial was seen.
	/// </summary>
	IEnumerator waitForTutorialEnd(){
		while (dialogTutorial.show) {
			yield return new WaitForEndOfFrame ();
		}

		inTutorial = false;
		SteamPlayerPrefs.SetInt ("TutorialBook", 1);
	}

	public bool pageNext(){
		// The bound keeps pageNumber+1 valid: with 6 pages the left page goes 0, 2, 4 and stops
		// there because 4 < 4 fails. A false return lets Update keep the highlight where it is.
		if (pageNumber < (stickerBook.Count - 2)) {
			pageNumber += 2;
			updatePageNumber ();
			updateBook ();
			return true;
		}
		return false;
	}

	public bool pagePrev(){
		if (pageNumber >= 2) {
			pageNumber -= 2;
			updatePageNumber ();
			updateBook ();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Slots past a page's entry count are not written, and the method requires a page at
	/// pageNumber+1.
	/// </summary>
	public void updateBook(){
		for (int i = 0; i < 9; i++) {
			if(i < (stickerBook[pageNumber].stickerList.Count))
				stickerList[i].setStickerInfo(stickerBook[pageNumber].stickerList[i]);
			if(i < (stickerBook[pageNumber+1].stickerList.Count))
				stickerList[i+9].setStickerInfo(stickerBook[pageNumber+1].stickerList[i]);
		}
	}

	void updatePageNumber(){
		// Labels are 1-based, so pageNumber 2 shows pages 3 and 4.
		leftPageNumber.text = (pageNumber+1).ToString();
		rightPageNumber.text = (pageNumber+2).ToString();
	}

	public void showBigSticker(int _bigID){
		animating = true;
		showingBigSticker = true;
		// Ids are zero-padded to two digits: 7 becomes "Big_07" and 12 becomes "Big_12".
		if (_bigID >= 10)
			bigSprite.SetSprite ("Big_" + _bigID.ToString ());
		else
			bigSprite.SetSprite ("Big_0"+_bigID.ToString());
		StartCoroutine (animateBigSticker ());
	}

	IEnumerator animateBigSticker(){
		// The sprite starts at 1.5x and shrinks to 1x over 0.2s; the punch rotation starts at
		// 0.18s, just before the shrink ends.
		bigSprite.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		bigSprite.CachedRenderer.enabled = true;
		LeanTween.scale (bigSprite.gameObject, new Vector3(1f, 1f, 1f), 0.2f).setEase(LeanTweenType.easeInCirc);
		LeanTween.rotateZ (bigSprite.gameObject, 5, 0.25f).setEase(LeanTweenType.punch).setDelay(0.18f);

		// Lerping at 15*deltaTime closes about a quarter of the gap per frame at 60 fps; the loop
		// ends within 0.01 alpha of backShown.
		while ((backShown.a - blackBackground.color.a) > 0.01f) {
			blackBackground.color = Color.Lerp(blackBackground.color, backShown, 15f * Time.deltaTime);
			yield return new WaitForEndOfFrame ();
		}
		// Once this clears, Update may accept the input that dismisses the overlay.
		animating = false;
	}

	public void hideBigSticker(){
		showingBigSticker = false;
		StartCoroutine (animateHidingBig ());
	}

	/// <summary>
	/// The fade and the punch run in parallel; the sprite is hidden after 0.06s, before the punch
	/// has finished.
	/// </summary>
	IEnumerator animateHidingBig(){
		StartCoroutine (fadeOut ());
		LeanTween.moveLocalX(bigSprite.gameObject, 3f, 0.3f).setEase(LeanTweenType.punch);
		yield return new WaitForSeconds (0.06f);	
		bigSprite.CachedRenderer.enabled = false;
	}

	IEnumerator fadeOut(){
		while ((blackBackground.color.a - backHidden.a) > 0.01f) {
			blackBackground.color = Color.Lerp(blackBackground.color, backHidden, 15f * Time.deltaTime);
			yield return new WaitForEndOfFrame ();
		}
		// Snaps to the exact colour to remove the last gap of under 0.01 alpha left by the lerp.
		blackBackground.color = backHidden;
	}

	// Update is called once per frame
	void Update ()
	{
		if (!inTutorial) {
			// The back key leaves the grid for the back menu only while no big sticker is shown
			// and the cooldown has expired.
			if (!backCamera.enabled && !showingBigSticker && curCooldown <= 0) {
				if (Keys.KeyDown (Keys.KeyEnum.back)) {
					stickerInfoTextMesh.text = string.Empty;
					stickerSelection.UnhighlightExceptForButton (null);
					backMenuSelection.enabled = true;
					backCamera.enabled = true;
					stickerCamera.enabled = false;
					stickerSelection.enabled = false;
					backMenuSelection.UnhighlightExceptForButtonAndAnimate (backMenuSelection.menuButtons [0]);
					// With curButton null, both grid navigation and the cooldown countdown pause
					// while the back menu is active.
					curButton = null;
				}
			} else if (backCamera.enabled) {
				// Pushing down returns to the first grid button; any other direction enters at the
				// menu button at index 12.
				if (Keys.GetAxisRaw ("Vertical") < -0.5f) {
					backMenuSelection.UnhighlightExceptForButton (null);
					backMenuSelection.enabled = false;
					backCamera.enabled = false;
					stickerCamera.enabled = true;
					stickerSelection.enabled = true;
					stickerSelection.UnhighlightExceptForButtonAndAnimate (stickerSelection.menuButtons [0]);

					curButton = stickerSelection.menuButtons [0].GetComponent<StickerButton> ();
					// This cooldown stops the same held stick from also moving the grid highlight
					// in the block below in this frame and in the next frames.
					curCooldown = 0.2f;
				} else if (Keys.GetAxisRaw ("Vertical") > 0.5f || Keys.GetAxisRaw ("Horizontal") > 0.5f || Keys.GetAxisRaw ("Horizontal") < -0.5f) {
					backMenuSelection.UnhighlightExceptForButton (null);
					backMenuSelection.enabled = false;
					backCamera.enabled = false;
					stickerCamera.enabled = true;
					stickerSelection.enabled = true;
					stickerSelection.UnhighlightExceptForButtonAndAnimate (stickerSelection.menuButtons [12]);
					curButton = stickerSelection.menuButtons [12].GetComponent<StickerButton> ();
					curCooldown = 0.2f;
				}
			}

			if (curCooldown <= 0 && curButton != null && !showingBigSticker) {

				// For a gotoRight button the move only happens if pageNext succeeds, so on the
				// last page pair the highlight stays put.
				if (Keys.GetAxisRaw ("Horizontal") > 0.5f && curButton.rightButton != null) {
					if (curButton.gotoRight) {
						if (pageNext ()) {
							stickerSelection.UnhighlightExceptForButtonAndAnimate (curButton.rightButton);
							curButton = curButton.rightButton;
							curCooldown = 0.18f;
						}
					} else { 
						stickerSelection.UnhighlightExceptForButtonAndAnimate (curButton.rightButton);
						curButton = curButton.rightButton;
						curCooldown = 0.18f;
					}
				}
				if (Keys.GetAxisRaw ("Horizontal") < -0.5f && curButton.leftButton != null) {
					if (curButton.gotoLeft) {
						if (pagePrev ()) {
							stickerSelection.UnhighlightExceptForButtonAndAnimate (curButton.leftButton);
							curButton = curButton.leftButton;
							curCooldown = 0.18f;
						}
					} else {
						stickerSelection.UnhighlightExceptForButtonAndAnimate (curButton.leftButton);
						curButton = curButton.leftButton;
						curCooldown = 0.18f;
					}
				}
				// The direction checks are not exclusive, so a diagonal input can move right and
				// then up from the new button in the same frame.
				if (Keys.GetAxisRaw ("Vertical") > 0.5f && curButton.upButton != null) {
					stickerSelection.UnhighlightExceptForButtonAndAnimate (curButton.upButton);
					curButton = curButton.upButton;
					curCooldown = 0.18f;
				}
				if (Keys.GetAxisRaw ("Vertical") < -0.5f && curButton.downButton != null) {
					stickerSelection.UnhighlightExceptForButtonAndAnimate (curButton.downButton);
					curButton = curButton.downButton;
					curCooldown = 0.18f;
				}
			} else if (curButton != null)
				curCooldown -= Time.deltaTime;

			// Any key closes the overlay, but only after the fade-in is done.
			if (showingBigSticker && !animating && curCooldown <= 0) {
				if (Keys.KeyDown (Keys.KeyEnum.back) || Keys.KeyDown (Keys.KeyEnum.accept) || Input.anyKeyDown) {
					hideBigSticker ();
					// The one-second cooldown keeps the closing key press from also moving the
					// grid highlight or triggering the back key.
					curCooldown = 1f;
					backMenuSelection.enabled = false;
					backCamera.enabled = false;
					stickerCamera.enabled = true;
					stickerSelection.enabled = true;
				}
			}
		}
	}
}
