/*
 * Hides the controls prompt on the main camera when triggered.
 */
using UnityEngine;

public class PromptActionEnd : Action {

	public override void TakeAction(Trigger t)
	{
		Camera.main.GetComponent<ControlsPromptForCamera>().HideInput();
	}
}
