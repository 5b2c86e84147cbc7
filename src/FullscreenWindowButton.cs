/*
 * Lets the player flip between fullscreen and windowed with the horizontal axis while the button
 * is highlighted. The choice goes only to temp_windowMode and the label; ApplyButton reads that
 * key when it commits settings.
 */
using UnityEngine;

public class FullscreenWindowButton : GUIButton
{
    private bool fullscreen;
    private bool highlighted;
    private float cooldown = 0.3f;
    private float cooldownTimer = 0.3f;
    public TMPro.TextMeshPro textBox;
    private string prefString = "windowMode";

    public override void OnStart()
    {
        base.OnStart();
        fullscreen = SteamPlayerPrefs.GetInt(prefString, (int)WindowMode.FULLSCREEN) == (int)WindowMode.FULLSCREEN;
        // Seeding the temp key from the saved mode means that applying without any change keeps
        // the current setting.
        SteamPlayerPrefs.SetInt("temp_" + prefString, fullscreen?(int)WindowMode.FULLSCREEN:(int)WindowMode.WINDOWED);
        textBox.text = fullscreen ? I2.Loc.ScriptLocalization.Get("Menu/Fullscreen") : I2.Loc.ScriptLocalization.Get("Menu/Windowed");
    }

    public override void SetHighlight()
    {
        base.SetHighlight();
        highlighted = true;
        // Each highlight restarts the delay, so input is ignored for 0.3 seconds before the first
        // flip.
        cooldown = cooldownTimer;
    }

    public override void SetUnhighlight()
    {
        base.SetUnhighlight();
        highlighted = false;
    }

    public void Update()
    {
        if(highlighted)
        {
            if (cooldown > 0)
            {
                cooldown -= Time.deltaTime;
            }
            else
            {
                // Any nonzero axis value, in either direction, flips the mode. Holding it flips
                // again each time the countdown runs out, e.g. flips at about 0.3, 0.6 and 0.9
                // seconds after highlighting.
                if (Keys.GetAxis("Horizontal") != 0)
                {
                    fullscreen = !fullscreen;
                    cooldown = cooldownTimer;
                    SteamPlayerPrefs.SetInt("temp_" + prefString, fullscreen?(int)WindowMode.FULLSCREEN:(int)WindowMode.WINDOWED);
                    textBox.text = fullscreen ? I2.Loc.ScriptLocalization.Get("Menu/Fullscreen") : I2.Loc.ScriptLocalization.Get("Menu/Windowed");
                }
            }
        }
    }
}
