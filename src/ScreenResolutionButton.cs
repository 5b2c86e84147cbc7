/*
 * Cycles through Screen.resolutions with the horizontal axis while highlighted, shows the choice
 * as width x height and stores its index under temp_screenResIndex. When no index is saved, it
 * defaults to the last resolution; a saved index beyond the list is clamped and saved back.
 */
using UnityEngine;

public class ScreenResolutionButton : GUIButton {

	private int index;
	private Resolution[] resolutions;
	private bool highlighted = false;

	private float cooldown = 0.3f;
	private float cooldownTimer = 0.3f;

    public TMPro.TextMeshPro textBox;

	private string prefString = "screenResIndex";


	public override void OnStart () {
		base.OnStart (); 
		resolutions = Screen.resolutions;
		index = SteamPlayerPrefs.GetInt (prefString, resolutions.Length - 1);
		if (index >= resolutions.Length) {
			index = resolutions.Length - 1;
			SteamPlayerPrefs.SetInt (prefString, index);
		}
		ChangeSetting ();
	}

	public override void SetHighlight () {
		base.SetHighlight ();
		highlighted = true;
		// Resetting the cooldown on highlight makes the first step wait 0.3 s after focus arrives.
		cooldown = cooldownTimer;
	}

	public override void SetUnhighlight () {
		base.SetUnhighlight ();
		highlighted = false;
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
					index = resolutions.Length - 1;
				}
				if (index >= resolutions.Length) {
					index = 0;
				}
			
				// An entry of 1920 by 1080 reads 1920x1080.
				textBox.text = resolutions[index].width.ToString () +"x"+ resolutions[index].height.ToString ();
				SteamPlayerPrefs.SetInt ("temp_" + prefString, index);
	}
}
