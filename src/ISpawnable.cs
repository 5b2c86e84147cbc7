/*
 * Contract for objects tied to a SpawnPoint that spawn, despawn and raise events for both.
 */
using UnityEngine;

public interface ISpawnable
{
	event SpawnEventDel OnSpawn;
	event SpawnEventDel OnDespawn;

	SpawnPoint spawnPoint { get; set; }

	void Spawn();
	void DeSpawn();
}
