using UnityEngine;

public class optionCameraAnim : MonoBehaviour {

	private Camera 		camera;
	private bool		wasOpened;
	public Transform	menuObject;

	// Use this for initialization
	void Start () {
		camera = GetComponent<Camera>();
	}
	
	// Update is called once per frame
	void Update () {
		// The punch plays once per enable; clearing wasOpened on disable lets the next opening
		// replay it.
		if (!wasOpened && camera.enabled) {
			LeanTween.moveLocalX ( menuObject.gameObject, 1f,  .5f).setEase (LeanTweenType.punch);
			wasOpened = true;
		}

		if (wasOpened && !camera.enabled) {
			wasOpened = false;
		}
	}
}
