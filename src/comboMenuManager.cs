/*
 * Adds shortcuts to a MenuSelection: back or move-down first jumps the highlight to backButton, a
 * second back press activates it, and move-up from backButton returns to the first menu button.
 */
using UnityEngine;

public class comboMenuManager : MonoBehaviour {
	public GUIButton backButton;
	public MenuSelection selection;

	// Update is called once per frame
	void Update () {
		if(Keys.KeyDown(Keys.KeyEnum.back) || Keys.KeyDown(Keys.KeyEnum.moveDown)){
			if(selection.getSelectedButton != backButton){
				selection.UnhighlightExceptForButtonAndAnimate(backButton);
				return;
			}
			if(Keys.KeyDown(Keys.KeyEnum.back)){
				backButton.ApplyAction();
				return;
			}
		}
		if(selection.getSelectedButton == backButton && Keys.KeyDown(Keys.KeyEnum.moveUp))
			selection.UnhighlightExceptForButtonAndAnimate(selection.menuButtons[0]);
	}
}
