using UnityEngine;
using System.Collections.Generic;

public class TriggerBySpawn: Trigger
{
	// Touching the trigger whenever a spawn point spawns an object. Also contains
	// a spawning delay. As soon as the spawnPoint signals a spawn, the countdown handler starts and it is not
	// reset by subsequent spawns. Therefore, only the first spawn after a reset will trigger
	// this trigger.
	// Can contain multiple spawnpoints. Fires as soon as any one of the spawnpoints fires at all.
	protected float spawnTime = -1;
	public float delay;
	
	public List<SpawnPoint> spawnPoints = new List<SpawnPoint>();

	public override void OnStart()
	{
		base.OnStart();

		foreach(SpawnPoint sp in spawnPoints)
		{
			if (sp==null)
			{
				Debug.LogError(this+" has a null spawn point");
				continue;
			}
		
			sp.OnObjectSpawn += ObjectSpawnHandler;
		}
		
		
	}
	
	public override void Update()
	{
		base.Update();
		
		// spawnTime -1 means no countdown pending; it is armed by a spawn and cleared after the
		// Touch.
		if (isActive && spawnTime>=0)
		{
			if (Time.time - spawnTime >= delay)
			{
				Touch();
				spawnTime = -1;
			}
		}
	}
	
	void ObjectSpawnHandler(GameObject go)
	{
		// Later spawns are ignored while touching, and a spawn during a pending countdown does not
		// restart it; the first time and instigator are kept.
		if (isActive && state!=TriggerState.touching && spawnTime<0)
		{
			_instigator = go;
			spawnTime = Time.time;
		}
	}
}
