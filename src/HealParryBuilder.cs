/*
 * Combo perk that gives the player's parry heal amountToHeal while active and turns it off with 0
 * when it finishes.
 */
using UnityEngine;

public class HealParryBuilder : ComboBuilder {

	public int amountToHeal = 10;
	
	public override void StartBuilder ()
	{
		base.StartBuilder ();
		Player.instance.HealParry (amountToHeal, true);
	}
	
	public override void FinishBuilder ()
	{
		base.FinishBuilder ();
		Player.instance.HealParry (0, false);
	}
}
