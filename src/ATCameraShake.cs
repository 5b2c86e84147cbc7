/*
 * Shakes the camera through cameraEffectAdditions with inspector-set force and time, taking
 * rotation per call.
 */
using UnityEngine;

public class ATCameraShake : MonoBehaviour {

	public Vector2 shakeForce;
	public float shakeTime;

	
	public void ShakeCamera (float _rotationForce) {
        cameraEffectAdditions.Instance.shakeCamera(shakeForce, _rotationForce, shakeTime);
	}
}
