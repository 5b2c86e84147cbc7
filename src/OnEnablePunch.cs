/*
 * Each time the object is enabled it tweens its scale to punchStrength over time seconds; when
 * disabled, it cancels this object's tweens and restores the scale captured in Start.
 */
using UnityEngine;

public class OnEnablePunch : MonoBehaviour
{
	public Vector3 originalScale;
	public Vector3 punchStrength;
	public float time;
	
	// Use this for initialization
	void Start () {
		originalScale = transform.localScale;
	}
	
	void OnEnable()
	{
		LeanTween.scale(gameObject, punchStrength, time).setEase (LeanTweenType.easeInOutQuad);
	}
	

	void OnDisable()
	{
		LeanTween.cancel(gameObject);
		transform.localScale = originalScale;
	}
	
}
