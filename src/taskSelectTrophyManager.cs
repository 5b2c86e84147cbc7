/*
 * Shows a level's bronze, silver and gold cookie icons on the level select screen. Start looks up
 * the sprite ids by name and lights every tier up to the trophy saved for the level, leaving the
 * higher tiers blank. Update hides all three icons while the level's button is inactive.
 */
using UnityEngine;

public class TaskSelectTrophyManager : MonoBehaviour {

	string bronzeCoinSpriteName = "CookieBronze";
	string silverCoinSpriteName = "CookieSilver";
	string goldCoinSpriteName =  "CookieGold";
	string lockedCoinSpriteName = "blankFrame";

	int bronzeCointSpriteID;
	int silverCoinSpriteID;
	int goldCoinSpriteID;
	int lockedCoinSpriteID;

	public tk2dSprite bronze;
	public tk2dSprite silver;
	public tk2dSprite gold;

	public LevelSelectButton levelSelectButton;
	public int level;

	// Use this for initialization
	void Start () {


		// All four ids are looked up through bronze, so silver and gold must use the same sprite
		// collection for these ids to match.
		bronzeCointSpriteID = bronze.GetSpriteIdByName (bronzeCoinSpriteName);
		silverCoinSpriteID = bronze.GetSpriteIdByName (silverCoinSpriteName);
		goldCoinSpriteID = bronze.GetSpriteIdByName (goldCoinSpriteName);
		lockedCoinSpriteID = bronze.GetSpriteIdByName (lockedCoinSpriteName);

		// If the button is inactive when Start runs, the sprites keep whatever ids they already
		// had.
		if (levelSelectButton.isActive) {
			if ((int)SaveManager.getTrophy (level) >= (int)SaveManager.Trophies.Gold) {
				gold.spriteId = goldCoinSpriteID;
				silver.spriteId = silverCoinSpriteID;
				bronze.spriteId = bronzeCointSpriteID;
			} else if ((int)SaveManager.getTrophy (level) >= (int)SaveManager.Trophies.Silver) {
				silver.spriteId = silverCoinSpriteID;
				bronze.spriteId = bronzeCointSpriteID;
				gold.spriteId = lockedCoinSpriteID;
			} else if ((int)SaveManager.getTrophy (level) >= (int)SaveManager.Trophies.Bronze) {
				bronze.spriteId = bronzeCointSpriteID;
				silver.spriteId = lockedCoinSpriteID;
				gold.spriteId = lockedCoinSpriteID;
			} else {
				bronze.spriteId = lockedCoinSpriteID;
				silver.spriteId = lockedCoinSpriteID;
				gold.spriteId = lockedCoinSpriteID;
			}
		}
	}

	void Update(){
		if (!levelSelectButton.isActive) {
			bronze.CachedRenderer.enabled = false;
			silver.CachedRenderer.enabled = false;
			gold.CachedRenderer.enabled = false;
		}
	}
}
