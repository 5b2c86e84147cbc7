/*
 * Acts as the reset button or the save button of the keybind menu, or as both, and notifies
 * subscribed KeybindButtons through its events. Reset restores the defaults in KeybindManager
 * before it raises resetDefault. Save writes the keys to file and raises saveKey only when
 * checkDuplicateKey finds no clash; otherwise it shows the error text.
 */
using UnityEngine;

public class KeybindResetSaveButton : GUIButton {
	public bool resetButton;
	public bool saveButton;

	public TMPro.TextMeshPro controller;

	public delegate void ResetDefault();
	public event ResetDefault resetDefault;
	public CustomKeybinds KeybindManager;

	public delegate void SaveKey();
	public event SaveKey saveKey;

	public TMPro.TextMeshPro error;

	public override void Awake() {
		if (controller != null) {
			string controllerType = SteamPlayerPrefs.GetString ("ControllerType", "Xbox");
			controller.text = I2.Loc.ScriptLocalization.Get ("Menu/" + controllerType);
		}
		if (error != null) {
			error.gameObject.SetActive (false);
		}
	}

	public override void ApplyAction() {
		if (resetButton) {
			KeybindManager.resetToDefaultKeys ();

			if (resetDefault != null) {
				resetDefault ();
			}
		}
		// When both flags are set, this runs after the reset branch.
		if (saveButton) {
			
			if (!KeybindManager.checkDuplicateKey ()) {
				error.gameObject.SetActive (false);
				KeybindManager.saveKeysToFile ();

				if (saveKey != null) {
					saveKey ();
				}
			} else {
				error.gameObject.SetActive (true);
			}
		}
		base.ApplyAction ();
	}

	public override void SetUnhighlight() {
		base.SetUnhighlight ();
		if (error != null) {
			error.gameObject.SetActive (false);
		}
	}
}
