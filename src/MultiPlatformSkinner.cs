/*
 * Picks which sprite a tk2d sprite shows from platform flags and a stored controller preference,
 * or hides it when no choice applies. Start falls back to the sprite on the same object and stops
 * with an error if there is none; UpdateSprite repeats the same selection later and relies on
 * Start having found a sprite. Of the four flags only isOnComputer is read, so with it unset the
 * sprite is hidden.
 */
using UnityEngine;

public class MultiPlatformSkinner : MonoBehaviour {

	public tk2dSprite targetSprite;
	public tk2dSpriteCollection targetSpriteCollection;

	public int xboxOneSpriteIndex = 0;
	public int PS4SpriteIndex = 0;
	public int vitaSpriteIndex = 0;
	public int computerSpriteIndex = 0;


	public bool isOnXboxOne = false;
	public bool isOnPs4 = false;
	public bool isOnVita = false;
	public bool isOnComputer = false;

	// Use this for initialization
	void Start () {

		// Just in case
		if (targetSprite == null) {
			targetSprite = GetComponent<tk2dSprite>();
		}

		// Log error
		if (targetSprite == null) {
			Debug.LogError("--- No target sprite available on object " + gameObject.name);
			return;
		}

		// -1 means no sprite and hides the renderer below.
		int desiredSpriteIndex = -1;

		if (isOnComputer) {
            // A stored controller type of "PS4" selects PS4SpriteIndex; any other value, or the
            // "Xbox" default when nothing is stored, selects computerSpriteIndex.
            if (SteamPlayerPrefs.GetString("ControllerType", "Xbox") == "PS4")
            {
				desiredSpriteIndex = PS4SpriteIndex;
			} else {
				desiredSpriteIndex = computerSpriteIndex;
			}
		} else {
			desiredSpriteIndex = -1;
		}

		// Now, show / set up
		if (desiredSpriteIndex == -1) {
			targetSprite.CachedRenderer.enabled = false;
		} else {
			targetSprite.SetSprite(desiredSpriteIndex);
			targetSprite.CachedRenderer.enabled = true;
		}

	}


	public void UpdateSprite() {

		int desiredSpriteIndex = -1;
		
		if (isOnComputer) {
            if (SteamPlayerPrefs.GetString("ControllerType", "Xbox") == "PS4")
            {
                desiredSpriteIndex = PS4SpriteIndex;
            }
            else
            {
				desiredSpriteIndex = computerSpriteIndex;
			}
		} else {
			desiredSpriteIndex = -1;
		}
		
		// Now, show / set up
		if (desiredSpriteIndex == -1) {
			targetSprite.CachedRenderer.enabled = false;
		} else {
			targetSprite.SetSprite(desiredSpriteIndex);
			targetSprite.CachedRenderer.enabled = true;
		}

	}


}
