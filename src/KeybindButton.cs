/*
 * Shows and rebinds the key for one action, on the keyboard or on a controller. resetDefault reads
 * the current binding from Keys.keyList into oldKey. ApplyAction arms capture, and OnGUI then
 * records the next key into newKey and passes it to KeybindManager. The save, reset and back
 * buttons' events decide whether newKey becomes oldKey or the display falls back to oldKey;
 * changedKey marks a captured key that has not yet been saved or discarded.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeybindButton : GUIButton
 {
    /// <summary>
    /// Maps controller button names to sprite names; setTextBox looks up every name it shows on a
    /// controller button here, so any other name makes the lookup throw.
    /// </summary>
    private Dictionary<string, string> inputSpriteMapping =
		new Dictionary<string, string>() {
			{ "A", "Xbox_Action1" },
			{ "B", "Xbox_Action4" },
			{ "X", "Xbox_Action2" },
			{ "Y", "Xbox_Action3" },
			{ "LB", "Xbox_Action5" },
			{ "RB", "Xbox_Action7" },
			{ "LT", "Xbox_Action6" },
			{ "RT", "Xbox_Action8" },
			{ "Cross", "PS4_Action1" },
			{ "Circle", "PS4_Action4" },
			{ "Square", "PS4_Action2" },
			{ "Triangle", "PS4_Action3" },
			{ "L1", "PS4_Action5" },
			{ "R1", "PS4_Action7" },
			{ "L2", "PS4_Action6" },
			{ "R2", "PS4_Action8" }
		};

	public bool changeActive = false;
	public controlType type;
	public enum controlType {Keyboard, Xbox};
    public Keys.KeyEnum action;

	private string newKey;
	private string oldKey;
	public bool isController;

	public TMPro.TextMeshPro textBox;
	public tk2dSprite spriteBox;
	public CustomKeybinds KeybindManager;
	public KeybindResetSaveButton saveButton;
	public KeybindResetSaveButton resetButton;

	public controlMenuMenuFlowManager backButton;

	private float lastTime = -1;

	private bool changedKey = false;

	public override void OnStart() {
		base.OnStart ();
		resetDefault ();
		if (saveButton != null) {
			saveButton.saveKey += new KeybindResetSaveButton.SaveKey (saveNewKey);
		}
		if (resetButton != null) {
			resetButton.resetDefault += new KeybindResetSaveButton.ResetDefault (resetDefault);
		}

		if (backButton != null) {
			backButton.resetDefault += new controlMenuMenuFlowManager.ResetDefault (resetOldKey);
		}
	}

	/// <summary>
	/// Entries are split on '_': the second part picks the device (Key for keyboard, Axis or Button
	/// for Xbox) and the third part is the key name; when several entries match, the last one wins.
	/// </summary>
	public void resetDefault() {
		List<string> keys = Keys.keyList [action];
		changedKey = false;
		foreach (string key in keys) {
			string[] args = key.Split ('_');
			string num = args [1];
			if ((num == "Key" && type == controlType.Keyboard) || ((num == "Axis" || num == "Button") && type == controlType.Xbox)) {
				oldKey = key.Split ('_') [2];
				setTextBox (oldKey);
			}
		}
	}

	private void resetOldKey() {
		setTextBox (oldKey);
		changedKey = false;
	}

	private void saveNewKey() {
		if (changedKey) {
			oldKey = newKey;
		}
		changedKey = false;
	}

	void OnGUI () {
		
		Event ev = Event.current;
		// Return is never captured as a binding.
		if (changeActive && type == controlType.Keyboard && ev.isKey && ev.keyCode != KeyCode.None && ev.keyCode != KeyCode.Return) {
			newKey = ev.keyCode.ToString ();
			// Arrow key names lose their 5-letter suffix: UpArrow has 7 characters, and 7 - 5 = 2
			// leaves Up.
			if (ev.keyCode == KeyCode.UpArrow || ev.keyCode == KeyCode.DownArrow || ev.keyCode == KeyCode.RightArrow || ev.keyCode == KeyCode.LeftArrow) {
				int stringLength = newKey.Length - 5;
				newKey = newKey.Substring (0, stringLength);
			}
			setTextBox (newKey);
			KeybindManager.setKey (type, action, newKey.ToLower ());
			changeActive = false;
			changedKey = true;
		} 
		// Controller input is polled only once 0.3 s have passed since ApplyAction armed capture.
		if (changeActive && type == controlType.Xbox && Time.time - lastTime > 0.3f) {
			newKey = KeybindManager.checkXboxKeys ();
			if (newKey != string.Empty) {
				newKey = newKey.Split ('_') [2];
				setTextBox (newKey);
				KeybindManager.setKey (type, action, newKey);
				changeActive = false;
				changedKey = true;
			}
		}
	}

	override protected void GUIInputStateExit() {
		base.GUIInputStateExit ();
		SetUnhighlight ();
	}

	override public void SetUnhighlight() {
		base.SetUnhighlight ();
		changeActive = false;
		// Leaving the button without a captured key restores the saved binding on screen, while a
		// captured but unsaved key stays shown.
		if (!changedKey) {
			setTextBox (oldKey);
		}
	}

	override public void ApplyAction() {
		if (!changeActive) {
			changeActive = true;
			textBox.text = I2.Loc.ScriptLocalization.Get ("Menu/Control_Enter");
			if (isController) {
				spriteBox.SetSprite ("blankFrame");
			}
			lastTime = Time.time;
		}
	}

	private void setTextBox(string text) {
		if (!isController) {
			textBox.text = text;				
		} else {
			textBox.text = string.Empty;
			spriteBox.SetSprite (inputSpriteMapping [text]);
		}
	}
}
