/*
 * Gives the camera-switch button a hover slide. On highlight it shifts one unit along its local x
 * axis, swaps its background sprite and shows bgHighlight. Unhighlight undoes all three.
 */
using UnityEngine;

public class ActivateCameraAnimationButton : ActivateCameraButton
{
    public GameObject bgHighlight;
    public GameObject bg;
    private tk2dSprite bgSprite;
    private Vector3 initialPosition;
    private Vector3 hoverPosition;

	public override void OnStart()
	{
		base.OnStart();
        // Translate defaults to local space, so the hover point is one unit along the button's own
        // right axis. Translating back restores the start position.
        initialPosition = transform.position;
        transform.Translate(Vector3.right);
        hoverPosition = transform.position;
        transform.Translate(Vector3.left);

        bgHighlight.SetActive(false);
        bgSprite = bg.GetComponent<tk2dSprite>();
	}

    public override void SetHighlight()
    {
        base.SetHighlight();
        transform.position = hoverPosition;
        // The name is resolved through the button's own sprite, not bgSprite, so the ID comes from
        // the button sprite's collection.
        bgSprite.spriteId = sprite.GetSpriteIdByName("buttonBG02");
        bgHighlight.SetActive(true);
    }

    public override void SetUnhighlight()
    {
        base.SetUnhighlight();
        transform.position = initialPosition;
        bgSprite.spriteId = sprite.GetSpriteIdByName("buttonBG01");
        bgHighlight.SetActive(false);
    }
}
