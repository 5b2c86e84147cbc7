using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Unlike the subscription loop, numPointsTriggered counts events, so one spawn point despawning
/// several objects can reach numPointsRequired alone.
/// </summary>
public class TriggerByDespawn: Trigger
{
	// Touching the trigger when a certain number of spawn points have all
	// despawned their last objects.
	// A number of required touches is set (generally 1), and then a list of
	// spawn points is made. As any of the spawn points despawn what they spawned,
	// they send a despawn event. The count is incremented for each event. The trigger
	// is touched (only once) when the count is at least the number of required
	// despawns.
	protected int numPointsTriggered;
	
	public List<SpawnPoint> spawnPoints = new List<SpawnPoint>();
	
	private int counter;
	
	public int numPointsRequired = 1;
	
	public bool triggerRightAfterTheyDie;	// the spawnpoint delays despawn for everything it spawned so the objects are still alive.
									// this is true if we want to trigger now instead of waiting for them to despawn.
	
	public override void OnStart()
	{
		base.OnStart();
		
		foreach (SpawnPoint sp in spawnPoints)
		{
			// Null entries are logged and skipped so the remaining spawn points still subscribe.
			if (sp==null)
			{
				Debug.LogError(this + " has null spawnpoints.");
				continue;
			}
		
			counter++;
			sp.OnObjectDespawn += DespawnHandler;
			// Makes the spawn point raise its despawn event as soon as its objects die rather than
			// after the delayed despawn.
			if (triggerRightAfterTheyDie){sp.useByDespawnTrigger=true;}
		}
	}
		
	void DespawnHandler(GameObject go)
	{
		if (isActive)
		{
			numPointsTriggered++;
			// The state check stops repeated Touch calls while already touching; DoReset clears
			// the count for a new round.
			if (numPointsTriggered >= numPointsRequired && state!=TriggerState.touching)
			{
				Touch();
			}
		}
	}
	
	public override void DoReset()
	{
		base.DoReset();
		numPointsTriggered=0;
	}
}
