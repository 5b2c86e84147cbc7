/*
 * Resets all saved preferences and the SaveManager dictionary while keeping the Sound and Music
 * values.
 */
using UnityEngine;

public class DefaultControlButton : GUIButton {

    public DefaultControlButton()
    {
    }

	public override void ApplyAction()
	{
        AudioManager.PlaySound(clickSound, transform.position);

		base.ApplyAction();
        // Both values are read before DeleteAll wipes them and are written back afterwards; 1 is
        // used when none is stored.
        int vol = SteamPlayerPrefs.GetInt("Sound", 1);
        int musicVol = SteamPlayerPrefs.GetInt("Music", 1);
        SteamPlayerPrefs.DeleteAll();
        SaveManager.clearDictionary();
        SaveManager.init();

        SteamPlayerPrefs.SetInt("Sound", vol);
        SteamPlayerPrefs.SetInt("Music", musicVol);
        SteamPlayerPrefs.Save();

        OnSuperMenuBack();
	}
}
