/*
 * Pressing sets the sound mute to the opposite of toggleState, then calls OnSuperMenuBack.
 */
using UnityEngine;

public class ToggleSoundButton : GUIButton
{
    public override void ApplyAction()
    {
        base.ApplyAction();

        AudioManager.Instance.MuteSound = !toggleState;

        OnSuperMenuBack();
    }
}
