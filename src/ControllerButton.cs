/*
 * Selects a controller type. It relabels the shared text, saves the type under ControllerType,
 * then has the keybind manager, every listed KeybindButton and every control tip refresh.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControllerButton : GUIButton
{
    public CustomKeybinds keybindManager;
    public List<KeybindButton> controllerButtons;
    public string controllerType;
    public TMPro.TextMeshPro text;
    public MultiPlatformSkinner[] controlTip;

    private string prefString = "ControllerType";

	public override void ApplyAction()
	{
		base.ApplyAction();
        // The label key is built from the type, so a type of Keyboard reads the entry
        // Menu/Keyboard.
        text.text = I2.Loc.ScriptLocalization.Get("Menu/"+controllerType);
        SteamPlayerPrefs.SetString(prefString, controllerType);
        keybindManager.updateCustomKeys();
        foreach (KeybindButton button in controllerButtons)
        {
            button.resetDefault();
        }
        foreach (MultiPlatformSkinner tip in controlTip)
        {
            tip.UpdateSprite();
        }
	}
}
