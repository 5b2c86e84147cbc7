/*
 * Persistent screen fader that tints a tk2d sprite in front of the main camera between black and
 * clear, and uses those fades to wrap scene loads and in-scene teleports. Static FadeIn and
 * FadeOut call StartFade, which sets fadeTime and fadeDir; Update then steps fadeTime by fadeSpeed
 * per second until it leaves the 0 to 1 range. LoadLevel waits for Fading to clear before loading,
 * and after each load WaitForCamera re-parents the sprite to the new camera and fades back in.
 * Fading also counts the FannyTransition's own fade and the black hold of FadeInLevel, so new
 * requests are dropped while any of them is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class AutoFade : MonoBehaviour
{
    /// <summary>
    /// Lazily found singleton; if none exists in the scene, a prefab named AutoFade is instantiated
    /// from Resources and its Awake assigns _instance.
    /// </summary>
    static AutoFade _instance;
    public static AutoFade Instance {
        get {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(AutoFade)) as AutoFade;
                if (_instance == null)
                {
                    Instantiate(Resources.Load("AutoFade", typeof(GameObject)));
                }
            }

            return _instance;
        }
    }

    bool _fading = false;

	bool black = false;
	public FannyTransition fannyScript = null;
    public tk2dSprite fadeSprite;
    float fadeSpeed = 0.5f;          // Speed the screen fades to and from black.
    int fadeDir;                          // The direction to fade: in = 1 or out = -1.
    float fadeTime;

    public static bool Fading {
        get { return (Instance._fading || Instance.fannyScript.fading || Instance.black); }
    }

	Vector3 newPosition;

    /// <summary>
    /// The first instance claims the singleton and survives scene loads; any later copy destroys
    /// its own GameObject.
    /// </summary>
    void Awake( ) {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
        } // end if-else
    } // end Awake

    /// <summary>
    /// fadeTime runs from 0 to 1 on a fade in (black to clear) and from 1 to 0 on a fade out; at
    /// speed 0.5 a fade takes about 2 seconds. The color is set before stepping, so the last frame
    /// drawn uses a value still inside the range.
    /// </summary>
    void Update( ) {

		if (_fading == false) return;

        fadeSprite.color = Color.Lerp(Color.black, Color.clear, fadeTime); // Set the defualt color of the screen overlay texture.

        fadeTime += fadeDir * fadeSpeed * Time.deltaTime; // Calculate the next color for the fading texture, based on the  fade  speed.

        if (fadeTime < 0 || fadeTime > 1)
        {
			_fading = false;
        }
    } // end Update

    void OnLevelWasLoaded(int level) {
		StartCoroutine (WaitForCamera (level));
	} // end OnLevelWasLoaded

	/// <summary>
	/// The main camera may not exist yet when the load message arrives, so this polls each frame
	/// before attaching the sprite to it.
	/// </summary>
	IEnumerator WaitForCamera(int level)
	{
		while (Camera.main == null) {yield return new WaitForEndOfFrame ();}
		 
		transform.parent = Camera.main.transform;
		transform.localPosition = new Vector3(0, 0, Camera.main.nearClipPlane + 1);

		// The Fanny transition is used for the fade in only when the transition is closed and the
		// scene index is not one of the listed ones.
		if (level != 4 && level != 40 && level != 41 && level != 42 && level != 43 && level != 44 && level != 45 && fannyScript.closed)
		{
			FadeIn (true);
		}
		else
		{
			FadeIn (false);
		} // end if-else

	} // end WaitForCamera

    void StartFade(int time, int dir) {

		if (Camera.main != null) {
			transform.parent = Camera.main.transform;
			transform.localPosition = new Vector3 (0, 0, Camera.main.nearClipPlane + 1);
		} // end if

		_fading = true;
		fadeTime = time;
		fadeDir = dir;
	} // end StartFade

    public static void FadeIn(bool fannyTransition) {

		if (fannyTransition) Instance.fannyScript.prepareForOpenAnimation ();
        Instance.StartFade(0, 1);
    } // end FadeIn

    public static void FadeOut(bool fannyTransition) {

		if (fannyTransition) Instance.fannyScript.startAnimation ();
        Instance.StartFade(1, -1);
    } // end FadeOut

    public static void FadeInLevel(float fadeDuration) {
		if (Fading)
			return;
		Instance.StartCoroutine(Instance.InFadeInLevel(fadeDuration, false));
    } // end FadeInLevel

	public static void FadeInLevel(float fadeDuration, Vector3 position) {
		if (Fading)
			return;
		Instance.newPosition = position;
		Instance.StartCoroutine(Instance.InFadeInLevel(fadeDuration, true));
	} // end FadeInLevel

    /// <summary>
    /// Fades to black, optionally moves the player to newPosition and centers the camera on it,
    /// holds black for fadeDuration seconds, then fades back in.
    /// </summary>
    IEnumerator InFadeInLevel(float fadeDuration, bool transition) { 
        FadeOut( false );
        while(_fading)
			yield return new WaitForEndOfFrame();

		// _fading is already false here, so black keeps Fading true during the hold and blocks
		// other requests.
		black = true;
		if (transition)
		{
			Player.instance.gameObject.transform.position = newPosition;
			Camera.main.transform.position = new Vector3(Player.instance.transform.position.x, Player.instance.transform.position.y, Camera.main.transform.position.z);
		}
		float t = 0;
		while(t < fadeDuration)
		{
			    t += Time.deltaTime;
	        yield return new WaitForEndOfFrame( );
		}

		black = false;

		FadeIn( false );
	} // end InFadeInLevel

    public static void LoadLevel(string levelName, bool fannyTransition) {
		if (Fading)
			return;
        Instance.StartCoroutine(Instance.InLoadLevel(levelName, fannyTransition));
    } // end LoadLevel

	public static void LoadLevel(int levelNumber, bool fannyTransition) {
		if (Fading)
			return;
		Instance.StartCoroutine(Instance.InLoadLevel(levelNumber, fannyTransition));
	} // end LoadLevel
	
    /// <summary>
    /// Waiting on Fading rather than _fading also covers the FannyTransition animation started by
    /// FadeOut.
    /// </summary>
    IEnumerator InLoadLevel(string levelName, bool fannyTransition) {
        FadeOut(fannyTransition);
        yield return new WaitWhile(()=>(Fading));

		// The fader is unparented from the camera before loading so it is not unloaded along with
		// the old scene's camera.
		transform.parent = null;
		SceneManager.LoadScene(levelName);
    } // end InLoadLevel

	IEnumerator InLoadLevel(int levelNumber, bool fannyTransition) { 
		FadeOut (fannyTransition);
		yield return new WaitWhile (() => Fading);

		transform.parent = null;

		SceneManager.LoadScene(levelNumber);
	} // end InLoadLevel


} // end AutoFade
