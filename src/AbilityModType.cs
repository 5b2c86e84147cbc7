using UnityEngine;

/// <summary>
/// Values are distinct powers of two, so they can be OR-ed together, e.g. hitCount | attackSpeed is
/// 12.
/// </summary>
public enum AbilityModType
{
	none          = 0,
	defaults      = 1,
	movementSpeed = 2,
	hitCount      = 4,
	attackSpeed   = 8,
	// Masks, not flags: defaults with one flag undoes that flag's change (see Attack, Dash, Run).
	reset         = defaults,
	remove        = defaults | movementSpeed,
	resetToDefaults = defaults | movementSpeed,
	attackCostAdd = defaults | movementSpeed,
	cooldown      = defaults | movementSpeed,
	consumeCost   = defaults | hitCount,
	costAdd       = defaults | attackSpeed,
	comboAmount   = defaults | attackSpeed
}
