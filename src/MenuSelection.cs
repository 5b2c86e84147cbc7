/*
 * Moves a selection through a list of GUIButtons with keyboard or controller input. Update
 * highlights the first button once it is active. After that, unless a fade is running (and, for a
 * pause menu, only while paused), CheckKeys steps the selection with a repeat delay, wrapping and
 * skipping inactive buttons, and passes back and accept to the selected button. The Unhighlight
 * methods let other callers bring selectedIndex in line with a button chosen elsewhere.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MenuSelection : MonoBehaviour
{
	public List<GUIButton> menuButtons = new List<GUIButton>();
	protected int selectedIndex = 0;
	protected GUIButton selectedButton, prevSelectedButton;
	int numOfButtons;
	
	/// <summary>
	/// The step menuSelection applies: -1 for down or right, +1 for up or left, 0 for no step.
	/// </summary>
	protected int direction = 0;
	
	public bool started;
	
	public bool leftRightKeys;
	public bool upDownKeys;
	
	public bool pauseMenu;
	
	/// <summary>
	/// Repeat countdowns: holding a direction steps once every 0.3 s, and releasing it resets the
	/// countdown to 0 so the next press acts at once.
	/// </summary>
	protected float inputHeldDown;
	protected float inputHeldUp;
	
	
	public GUIButton getSelectedButton{get{return selectedButton;}}
	
	void Start()
	{		
		if(menuButtons.Count > 0)
		{
			selectedButton = menuButtons[0];	
			numOfButtons = menuButtons.Count;
		}
	}
	
	protected virtual void CheckKeys()
	{	
		int prevIndex = selectedIndex;

		// Navigation is skipped while a KeybindButton is waiting for a new key.
		if(selectedButton.GetType() != typeof(KeybindButton) || ((KeybindButton)selectedButton).changeActive == false)
		{
				if((upDownKeys && Keys.GetAxis("Vertical") < 0) || (leftRightKeys && Keys.GetAxis("Horizontal") > 0))
				{
					if(inputHeldUp <= 0)
					{
						direction = -1;
						selectedIndex = menuSelection(selectedIndex);
						inputHeldUp = 0.3f;
					}
					else
						inputHeldUp -= Time.deltaTime;
				}
				else
					inputHeldUp = 0;
				
				if((upDownKeys && Keys.GetAxis("Vertical") > 0) || (leftRightKeys && Keys.GetAxis("Horizontal") < 0))
				{
					if(inputHeldDown <= 0)
					{
						direction = 1;
						selectedIndex = menuSelection(selectedIndex);
						inputHeldDown = 0.3f;
					}
					else
						inputHeldDown -= Time.deltaTime;
				}
				else
					inputHeldDown = 0;
			
		}

		if(Keys.KeyDown(Keys.KeyEnum.back))
		{
            selectedButton.OnSuperMenuBack();
        }

        if (Keys.KeyDown(Keys.KeyEnum.accept))
		{
			selectedButton.SetClick();
			selectedButton.ApplyAction();
		}
		
		// Highlights swap only when the index changed; prevIndex is clamped into the list's range
		// before the lookup.
		if(prevIndex != selectedIndex)
		{
			prevIndex = Mathf.Clamp(prevIndex, 0, menuButtons.Count - 1);
			prevSelectedButton = menuButtons[prevIndex];
			selectedButton = menuButtons[selectedIndex];
			if(selectedButton != null)
			{
				selectedButton.SetHighlight();
				prevSelectedButton.SetUnhighlight();
			}
		}
	}
	
	public void UnhighlightExceptForButton(GUIButton button)
	{		
		int buttonIndex = menuButtons.IndexOf(button);
		
		if(buttonIndex != selectedIndex)
		{	
			if(selectedButton != null && selectedButton != button)
			{
				selectedButton.SetUnhighlight();
			}
			selectedIndex = buttonIndex;
		}
		
	}
	
	public void UnhighlightExceptForButtonAndAnimate(GUIButton button)
	{		
		int buttonIndex = menuButtons.IndexOf(button);

		selectedIndex = buttonIndex;
		foreach(GUIButton menuButton in menuButtons)
		{
			if(menuButton != button)
			{
				menuButton.SetUnhighlight();
			}
			else
			{
				selectedButton = menuButton;
				menuButton.SetHighlight();
			}
		}
		
	}
	
	public void UnhighlightOthers(GUIButton button = null)
	{
		foreach(GUIButton otherButton in menuButtons)
		{
			if(otherButton != button)
			{
				otherButton.SetUnhighlight();
			}
		}
	}
	
	void Update()
	{
		if(!started)
		{
			if(selectedButton != null && selectedButton.isActive)
			{	
				selectedButton.SetFirstHighlight();
				started = true;
			}
		}
		
		if(!AutoFade.Fading)
		{
			if(pauseMenu && Level.instance.paused)
				CheckKeys();
			else if(!pauseMenu)
				CheckKeys();
		}
	}
	
	/// <summary>
	/// Steps by direction with wraparound and recurses while it lands on an inactive button; for
	/// example, with 4 buttons, index 0 and direction -1 it goes to 3, and if 3 is inactive, to 2.
	/// </summary>
	public int menuSelection(int selectedItem)
	{
		if(direction != 0)
		{
			selectedItem += direction;
				
			if(selectedItem >= menuButtons.Count)
				selectedItem = 0;
			else if(selectedItem < 0)
				selectedItem = menuButtons.Count -1;	
		}
		
		if(!menuButtons[selectedItem].isActive)
			return menuSelection(selectedItem);
		else
			return selectedItem;
	}
	
	public int getSelectedIndex()
	{
		return selectedIndex;
	}
	
	/// <summary>
	/// Each insert goes to index 1, so later entries land before earlier ones: [A,B] plus [X,Y]
	/// gives [A,Y,X,B]; selectedIndex becomes 2 without any highlight change.
	/// </summary>
	public void addButtons(GUIButton[] newButtons)
	{
		for(int i = 0; i < newButtons.Length; ++i)
		{
			menuButtons.Insert(1, newButtons[i]);
		}
		
		numOfButtons += newButtons.Length;		
		selectedIndex = 2;
	}
	
	/// <summary>
	/// Removes the same number of entries from index 1, undoing addButtons when the counts match.
	/// </summary>
	public void removeButtons(GUIButton[] newButtons)
	{
		for(int i = 0; i < newButtons.Length; ++i)
		{
			menuButtons.RemoveAt(1);
		}
		
		numOfButtons -= newButtons.Length;		
	}
}
