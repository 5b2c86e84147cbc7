using UnityEngine;
using System.Collections.Generic;

public class TriggerByHealth: Trigger
{
	// Touching the trigger when a damageable object's health changes to a value within
	// the chosen range.
	// Main use: changing a boss dialog to the next stage when the health crosses a threshold.
	public List<Actor> triggeringDamageables = new List<Actor>();
	
	/// <summary>
	/// Inclusive [min, max]; a negative bound means unbounded on that side, e.g. {-1, 50} touches
	/// at any health up to 50.
	/// </summary>
	public int[] healthRange = new int[2];
	
	public override void OnStart()
	{
		base.OnStart();	
		foreach (Actor dmg in triggeringDamageables)
		{
			
			// Actors that are not IDamageable are silently skipped.
			if (dmg is IDamageable)
			{
				IDamageable hurtable = dmg as IDamageable;
				hurtable.OnHealthChanged += HealthChangedHandler;
			}
		}
	}
		
	void HealthChangedHandler(IDamageable obj)
	{
		if (isActive)
		{
			if (healthRange[0]<0 || obj.health >= healthRange[0])
			{
				if (healthRange[1]<0 || obj.health <= healthRange[1])
				{
					Touch();
				}
			}
		}
	}
}
