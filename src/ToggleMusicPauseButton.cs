/*
 * Pause-menu music toggle: OnStart loads the current mute flag into toggleState before base setup,
 * and each press stores it back and shows the toggled or plain hover frame.
 */
using UnityEngine;

public class ToggleMusicPauseButton : GUIButton
{
    public override void OnStart()
    {
        toggleState = AudioManager.Instance.MuteMusic;

        base.OnStart();
    }

    public override void ApplyAction()
    {
        base.ApplyAction();

        AudioManager.Instance.MuteMusic = toggleState;

        if (toggleState)
        {
            sprite.spriteId = overFrameToggledID;
        }
        else {
            sprite.spriteId = overFrameID;
        }
    }
}
