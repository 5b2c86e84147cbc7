using UnityEngine;

/// <summary>
/// Picks the push direction for an attack; off is the last member, numbered 4.
/// </summary>
public enum AttackPushMode
{
	charFacing,
	towardFist,
	fistToTarget,
	towardVictim,
	off

}
