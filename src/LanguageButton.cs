/*
 * Cycles through an inspector-set list of languages with the horizontal axis while highlighted. It
 * shows each entry's display text in that entry's own font and stores its language under
 * temp_language. OnStart starts on the entry that matches LocalizationManager.CurrentLanguage.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using I2.Loc;

public class LanguageButton : GUIButton {

	[Serializable]
	public class LanguageSet {
		public string language;
		public string displayText;
		public TMPro.TMP_FontAsset font;
	}
	private int index;
	public List<LanguageSet> languageList;
	private bool highlighted = false;

	private float cooldown = 0.3f;
	private float cooldownTimer = 0.3f;

	public TMPro.TextMeshPro textBox;

	private string prefString = "language";

	public override void OnStart () {
		base.OnStart ();
		string curLanguage = LocalizationManager.CurrentLanguage;
		index = 0;
		// If no entry matches, the loop leaves index at Count and ChangeSetting is not called, so
		// the label stays as it was; the first step then wraps to entry 0 or lands on the last
		// entry.
		while (index < languageList.Count) {
			if (languageList [index].language == curLanguage) {
				ChangeSetting ();
				break;
			}
			index++;
		}
	}

	public override void SetHighlight () {
		base.SetHighlight ();
		highlighted = true;
	}

	public override void SetUnhighlight () {
		base.SetUnhighlight ();
		highlighted = false;
		// Resetting the cooldown makes the first step after focus returns wait 0.3 s.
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


		if (index < 0) {
			index = languageList.Count - 1;
		}
		if (index >= languageList.Count) {
			index = 0;
		}

		textBox.font = languageList [index].font;
		textBox.text = languageList [index].displayText;
		SteamPlayerPrefs.SetString ("temp_" + prefString, languageList [index].language);
	}
}
