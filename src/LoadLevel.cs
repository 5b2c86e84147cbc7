/*
 * Keeps the first instance across scene loads and destroys any later duplicate.
 */
using UnityEngine;

public class LoadLevel : MonoBehaviour {

	public int levelToLoad;

	private static bool created = false;

	void Awake()
	{
		if (!created) {
			DontDestroyOnLoad(this.gameObject);
			created = true;
		} else {
			Destroy(gameObject);
		}
	}
	void Update () {
	}
	
}
