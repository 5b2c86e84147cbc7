/*
 * Shows a localized controls prompt on the main camera when triggered, using a one- or two-input
 * layout chosen by longInstructions.
 */
using UnityEngine;

public class PromptAction : Action {
	public bool				longInstructions;
	public string			preinstructions;
	public string			instructions;
	public string			instructions2;
	public string			inputName;
	public string			inputName2;
	public float			shownTime				= 20f;
	
	public override void TakeAction(Trigger t)
	{
		// Input names get a controller prefix from preferences, defaulting to Xbox and folding
		// XboxArcade into Xbox, so Jump becomes Xbox_Jump.
		string controllerType = SteamPlayerPrefs.GetString("ControllerType", "Xbox");
		if (controllerType == "XboxArcade") {
			controllerType = "Xbox";
		}

		controllerType += "_";

		if(longInstructions)
		{
			// A literal "+" in instructions is passed on without localization. The short form
			// below uses only inputName2.
			Camera.main.GetComponent<ControlsPromptForCamera>().ShowPrompt(I2.Loc.ScriptLocalization.Get(preinstructions), instructions == "+" ? "+" : I2.Loc.ScriptLocalization.Get(instructions), I2.Loc.ScriptLocalization.Get(instructions2), controllerType + inputName, controllerType + inputName2, shownTime);
		}
		else
		{
			Camera.main.GetComponent<ControlsPromptForCamera>().ShowPrompt(I2.Loc.ScriptLocalization.Get(preinstructions), I2.Loc.ScriptLocalization.Get(instructions), controllerType + inputName2, shownTime);
		}
	}
}
