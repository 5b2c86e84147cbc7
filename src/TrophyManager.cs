/*
 * Runs the level results screen. Start saves the highest trophy tier the score reaches, shows how
 * many of the level's stickers are owned, and checks whether the platinum achievement is earned.
 * animateTrophies then waits for StatsManager and the screen fade, pops one coin per reached tier,
 * and reveals the trophy with sound and particles. At the end it re-enables the menu. A back or
 * accept press in Update sets willStop; the coroutine checks that flag at its waits and calls
 * SkipAnimation, which jumps straight to the final layout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class TrophyManager : MonoBehaviour {

	public string bronzeCoinSpriteName;
	public string silverCoinSpriteName;
	public string goldCoinSpriteName;
	public string lockedCoinSpriteName;

	public string bronzeTrophyName;
	public string silverTrophyName;
	public string goldTrophyName;

	public tk2dSprite bronze;
	public tk2dSprite silver;
	public tk2dSprite gold;
	public tk2dSprite trophy;
	public StatsManager statsManager;
	public MenuSelection menuSelection;
	public TextMeshPro stickers;

	public float timeBetweenTrophy = 0.3f;

	int level;

	public Color goldTrophyColor;
	public Color silverTrophyColor;
	public Color bronzeTrophyColor;

	public AudioClip stepOneSound;
	public AudioClip stepThreeSound;
	public AudioClip trophySound;

	Hashtable stepOne;
	Hashtable stepTwo;
	Hashtable stepThree;

	ParticleSystem trophyParticle;

	Vector3 bagSize;

	/// <summary>
	/// isAnimating gates the remaining animation steps and is cleared by SkipAnimation; willStop is
	/// set once by Update.
	/// </summary>
	bool isAnimating=false;
	bool willStop=false;

	// Use this for initialization
	void Start () {
		bagSize = new Vector3(1.27f, 1.27f, 1f);
		trophyParticle = trophy.gameObject.GetComponentInChildren<ParticleSystem> ();
		if (statsManager != null) {
			statsManager.SetUpScore ();
		
			level = Level.currentLevelNum;
			// Only the highest tier reached is written; a score below bronze writes nothing.
			if (SaveManager.getScore () >= Level.goldScore) {
				SaveManager.setTrophy (level, SaveManager.Trophies.Gold);
			} else if (SaveManager.getScore () >= Level.silverScore) {
				SaveManager.setTrophy (level, SaveManager.Trophies.Silver);
			} else if (SaveManager.getScore () >= Level.bronzeScore) {
				SaveManager.setTrophy (level, SaveManager.Trophies.Bronze);
			}

			int stickerAmount = 0;
			foreach (int stickerIN in Level.stickerList) {
				if (SaveManager.getSticker (stickerIN))
					stickerAmount++;
			}
			// For example, owning 2 of the level's 3 stickers shows "2/3".
			stickers.text = stickerAmount + "/" + Level.stickerList.Count;
		}
		// Checks levels 11 to 27 except 23, which is 16 levels. It stops at the first level below
		// Gold, so the achievement unlocks only when the loop reaches 27 with all of them at Gold.
		for (int i = 11; i <= 27; i++) {
			if (i == 23) continue;
			
			if ((int)SaveManager.getTrophy (i) < (int)SaveManager.Trophies.Gold)
				break;
			
			if (i == 27)
				SteamManager.StatsAndAchievements.UnlockAchievement ("ACH_PLATINUM");
		}
		StartCoroutine (animateTrophies ());
	}

	IEnumerator animateTrophies(){
		isAnimating = true;
		// The menu stays disabled until the end of this coroutine, so the player cannot leave
		// mid-animation.
		menuSelection.enabled = false;

		//turn everything off first
		gold.SetSprite (lockedCoinSpriteName);
		silver.SetSprite (lockedCoinSpriteName);
		bronze.SetSprite (lockedCoinSpriteName);
		trophy.SetSprite("blankFrame");
		trophy.transform.localPosition = new Vector3(trophy.transform.localPosition.x, trophy.transform.localPosition.y, 1);

		// Each wait polls every timeBetweenTrophy seconds.
		while(!StatsManager.initialized){//waiting for statsmanager update
			if(willStop){
				SkipAnimation();
				break;
			}
			yield return new WaitForSeconds(timeBetweenTrophy);
		}
		while(statsManager != null && !statsManager.isDone()){
			if(willStop){
				SkipAnimation();
				break;
			}
			yield return new WaitForSeconds(timeBetweenTrophy);
		}
		// SkipAnimation clears isAnimating, which also ends this loop.
		while(AutoFade.Fading && isAnimating){
			if(willStop){
				SkipAnimation();
				StopCoroutine("animateTrophies");
			}
			yield return new WaitForSeconds(timeBetweenTrophy);
		}
		// Each coin finishes before the next one starts; once a skip has happened, isAnimating is
		// false and the coins are left as SkipAnimation set them.
		if(isAnimating && SaveManager.getScore () >= Level.bronzeScore){
			yield return StartCoroutine (animateCookies (Level.bronzeScore, bronze, bronzeCoinSpriteName));
		}
		if(isAnimating && SaveManager.getScore () >= Level.silverScore){
			yield return StartCoroutine (animateCookies (Level.silverScore, silver, silverCoinSpriteName));
		}
		if(isAnimating && SaveManager.getScore () >= Level.goldScore){
			yield return StartCoroutine (animateCookies (Level.goldScore, gold, goldCoinSpriteName));
		}

		//next show the trophy
		if (SaveManager.getScore () >= Level.goldScore) {
			trophy.SetSprite(goldTrophyName);
			trophyParticle.startColor = goldTrophyColor;
		} else if (SaveManager.getScore () >= Level.silverScore) {
			trophy.SetSprite(silverTrophyName);
			trophyParticle.startColor = silverTrophyColor;
		} else if (SaveManager.getScore () >= Level.bronzeScore) {
			trophy.SetSprite(bronzeTrophyName);
			trophyParticle.startColor = bronzeTrophyColor;
		}
		if (SaveManager.getScore () >= Level.bronzeScore) {
			AudioManager.PlaySound(trophySound,transform.position);
			trophyParticle.Play ();
		}

		// Moves the trophy from z 1 to -1, the same depth SkipAnimation uses.
		if(isAnimating)
			trophy.transform.localPosition = new Vector3(trophy.transform.localPosition.x, trophy.transform.localPosition.y, -1);

		//animate the trophy
		if(isAnimating)
			LeanTween.scale (trophy.gameObject, bagSize, 0.14f).setEase(LeanTweenType.easeOutQuint);
		yield return new WaitForSeconds (0.14f);

		if(willStop){
			SkipAnimation();
			StopCoroutine("animateTrophies");
		}

		if(isAnimating)
			trophy.transform.localRotation = Quaternion.Euler (0f, 0f, Random.Range (0f, 6f));//start the trophy 5 degress off so it can shake
		if(isAnimating)
			LeanTween.rotateZ (trophy.gameObject, 0f, 0.4f).setEase(LeanTweenType.punch);//shake back and forth

		//and finally let the player menu THIS IS IMPORTANT SO THE PLAYER IS NOT STUCK IN THE COIN MENU
		menuSelection.enabled=true;
		menuSelection.leftRightKeys = true;
		isAnimating = false;
	}

	/// <summary>
	/// Produces the finished state directly: each reached tier's coin gets its tweens cancelled,
	/// scale 1 and its sprite, and the trophy is set to the front depth at full size.
	/// </summary>
	void SkipAnimation(){
		Debug.Log("Skipped");
		isAnimating=false;
		if (statsManager != null)
			statsManager.Skip();
		Vector3 scale = new Vector3(1f, 1f, 1f);
		if(SaveManager.getScore () >= Level.bronzeScore){
			LeanTween.cancel (bronze.gameObject);
			bronze.gameObject.transform.localScale = scale;
			bronze.SetSprite(bronzeCoinSpriteName);
		}
		if(SaveManager.getScore () >= Level.silverScore){
			LeanTween.cancel (silver.gameObject);
			silver.gameObject.transform.localScale = scale;
			silver.SetSprite(silverCoinSpriteName);
		}
		if(SaveManager.getScore () >= Level.goldScore){
			LeanTween.cancel (gold.gameObject);
			gold.gameObject.transform.localScale = scale;
			gold.SetSprite(goldCoinSpriteName);
        }
        trophy.transform.localPosition = new Vector3(trophy.transform.localPosition.x, trophy.transform.localPosition.y, -1);
        trophy.gameObject.transform.localScale = bagSize;
	}

	/// <summary>
	/// Grows the coin to 1.6x over 0.1s, returns it to 1x over 0.05s, then starts a 0.4s punch
	/// toward 0.3x with particles. At 0.2s the punch is cancelled and the scale reset to 1, so one
	/// coin takes 0.35s.
	/// </summary>
	IEnumerator animateCookies(int levelScore, tk2dSprite cookieSprite, string cookieSpriteName){
		if (SaveManager.getScore () >= levelScore) {
			Vector3 coinSize = new Vector3(1f, 1f, 1f);
			cookieSprite.SetSprite(cookieSpriteName);
			LeanTween.scale (cookieSprite.gameObject, coinSize * 1.6f, 0.1f).setEase(LeanTweenType.easeOutQuint);
			AudioManager.PlaySound(stepOneSound, transform.position);
			yield return new WaitForSeconds (0.1f);
			LeanTween.scale (cookieSprite.gameObject, coinSize, 0.05f).setEase(LeanTweenType.linear);
			yield return new WaitForSeconds (0.05f);
			LeanTween.scale (cookieSprite.gameObject, coinSize * 0.3f, 0.4f).setEase(LeanTweenType.punch);
			AudioManager.PlaySound(stepThreeSound, transform.position);
			cookieSprite.GetComponentInChildren<ParticleSystem>().Play();
			yield return new WaitForSeconds (0.2f);

			LeanTween.cancel(cookieSprite.gameObject);
			if (cookieSprite.transform.localScale != coinSize)
				cookieSprite.transform.localScale = coinSize;
		}
	}

	// Update is called once per frame
	void Update () {
		// The skip is armed only once, and never during a screen fade.
		if (!willStop && !AutoFade.Fading) {
			if (Keys.KeyDown (Keys.KeyEnum.back) || Keys.KeyDown(Keys.KeyEnum.accept)) {
				willStop=true;
				if (statsManager != null) {
					statsManager.isSkipping = true;
					statsManager.Skip();
				}
			}
		}
	}
}
