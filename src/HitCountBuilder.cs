/*
 * Combo perk that applies the consumeCost modifier and a hit count of hitCountValue on start, then
 * applies the consumeCost modifier again when it finishes.
 */
using UnityEngine;

public class HitCountBuilder : ComboBuilder {
	public int hitCountValue = 0;

	public override void StartBuilder ()
	{
		base.StartBuilder ();
		Player.instance.ModifyAbilities (AbilityModType.consumeCost);
		Player.instance.ModifyAbilities (AbilityModType.hitCount, hitCountValue);
	}

	public override void FinishBuilder ()
	{
		base.FinishBuilder ();
		Player.instance.ModifyAbilities (AbilityModType.consumeCost);
	}
}
