/*
 * Two combo perks that change the player's abilities. One applies the costAdd modifier and an
 * attack-speed multiplier of speedMod; the other applies attackCostAdd and a movement-speed
 * multiplier. On finishing, each one reapplies its cost modifier only when the matching player
 * flag is false.
 */
using UnityEngine;

public class DoubleDamageBuilder : ComboBuilder {
	public float speedMod = 1.5f;
	
	public override void StartBuilder ()
	{
		base.StartBuilder ();
		Player.instance.ModifyAbilities (AbilityModType.costAdd);
		Player.instance.ModifyAbilities (AbilityModType.attackSpeed, speedMod);
	}
	
	public override void FinishBuilder ()
	{
		base.FinishBuilder ();
		if(!Player.instance.doubleDamage){
			Player.instance.ModifyAbilities (AbilityModType.costAdd);
		}
	}
}

public class DoubleSpeedBuilder : ComboBuilder {
	public float speedMod = 1.5f;

	public override void StartBuilder ()
	{
		base.StartBuilder ();
		Player.instance.ModifyAbilities (AbilityModType.attackCostAdd);
		Player.instance.ModifyAbilities (AbilityModType.movementSpeed, speedMod);
	}

	public override void FinishBuilder ()
	{
		base.FinishBuilder ();
		if(!Player.instance.doubleSpeed){
			Player.instance.ModifyAbilities (AbilityModType.attackCostAdd);
		}
	}
}
