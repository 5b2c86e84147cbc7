/*
 * Pressing this button shows the combo list through the pause menu's manager.
 */
using UnityEngine;

public class PauseComboButton : GUIButton {

	public moveListPauseMenu pauseManager;

	public override void ApplyAction() {
		base.ApplyAction ();
		pauseManager.showCombo ();
	}
}
