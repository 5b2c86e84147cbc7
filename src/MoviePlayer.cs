/*
 * Plays a MovieTexture cutscene on this renderer with music and a sound. It loads loadLevelName
 * after movieLength seconds, or on any key after three seconds. A skip prompt pulses between three
 * and fifteen seconds. For any language other than English, localized subtitle lines from
 * cutSceneDialogs appear at their set times, each for three seconds.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using I2.Loc;
using UnityEngine.SceneManagement;

public class MoviePlayer : MonoBehaviour 
{
	public MovieTexture movieFile;
	public string loadLevelName;
	public AudioClip music;
	public AudioClip sound;
	
	public TextMeshPro skipText;
	public TextMeshPro dialog;

	/// <summary>
	/// A subtitle entry: the key suffix under "Cutscene/" and its time in seconds from the start.
	/// </summary>
	[System.Serializable]
	public class CutSceneDialog
	{
		public string dialog;
		public float time;
	}

	public CutSceneDialog[] cutSceneDialogs;

	public float movieLength;
	
	float timer;
	float fade;

	private Color defaultSkipColor;

	float dialogTimer;
	/// <summary>
	/// -1 means no subtitles; otherwise this is the next entry to show, and entries must be in
	/// ascending time order because only this index is checked.
	/// </summary>
	int dialogIndex = -1;
	
	void Start () 
	{
		Cursor.visible = false;

		if (cutSceneDialogs.Length > 0) {
			dialogIndex = 0;
		}

		if(skipText != null)
		{
			skipText.color = new Color(skipText.color.r, skipText.color.g, skipText.color.b, 0.0f);
			defaultSkipColor = skipText.color;
			// With a joystick connected, the prompt switches to a different localized text.
			if (Input.GetJoystickNames ().Length > 0) {
				skipText.text = ScriptLocalization.Get ("Menu/Cutscene02");
			}
		}

		GetComponent<Renderer>().material.mainTexture = movieFile;	
		movieFile.Play();
		timer = Time.time;
		AudioManager.PlayMusic(music);
		AudioManager.PlaySound(sound, transform);

		StartCoroutine (LoadScene ());
	}
	
	void Update () 
	{
		if(skipText != null && Time.time - timer > 3)
		{
			// The fade direction flips at 0 and 1, and alpha changes by 0.5 per second, so each
			// half of the pulse takes two seconds.
			if(skipText.color.a <= 0)
				fade = 0.5f;
			if(skipText.color.a >= 1)
				fade = -0.5f;
			
			defaultSkipColor.a += fade * Time.deltaTime;
			skipText.color = defaultSkipColor;
		}
		
		// After 15 s the prompt is hidden and the reference set to null, so both prompt blocks
		// stop.
		if(skipText != null && Time.time - timer > 15)
		{
			defaultSkipColor.a = 0;
			skipText.color = defaultSkipColor;
			skipText = null;
		}

		if (dialogIndex >= 0 && dialogIndex < cutSceneDialogs.Length) {
			// Example: entries at 2 s and 6 s show the first line at 2 s, hide it at 5 s, and show
			// the second at 6 s.
			if(LocalizationManager.CurrentLanguage != "English" && Time.time - timer >= cutSceneDialogs [dialogIndex].time) {
				dialog.gameObject.SetActive (true);
				dialog.text = ScriptLocalization.Get ("Cutscene/" + cutSceneDialogs [dialogIndex].dialog);
				dialogIndex++;
				dialogTimer = 3f;
			}
		}

		if (dialogTimer <= 0) {
			dialog.gameObject.SetActive (false);
		} else {
			dialogTimer -= Time.deltaTime;
		}
		
		// Skipping needs more than three seconds of playback.
		if(Input.anyKey && Time.time - timer > 3)
		{
			AudioManager.FadeOutMusic();
			AutoFade.Instance.transform.parent = null;
			SceneManager.LoadScene(loadLevelName);
		}
	}

	IEnumerator LoadScene()
	{
		yield return new WaitForSeconds (movieLength);
		AutoFade.Instance.transform.parent = null;
		SceneManager.LoadScene(loadLevelName);
	}
}
