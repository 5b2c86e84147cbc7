/*
 * Contract for objects with health that take hits and raise events for hits and health changes.
 */
using UnityEngine;

public interface IDamageable
{
	event HitEventDel OnHitTaken;
	event HealthChangedEventDel OnHealthChanged;

	int defaultHealth { get; }

	/// <summary>
	/// Health is settable from outside, separate from the read-only defaultHealth.
	/// </summary>
	int health { get; set; }
	HitInfo lastHit	{ get; }
	int hitsTaken { get; }

	void TakeHit(HitInfo info);

}
