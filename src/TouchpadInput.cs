using UnityEngine;

/// <summary>
/// Drives Swipe: sets up its directions and reads the mouse for it each frame.
/// </summary>
public class TouchpadInput : MonoBehaviour {

	void Awake() {
		Swipe.Init();
	}

	void Update() {
		Swipe.OnUpdate();
	}
}
