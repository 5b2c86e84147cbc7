/*
 * Drives a store menu built from several cameras and menu lists: a main row, a tab bar with the
 * shop tab at index 0 and the perk tab at index 1, a perk list and an equip-slot list. Update
 * builds the perk list once every perk button has loaded, then reads axes and keys to move between
 * these views. The public switch methods enable one camera, disable the one being left and
 * re-highlight an entry. While the tutorial runs, moving back from the tab bar and shoulder-button
 * switching are blocked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class stickerStoreManager : MonoBehaviour
{
	public Camera abilityMenu;
	public Camera selectionMenu;
	public Camera mainSelection;
	public Camera slotCamera;
	public Camera perkCamera;
	public SubMenuSelection abilitySub;
	public SubMenuSelection selectionSub;
	public MenuSelection mainSelMenu;
	public MenuSelection equipeSelection;
	public MenuSelection perkSelection;
	public string curPerk;
	public stickerStoreBtnEquip[] perksSlot;
	public combostorePerkButton[] perksButton;
	private List<combostorePerkButton> usedPerkBtn;
	public int lastPerkIndex;
	public bool doTutorial = true;
	public bool inShop = true;
	private bool selectionDone;
	public Hashtable punchAnimSetting;
	public AudioClip errorSound;
	private float moveCooldown;
	private float timeOnBackBtn;
	public ActiveDialog startDialog;
	public bool onTutorial;
	public comboStoreTutorial tutorialManager;

	void Start ()
	{
		// With no DoneTutorial preference set, the tutorial steps start; otherwise the tutorial
		// manager is told to skip them.
		if(SteamPlayerPrefs.GetInt("DoneTutorial", 0) == 0)
		{
			onTutorial = true;
			StartCoroutine(tutorialManager.stepOne());
		}
		else
		{
			onTutorial = false;
			tutorialManager.noTutorial();
		}
		
		SteamPlayerPrefs.SetInt( "highestUsedBeaten", SteamPlayerPrefs.GetInt("highestBeaten", 0));
	}


	public void redoSelection()
	{
		selectionDone = false;
	}
	
	void Update()
	{
		if(!selectionDone)
		{
			// The list is built only after every perk button reports isLoaded; with an empty
			// perksButton array it builds at once, empty.
			bool loadBtn = true;
			foreach(combostorePerkButton perkBtn in perksButton)
			{
				if(!perkBtn.isLoaded)
				{
					loadBtn = false;
				}
			}
			
			if(loadBtn)
			{
				usedPerkBtn = new List<combostorePerkButton>();
				
				perkSelection.menuButtons = new List<GUIButton>();
				foreach(combostorePerkButton perkBtn in perksButton)
				{
					perkBtn.inSelectionList = false;
				}
				foreach(combostorePerkButton perkBtn in perksButton)
				{
					// inSelectionList marks a button as listed; the flags are cleared above because
					// the lists start empty each time they are rebuilt through redoSelection.
					if(perkBtn.unlocked && !perkBtn.inSelectionList)
					{
						perkBtn.inSelectionList = true;
						perkSelection.menuButtons.Add(perkBtn);
						usedPerkBtn.Add(perkBtn);
					}
				}
				// Both lists are reversed together so they show perks in reverse array order and
				// an index selected in perkSelection also indexes usedPerkBtn; for unlocked
				// buttons A, B, C the order becomes C, B, A.
				perkSelection.menuButtons.Reverse();
				usedPerkBtn.Reverse();
				selectionDone = true;
			}
		}
		
		if(mainSelection.enabled)
		{
			if(Keys.GetAxis("Vertical") > 0.8f)
			{
				selectionMenu.enabled = true;
				mainSelMenu.UnhighlightOthers();
				mainSelection.enabled = false;
				selectionSub.menuSelection(0);
				selectionSub.UnhighlightExceptForButtonAndAnimate(selectionSub.menuButtons[0]);
				if(selectionSub.onlyWhenActiveTip != null)
				{
					selectionSub.onlyWhenActiveTip.SetActive(true);
				}
			}
			timeOnBackBtn += Time.deltaTime;
		}
		else
		{
			timeOnBackBtn = 0;
		}
		
		if(selectionMenu.enabled)
		{
			// Pushing down past 0.8 returns from the tab bar to the main row, except during the
			// tutorial.
			if(Keys.GetAxis("Vertical") < -0.8f && !onTutorial)
			{
				mainSelection.enabled = true;
				selectionSub.UnhighlightOthers();
				selectionMenu.enabled = false;
				mainSelMenu.menuSelection(0);
				mainSelMenu.UnhighlightExceptForButtonAndAnimate(mainSelMenu.menuButtons[0]);
				if(selectionSub.onlyWhenActiveTip != null)
				{
					selectionSub.onlyWhenActiveTip.SetActive(false);
				}
			}
		}
		
		if(perkCamera.enabled)
		{
			// Moves are spaced by moveCooldown, set to 0.3 seconds after each move, and the
			// countdown also runs while the tutorial disallows equipping. Pushing either way past
			// 0.8 jumps to the selected entry's downButton if it exists and is unlocked.
			if(moveCooldown <= 0 && tutorialManager.allowBtnEquip)
			{
				if(Keys.GetAxisRaw("Vertical") > 0.8f || Keys.GetAxisRaw("Vertical") < -0.8f)
				{
					if(usedPerkBtn[perkSelection.getSelectedIndex()].downButton != null && usedPerkBtn[perkSelection.getSelectedIndex()].downButton.unlocked)
					{
						perkSelection.UnhighlightExceptForButtonAndAnimate(usedPerkBtn[perkSelection.getSelectedIndex()].downButton);
						moveCooldown = 0.3f;
					}
				}
			}
			else
			{
				moveCooldown -= Time.deltaTime;
			}
			
			if(Keys.KeyDown(Keys.KeyEnum.back) && tutorialManager.allowBack)
			{
				switchToAbPerkSelection();
			}
			
		}
		
		if(slotCamera.enabled)
		{
			if(Keys.GetAxis("Horizontal") > 0.8f || Keys.KeyDown(Keys.KeyEnum.back))
			{
				if(tutorialManager.allowBack)
				{
					switchToList();
				}
			}
		}
		
		// Shoulder buttons toggle between the shop and perk tabs, reading the Xbox or PS4 button
		// names according to the ControllerType preference, which defaults to Xbox.
		if(((Input.GetButtonDown( "Xbox_Button_LB" ) || Input.GetButtonDown( "Xbox_Button_RB" )) && SteamPlayerPrefs.GetString("ControllerType", "Xbox") == "Xbox") ||
			((Input.GetButtonDown( "PS4_Button_L1" ) || Input.GetButtonDown( "PS4_Button_R1" )) && SteamPlayerPrefs.GetString("ControllerType", "Xbox") == "PS4"))
		{
			if(!onTutorial)
			{
				if(inShop)
				{
					quickSwitchToPerk();
				}
				else
				{
					quickSwitchToShop();
				}
			}
		}
		
	}
	
	public void quickSwitchToPerk()
	{
		// If the tab bar is not showing, the main row or ability menu is left first so the perk
		// tab can be selected.
		if(!selectionMenu.enabled)
		{
			if(mainSelection.enabled)
			{
				fromMainToSelectionTab();
			}
			if(abilityMenu.enabled)
			{
				abilitySub.UnhighlightOthers();
				abilitySub.backFromMenu();
			}
			selectionSub.UnhighlightExceptForButtonAndAnimate(selectionSub.menuButtons[0]);
		}
		selectionSub.UnhighlightExceptForButtonAndAnimate(selectionSub.menuButtons[1]);
		selectionSub.menuButtons[1].ApplyAction();
		inShop = false;
	}
	
	public void fromMainToSelectionTab()
	{
		mainSelMenu.UnhighlightOthers();
		mainSelection.enabled = false;
		selectionMenu.enabled = true;
	}
	
	public void quickSwitchToShop()
	{
		if(!slotCamera.enabled)
		{
			if(!selectionMenu.enabled)
			{
				if(mainSelection.enabled)
				{
					fromMainToSelectionTab();
				}
				perkSelection.UnhighlightOthers();
				switchToAbPerkSelection();
			}
			selectionSub.UnhighlightExceptForButtonAndAnimate(selectionSub.menuButtons[0]);
			selectionSub.menuButtons[0].SetHighlight();
			selectionSub.menuButtons[0].ApplyAction();
			abilitySub.UnhighlightExceptForButtonAndAnimate(abilitySub.menuButtons[0]);
			abilitySub.menuButtons[0].SetHighlight();
			inShop = true;
		}
	}
	
	public void switchToAbPerkSelection()
	{
		perkCamera.enabled = false;
		perkSelection.UnhighlightOthers();
		selectionMenu.enabled = true;
		if(inShop)
		{
			selectionSub.UnhighlightExceptForButtonAndAnimate(selectionSub.menuButtons[0]);
		}
		else
		{
			selectionSub.UnhighlightExceptForButtonAndAnimate(selectionSub.menuButtons[1]);
		}
	}
	
	public void activatePerkSelection()
	{
		perkSelection.menuSelection(0);
		perkSelection.UnhighlightExceptForButtonAndAnimate(perkSelection.menuButtons[lastPerkIndex]);

	}
	
	public void fromListPerkToEquip()
	{	
		for( int i = 0; i < perksButton.Length; i++ )
		{
			perksButton[i].activateButton();
			if(perksButton[i].unlocked && !perksButton[i].inSelectionList)
			{
				// The lists are kept reversed, so each newly unlocked button is inserted into the
				// unreversed order at its array index and both are reversed back. With C, A listed
				// and B newly unlocked at index 1: A, C becomes A, B, C, then C, B, A. An index
				// past the end appends instead.
				perkSelection.menuButtons.Reverse();
				usedPerkBtn.Reverse();
				perksButton[i].inSelectionList = true;
				if(i > perkSelection.menuButtons.Count)
				{
					perkSelection.menuButtons.Add(perksButton[i]);
				}
				else
				{
					perkSelection.menuButtons.Insert(i, perksButton[i]);
				}
				
				if(i > usedPerkBtn.Count)
				{
					usedPerkBtn.Add(perksButton[i]);
				}
				else
				{
					usedPerkBtn.Insert(i, perksButton[i]);
				}
				perkSelection.menuButtons.Reverse();
				usedPerkBtn.Reverse();
			}
		}
		
		selectionSub.menuButtons[0].SetUnhighlight();
		selectionSub.menuButtons[1].SetHighlight();
		selectionSub.menuButtons[1].ApplyAction();
		
		
		switchToEquipSlot();
		
		
	}

	
	public void switchToEquipSlot()
	{
		// Saved so switchToList and activatePerkSelection can highlight the same entry on return.
		lastPerkIndex = perkSelection.getSelectedIndex();
		
		slotCamera.enabled = true;
		abilitySub.UnhighlightOthers();
		perkCamera.enabled = false;
		equipeSelection.menuSelection(0);
		equipeSelection.UnhighlightExceptForButtonAndAnimate(equipeSelection.menuButtons[0]);
	}
	
	public void switchToList()
	{
		perkCamera.enabled = true;
		equipeSelection.UnhighlightOthers();
		slotCamera.enabled = false;
		perkSelection.menuSelection(0);
		perkSelection.UnhighlightExceptForButtonAndAnimate(perkSelection.menuButtons[lastPerkIndex]);
	}


}
