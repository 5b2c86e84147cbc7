/*
 * Combo perk that switches the player's automatic parry on while it is active and off when it
 * finishes.
 */
using UnityEngine;

public class AutoParryBuilder : ComboBuilder {

	public override void StartBuilder ()
	{
		base.StartBuilder ();
		Player.instance.autoParry = true;
	}

	public override void FinishBuilder ()
	{
		base.FinishBuilder ();
		Player.instance.autoParry = false;
	}
}
