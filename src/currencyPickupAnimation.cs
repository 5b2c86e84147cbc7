/*
 * Bumps the currency bar and text whenever Player.currency differs from the last value seen,
 * beginning from the saved coin count. Each change cancels running tweens and restores the bar
 * position and text scale first, so quick changes restart from one pose instead of stacking.
 */
using UnityEngine;
using System.Collections;

public class currencyPickupAnimation : MonoBehaviour {
	
	public GameObject currencyBar;
	public GameObject currencyTextMesh;
	private int usedCurrency;
	private Hashtable animSetting;
	
	// Use this for initialization
	void Start () {
		usedCurrency = SaveManager.getCoins();
	}

	// Update is called once per frame
	void Update () {
		if(usedCurrency != Player.currency){
			LeanTween.cancel(currencyTextMesh);
			LeanTween.cancel(currencyBar);
			currencyBar.transform.localPosition = new Vector3(-0.8f ,0, currencyBar.transform.localPosition.z);
			currencyTextMesh.transform.localScale = new Vector3(1f, 1f, 1 );
			
			usedCurrency = Player.currency;
			LeanTween.moveLocalY(currencyBar, 0.04f, 0.3f).setEase(LeanTweenType.punch);
			LeanTween.scale(currencyTextMesh,new Vector2(-0.3f, 0.2f), 0.3f).setEase(LeanTweenType.punch);
			
		}
		
	}
}
