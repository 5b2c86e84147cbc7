/*
 * Once AutoFade stops fading, asynchronously loads the scene index stored under levelToLoad,
 * defaulting to 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingLevel : MonoBehaviour {

	// Use this for initialization
	void Start()
	{
		StartCoroutine(LoadingComplete());
	}

	IEnumerator LoadingComplete()
	{
		yield return new WaitWhile(() => AutoFade.Fading);

		int level = SteamPlayerPrefs.GetInt("levelToLoad", 0);
		AsyncOperation async  = SceneManager.LoadSceneAsync(level);
		yield return async;
	}


}
