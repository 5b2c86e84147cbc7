/*
 * Slides the child named LevelTitle in from the left, holds it and slides it back out once any
 * fade is over; without that child the component disables itself.
 */
using UnityEngine;
using System.Collections;

public class levelNameAnimation : MonoBehaviour {

	Transform textTrans;
	Hashtable tweenSettings;
	// Use this for initialization
	void Start () {
		
		textTrans = transform.FindChild("LevelTitle");
		if(textTrans == null)
		{
			enabled = false;
			return;
		}else{
			textTrans.gameObject.SetActive(false);
			textTrans.localPosition = new Vector3(-18,textTrans.localPosition.y,textTrans.localPosition.z);
		
		}
		StartCoroutine(waitRoutine());
	}
	
	IEnumerator waitRoutine()
	{
		yield return new WaitForSeconds(0.2f);
		while(AutoFade.Fading)yield return new WaitForSeconds(0.1f);
		textTrans.gameObject.SetActive(true);
		LeanTween.moveLocalX(textTrans.gameObject,-3.5f,0.74f).setEase(LeanTweenType.easeOutExpo);
		// The slide-out starts 2.14 seconds after the 0.74-second slide-in begins, and the title
		// hides 0.7 seconds after that.
		yield return new WaitForSeconds(0.64f);
		yield return new WaitForSeconds(1.5f);
		LeanTween.moveLocalX(textTrans.gameObject,-18,0.5f).setEase(LeanTweenType.easeOutExpo);
		yield return new WaitForSeconds(0.7f);
		textTrans.gameObject.SetActive(false);
	}
}
