/*
 * Ends the game when a started combo finishes without being completed. Update waits for the
 * player's combo counter to exist, then subscribes ComboOff to its OnComboEnd event once, guarded
 * by added. ComboOff then sets the game-over-by-lives flag, zeroes health and lives, and clears
 * comboStarted.
 */
using UnityEngine;

public class DamageMeter : MonoBehaviour
{

    public int damagePointOfSmall;
    public int FinishSmall;
    public int damagePointOfMedium;
    public int FinishMedium;
    public int damagePointOfLarge;
    public int FinishLarge;
    public int goalDamagePoint;

	public whiteOverlayFlash whiteFlasher;
    public whiteOverlayFlash endWhiteFlash;

	public ParticleSystem endPartEffect;

	private bool added;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		if (Player.instance.comboCounter != null)
		{
			if (!this.added)
			{
				Player.instance.comboCounter.OnComboEnd += ComboOff;
				this.added = true;
			}
		}
	}

	public void ComboOff(ComboCounter sender) {
		if (!Player.instance.comboCounter.comboStarted) {
			return;
		}

		if (!Player.instance.comboCounter.comboCompleted) {
			Level.instance.isGameoverByLive = true;
			Player.instance.health = 0;
			Player.instance.lives = 0;
			Player.instance.comboCounter.comboStarted = false;
		}
	}
}
