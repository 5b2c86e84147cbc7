/*
 * Sprite text that shows the saved highest combo count once started.
 */
using UnityEngine;

public class ComboString : SpriteText
{
    public override void Start()
    {
        base.Start();

        text = SaveManager.getMaxCombo().ToString();
    }
}
