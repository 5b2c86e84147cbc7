using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class TriggerByFinalDespawn: Trigger
{
	// Similar to TriggerByDespawn, but instead of listening to the despawn trigger,
	// this trigger listens to the spawnpoint's final despawn event. The default behavior
	// for spawnpoints is to broadcast this event when everything that has ever been spawned
	// has despawned. This is useful for final checkpoints before level compete.
	// The touch happens after a delay once the required number of final despawns is reached.
	protected int numPointsTriggered;
	
	public List<SpawnPoint> spawnPoints = new List<SpawnPoint>();
	
	public int numPointsRequired = 1;
	
	public bool triggerRightAfterTheyDie;
	
	public float delay = 2;
	
	public override void OnStart()
	{
		base.OnStart();
		
		foreach (SpawnPoint sp in spawnPoints)
		{
			// Entries are not null-checked, so a null spawn point throws during OnStart.
			sp.OnFinalDespawn += FinalDespawnHandler;
			if (triggerRightAfterTheyDie){sp.useByFinalDespawnTrigger=true;}
		}
	}
		
	void FinalDespawnHandler()
	{
		if (isActive)
		{
			numPointsTriggered++;
			
			// The state is checked before the delayed Touch, so further final despawns during the
			// delay each start another coroutine and Touch again.
			if (numPointsTriggered >= numPointsRequired && state!=TriggerState.touching)
			{
				StartCoroutine(DelayTouched());
			}
		}
	}
	
	IEnumerator DelayTouched()
	{
		yield return new WaitForSeconds(delay);
		Touch();
	}
	
	public override void DoReset()
	{
		base.DoReset();
		// Coroutines already started by DelayTouched are not stopped here and can still Touch
		// after the reset.
		numPointsTriggered=0;
	}
}
