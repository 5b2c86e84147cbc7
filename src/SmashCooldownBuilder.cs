/*
 * Combo perk that sets the player's power regeneration speed to amountToCooldown while active and
 * restores the player's default when it finishes.
 */
using UnityEngine;

public class SmashCooldownBuilder : ComboBuilder {

	public int amountToCooldown = 30;
	
	public override void StartBuilder ()
	{
		base.StartBuilder ();
		Player.instance.powerRegenSpeed = amountToCooldown;
	}
	
	public override void FinishBuilder ()
	{
		base.FinishBuilder ();
		Player.instance.powerRegenSpeed = Player.instance.defaultPowerRegenSpeed;
	}
}
