/*
 * Applies saved display settings on start: a resolution from Screen.resolutions, a fullscreen
 * flag, a quality level and a 120 fps target.
 */
using UnityEngine;

public class GraphicsSetting : MonoBehaviour {
	
	void Start () 
	{
		Resolution[] allScreenRes = Screen.resolutions;
		// A missing window mode setting counts as fullscreen.
		bool isFullscreen = SteamPlayerPrefs.GetInt("windowMode", (int)WindowMode.FULLSCREEN) == (int)WindowMode.FULLSCREEN;
		// Defaults to the last listed resolution, and a saved index past the end is clamped to it;
		// for example, a saved 12 with 10 resolutions becomes 9.
		int screenResIndex = SteamPlayerPrefs.GetInt ("screenResIndex", allScreenRes.Length-1);
		if(screenResIndex >= allScreenRes.Length)
			screenResIndex = allScreenRes.Length-1;
		// Quality defaults to level 0; the true argument applies costly changes immediately.
		int qualitySettingIndex = SteamPlayerPrefs.GetInt ("qualitySettingIndex", 0);
		
		Screen.SetResolution(allScreenRes[screenResIndex].width, allScreenRes[screenResIndex].height, isFullscreen);
		QualitySettings.SetQualityLevel(qualitySettingIndex, true);
		
		Application.targetFrameRate = 120;
	}
}
