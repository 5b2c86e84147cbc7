/*
 * Pressing copies the toggle state into the music mute, then calls OnSuperMenuBack.
 */
using UnityEngine;

public class ToggleMusicButton : GUIButton
{
    public override void ApplyAction()
    {
        base.ApplyAction();

        AudioManager.Instance.MuteMusic = toggleState;

        OnSuperMenuBack();
    }
}
