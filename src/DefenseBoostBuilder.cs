/*
 * Combo perk that passes percentOfHitTakenOff to the player's defense boost while active and
 * switches the boost off with 0 when it finishes.
 */
using UnityEngine;

public class DefenseBoostBuilder : ComboBuilder {

	public int percentOfHitTakenOff = 50;
	
	public override void StartBuilder ()
	{
		base.StartBuilder ();
		Player.instance.DefenseBoost (percentOfHitTakenOff, true);
	}

	public override void FinishBuilder ()
	{
		base.FinishBuilder ();
		Player.instance.DefenseBoost (0, false);
	}
}
