/*
 * Lets the player cycle through Unity's quality level names with the horizontal axis while this
 * button is highlighted, and shows a localized label for the choice. OnStart loads the saved
 * index, Update steps it at most once per cooldown, and ChangeSetting wraps it and records it
 * under a temp_ key; no quality level is applied here.
 */
using UnityEngine;

public class GraphicQualityButton: GUIButton {

	private int index;
	private string[] qualityNames;
	private string prefString = "qualitySettingIndex";
	private bool highlighted = false;

	private float cooldown = 0.3f;
	private float cooldownTimer = 0.3f;

	public TMPro.TextMeshPro textBox;

	public override void OnStart () {
		base.OnStart ();
		qualityNames = QualitySettings.names;
		index = SteamPlayerPrefs.GetInt (prefString);
		if (index >= qualityNames.Length) {
			index = qualityNames.Length - 1;
			SteamPlayerPrefs.SetInt (prefString, index);
		}
		ChangeSetting ();
	}

	public override void SetHighlight () {
		base.SetHighlight ();
		highlighted = true;
	}

	public override void SetUnhighlight () {
		base.SetUnhighlight ();
		highlighted = false;
		// Resetting the cooldown here makes the first step after focus returns wait the full 0.3
		// s.
		cooldown = cooldownTimer;
	}

	public void Update() {
		if (highlighted) { 
			if (cooldown > 0) {
				cooldown -= Time.deltaTime;
			} else {

				if (Keys.GetAxis ("Horizontal") > 0) {
					index++;
					cooldown = cooldownTimer;
					ChangeSetting ();
				} else if (Keys.GetAxis ("Horizontal") < 0) {
					index--;
					cooldown = cooldownTimer;
					ChangeSetting ();
				}
			}
		}
	}

	private void ChangeSetting () {


		// Wraps both ways: stepping left from 0 gives the last level, and stepping right past the
		// last gives 0.
		if (index < 0) {
			index = qualityNames.Length - 1;
		}
		if (index >= qualityNames.Length) {
			index = 0;
		}

		// Labels are 1-based, so index 0 reads Menu/Quality01.
		textBox.text = I2.Loc.ScriptLocalization.Get ("Menu/Quality0" + (index + 1));
		SteamPlayerPrefs.SetInt ("temp_" + prefString, index);
	}
}
