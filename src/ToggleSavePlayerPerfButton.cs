/*
 * One of a pair of choice buttons tied to an integer preference. It starts on when the stored
 * prefString value equals prefNumber, and clicking it shows it toggled and turns the paired
 * otherButton off.
 */
using UnityEngine;

public class ToggleSavePlayerPerfButton : GUIButton
{
    public string prefString;

    public int prefNumber;

    public ToggleSavePlayerPerfButton otherButton;

    public override void OnStart() {
        toggleState = (SteamPlayerPrefs.GetInt(prefString, 0) == prefNumber) ? true : false;
        base.OnStart();
    }

    public override void ApplyAction()
    {
        base.ApplyAction();
        // Writes to the temp_ prefixed key, not to prefString itself, which is the key OnStart
        // reads.
        SteamPlayerPrefs.SetInt("temp_" + prefString, prefNumber);
    }

    public override void SetClick()
    {
        if (!toggleState)
        {
            sprite.spriteId = upFrameToggledID;
            otherButton.toggleState = false;
            otherButton.sprite.spriteId = otherButton.standardFrameID;
        }
    }

	protected override void GUIInputStateUp()
	{
		SetClick();
	}
}
