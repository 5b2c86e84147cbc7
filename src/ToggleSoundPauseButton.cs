/*
 * Pause-menu sound toggle: toggleState starts as the stored sound mute flag, and each press writes
 * it back and picks the toggled or plain hover frame.
 */
using UnityEngine;

public class ToggleSoundPauseButton : GUIButton
{
    public override void OnStart()
    {
        toggleState = AudioManager.Instance.MuteSound;
        base.OnStart();
    }

    public override void ApplyAction()
    {
        base.ApplyAction();
        AudioManager.Instance.MuteSound = toggleState;

        if (toggleState)
        {
            sprite.spriteId = overFrameToggledID;
        }
        else
        {
            sprite.spriteId = overFrameID;
        }
    }
}
