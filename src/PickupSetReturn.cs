/*
 * Pairs a pickup name with how many of it to spawn.
 */
using UnityEngine;

public struct PickupSetReturn
{
	public string pickupName;
	public int amountToSpawn;
}
