/*
 * Handles input for a submenu built on MenuSelection. The first CheckKeys call after activation
 * highlights the selected button and loops the selection list animation. Axis input then steps
 * either selectionList or selectedIndex, acting once on press and again every 0.5s while held.
 * Back hands control to activateCamera and activateSelection and re-arms the first-call setup.
 * Accept clicks the selected button, and the controller shoulder buttons turn the linked sticker
 * book's pages. backFromMenu performs the same hand-back as the back key, without checking
 * canBack.
 */
using UnityEngine;

public class SubMenuSelection : MenuSelection
{
	public Camera activateCamera;
	public Camera deactivateCamera;
	public MenuSelection activateSelection;
	public SelectionListNew selectionList;
	public StickerBookManager stickerBook;
	public bool canBack=true;

	/// <summary>
	/// Cleared by back and by backFromMenu, so the next CheckKeys call redoes the highlight and
	/// animation setup.
	/// </summary>
	bool turnedOn = false;

	public GameObject onlyWhenActiveTip;

	protected override void CheckKeys ()
	{
		int prevSelectedIndex = selectedIndex;
		if (!turnedOn) {
			selectedButton.SetHighlight ();	
			if (selectionList != null && selectionList.selectListAnimation != null) {
				selectionList.selectListAnimation.wrapMode = WrapMode.Loop;
				selectionList.selectListAnimation.Play ();
			}
			turnedOn = true;
		}
		// Vertical below 0 or horizontal above 0 steps backwards; a fresh press acts at once, and
		// holding it repeats the step every 0.5s until the axis is released.
		if ((upDownKeys && Keys.GetAxis ("Vertical") < 0) || (leftRightKeys && Keys.GetAxis ("Horizontal") > 0)) {
			if (inputHeldUp <= 0) {
				if(selectionList != null)
					selectionList.Prev();
				else{
					direction = -1;
					selectedIndex = menuSelection (selectedIndex); 
				}
				inputHeldUp = 0.5f;
			} else
				inputHeldUp -= Time.deltaTime;
		} else
			inputHeldUp = 0f;
		
		if ((upDownKeys && Keys.GetAxis ("Vertical") > 0) || (leftRightKeys && Keys.GetAxis ("Horizontal") < 0)) {
			if (inputHeldDown <= 0) {
				if(selectionList != null)
					selectionList.Next();
				else{
					direction = 1;
					selectedIndex = menuSelection (selectedIndex); 
				}
				inputHeldDown = 0.5f;
			} else
				inputHeldDown -= Time.deltaTime;
		} else
			inputHeldDown = 0f;

		if (Keys.KeyDown (Keys.KeyEnum.back) && canBack) {
			if (activateCamera != null) {
				activateCamera.enabled = true;
			}
			if (deactivateCamera != null) {
				deactivateCamera.enabled = false;
				// The button is unhighlighted only when a deactivateCamera is assigned.
				selectedButton.SetUnhighlight ();
			}

			if (selectionList != null && selectionList.selectListAnimation != null) {
				selectionList.clearInfo();
				selectionList.selectListAnimation.wrapMode = WrapMode.Once;			
			}

			if (activateSelection != null) {
				activateSelection.UnhighlightExceptForButtonAndAnimate (activateSelection.menuButtons [0]);
			}

			turnedOn = false;
		}
		if (Keys.KeyDown (Keys.KeyEnum.accept)) {
			selectedButton.SetClick ();
			selectedButton.ApplyAction ();        
		}

		if (stickerBook != null) {
			// The controller type comes from prefs, defaulting to "Xbox", and picks which shoulder
			// button names are read.
			if ((SteamPlayerPrefs.GetString ("ControllerType", "Xbox") == "Xbox" && Input.GetButtonDown ("Xbox_Button_RB")) || (SteamPlayerPrefs.GetString ("ControllerType", "Xbox") == "PS4" && Input.GetButtonDown ("PS4_Button_R1"))) {
				stickerBook.pageNext ();
			}
			if ((SteamPlayerPrefs.GetString ("ControllerType", "Xbox") == "Xbox" && Input.GetButtonDown ("Xbox_Button_LB")) || (SteamPlayerPrefs.GetString ("ControllerType", "Xbox") == "PS4" && Input.GetButtonDown ("PS4_Button_L1"))) {
				stickerBook.pagePrev ();
			}
		}

		//no selection list, but we have a different button pressed
		if ((selectionList == null) && (prevSelectedIndex != selectedIndex)) {
			// Without a selection list, the highlight is moved here whenever the index changed
			// during this call.
			prevSelectedButton = menuButtons [prevSelectedIndex];
			selectedButton = menuButtons [selectedIndex];
			if (selectedButton != null) {
				selectedButton.SetHighlight ();
				prevSelectedButton.SetUnhighlight ();
			}
		}
	}

	/// <summary>
	/// Unlike the back key path, this ignores canBack and always unhighlights the selected button.
	/// </summary>
	public void backFromMenu(){
		if (deactivateCamera != null) {
			deactivateCamera.enabled = false;
		}
		selectedButton.SetUnhighlight ();
		if (selectionList != null && selectionList.selectListAnimation != null) {
			selectionList.clearInfo();
			selectionList.selectListAnimation.wrapMode = WrapMode.Once; 
		}
		if (activateCamera != null) {
			activateCamera.enabled = true;
		}
		if (activateSelection != null) {
			activateSelection.UnhighlightExceptForButtonAndAnimate (activateSelection.menuButtons [0]);
		}
		turnedOn = false;
    }
}
