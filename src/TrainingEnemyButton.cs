/*
 * Lets the player switch the training attack mode with left and right input while this button is
 * highlighted. The choice is saved to the attackMode preference, where 1 means attack and a
 * missing value counts as 1.
 */
using UnityEngine;

public class TrainingEnemyButton : GUIButton
{
    bool attack;
    bool highlighted;

    public GameObject highlightOn;
	public GameObject highlightOff;

	public GameObject arrowLeft;
	public GameObject arrowRight;

    string prefString = "attackMode";

    public override void OnStart()
    {

        base.OnStart();
		attack = (SteamPlayerPrefs.GetInt(prefString, 1) == 1);
		highlightOn.SetActive(attack);
		highlightOff.SetActive(!attack);
    }

    public override void SetHighlight()
    {
        base.SetHighlight();
        highlighted = true;
    }

    public override void SetUnhighlight()
    {
        base.SetUnhighlight();
        highlighted = false;

        arrowLeft.SetActive(false);
        arrowRight.SetActive(false);
    }

    public void Update()
    {
        if (highlighted)
        {
            // Right past 0.8 turns attack off and left past −0.8 turns it on; the value is saved
            // every frame while highlighted, whether it changed or not.
            if (Keys.GetAxisPressed("Horizontal") > 0.8)
            {
                attack = false;
            }

            if (Keys.GetAxisPressed("Horizontal") < -0.8)
            {
                attack = true;
            }
            SteamPlayerPrefs.SetInt(prefString, attack ? 1 : 0);

			arrowLeft.SetActive(attack);
			arrowRight.SetActive(!attack);

			highlightOn.SetActive(attack);
			highlightOff.SetActive(!attack);
        }
    }
}
