/*
 * Shows a numbered sticker collectible, and hides it at start when the save data already marks
 * that sticker found. The first touch by the player adds its number to the level's sticker list,
 * hides the sprite, stops the glow and plays the collect effect, animation and sound.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class StickerPickUp : MonoBehaviour {

    public int stickerNumber;
    public AudioClip sound;
    private tk2dSprite sprite;
    private ParticleSystem glowEffect; 

	// Use this for initialization
	void Start () {
        sprite = GetComponent<tk2dSprite>();
        glowEffect = gameObject.GetComponentInChildren<ParticleSystem>();
        string spriteName = "Sticker_";
        // Pads single digits so sticker 7 uses the sprite "Sticker_07" while sticker 12 uses
        // "Sticker_12".
        if (stickerNumber < 10)
            spriteName += "0";
        sprite.SetSprite(spriteName + stickerNumber);

        //If this sticker has already been found then disable it.
        if(SaveManager.getSticker(stickerNumber))
        {
            glowEffect.Stop();
            gameObject.SetActive(false);
        }
	}

    void OnTriggerEnter(Collider other)
    {
        if(other.GetComponent<Player>() != null)
        {
            // The list check makes repeat touches do nothing; the object stays active with its
            // renderer off.
            if (!SaveManager.levelStickers.Contains(stickerNumber))
            {
                SaveManager.levelStickers.Add(stickerNumber);
                // Disable the renderer
                sprite.CachedRenderer.enabled = false;
                cameraEffectAdditions.Instance.showStickerEffect(transform.position);
                Debug.Log("Sticker collected");
                newStickerAnimation animation = (newStickerAnimation) Camera.main.gameObject.GetComponent(typeof(newStickerAnimation));
                // The new sticker animation only plays when the main camera carries that
                // component.
                if (animation != null)
                {
                    animation.animateNewSticker(stickerNumber);
                }

                if (glowEffect != null)
                {
                    glowEffect.Stop();
                }
                AudioManager.PlaySound(sound, transform.position);
            }
        }
    }
}
