/*
 * Commits pending settings that menu controls store under temp_ keys in SteamPlayerPrefs. It
 * handles either window mode, resolution and quality, which are saved and applied at once, or the
 * language, which is saved and then made current if the localization manager has it.
 */
using UnityEngine;

public class ApplyButton : GUIButton
{
    public bool isLanguage;
    public mainMenuButtonAnimation[] brickButtons;

    /// <summary>
    /// Does not call base.ApplyAction, so there is no isActive check, click sound, toggle flip or
    /// return to a super menu.
    /// </summary>
    public override void ApplyAction()
    {
        if (!isLanguage)
        {
            Resolution[] resolutions = Screen.resolutions;

            bool setValFullscreen = SteamPlayerPrefs.GetInt("temp_windowMode", (int)WindowMode.FULLSCREEN) == (int)WindowMode.FULLSCREEN;
            // Defaults to the last resolution in the list. A stored index outside
            // Screen.resolutions falls back to the same default.
            int setValScreenIndex = SteamPlayerPrefs.GetInt("temp_screenResIndex", resolutions.Length - 1);
            if (setValScreenIndex < 0 || setValScreenIndex >= resolutions.Length)
                setValScreenIndex = resolutions.Length - 1;
            int setValQualityIndex = SteamPlayerPrefs.GetInt("temp_qualitySettingIndex", 0);

            SteamPlayerPrefs.SetInt("windowMode", setValFullscreen ? (int)WindowMode.FULLSCREEN : (int)WindowMode.WINDOWED);
            SteamPlayerPrefs.SetInt("screenResIndex", setValScreenIndex);
            SteamPlayerPrefs.SetInt("qualitySettingIndex", setValQualityIndex);

            Screen.SetResolution(resolutions[setValScreenIndex].width,
                                 resolutions[setValScreenIndex].height,
                                 setValFullscreen);

            // The second argument asks Unity to apply expensive changes, such as anti-aliasing,
            // immediately.
            QualitySettings.SetQualityLevel(setValQualityIndex, true);
        }
        else
        {
            string setValLanguage = SteamPlayerPrefs.GetString("temp_language", "English");
            SteamPlayerPrefs.SetString("language", setValLanguage);

            // The language pref is saved even when this check fails; in that case the current
            // language stays as it was.
            if(I2.Loc.LocalizationManager.HasLanguage(setValLanguage, true, true))
            {
                I2.Loc.LocalizationManager.CurrentLanguage = setValLanguage;
            }

            // Each listed brick button refreshes its text once the new language is in place.
            for(int i = 0; i < brickButtons.Length; i++)
            {
                brickButtons[i].updateLocalization();
            }
        }
    }
}
