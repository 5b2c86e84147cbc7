/*
 * Spawns pickups over time after a trigger, with each PickupSpawn entry keeping its own timer and
 * count. TakeAction activates every entry. OnUpdate then calls SpawnPickup on active entries until
 * their count runs out, and deactivates them. OnStart must run first, because it gives each entry
 * the action's transform and fills its count. DoReset refills the counts without deactivating
 * entries.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PickupSpawn
{
	// Support for multiple pickups being spawned from same action
	public string 				pickupName					= string.Empty;
	public int					numToSpawn					= 1;
	public float				timeBetweenSpawns			= -1f;
	public Vector3				spawnLocation				= Vector3.zero;
	public float				spawnRadius					= 1f;
	public float				delay;
	public bool					useGravity					= true;
	public bool					isKinematic;

	[System.NonSerialized]
	public float				lastSpawnTime				= -1f;
	[System.NonSerialized]
	public Transform			actionTransform;
	[System.NonSerialized]
	public int					numLeft;

	protected float 			timeActivated				= -1f;
	protected bool				_isActive;
	/// <summary>
	/// Activating records the time from which delay is measured; deactivating sets it back to -1,
	/// which blocks spawning.
	/// </summary>
	public bool isActive
	{
		get
		{
			return _isActive;
		}

		set
		{
			_isActive	= value;

			if(value == true) timeActivated	= Time.time;
			else timeActivated	= -1f;
		}
	}

	public void	Reset()
	{
		numLeft				= numToSpawn;
	}

	public void SpawnPickup()
	{
		if(timeActivated >= 0f && Time.time - timeActivated >= delay)
		{
			// A negative numToSpawn means no limit; numLeft still counts down but is then ignored.
			if(numToSpawn < 0 || numLeft > 0)
			{
				// The first spawn is not throttled, and a negative timeBetweenSpawns allows one
				// spawn per call.
				if(lastSpawnTime < 0f || timeBetweenSpawns < 0f || Time.time - lastSpawnTime >= timeBetweenSpawns)
				{
					Vector3 newPos		= spawnLocation;
					Vector3 direction	= new Vector3(Random.insideUnitCircle.x, Random.insideUnitCircle.y, 0f).normalized;
					newPos				+= direction * Random.Range(0f, spawnRadius);
					// The random offset lies in the XY plane, within spawnRadius of spawnLocation,
					// in the action's local space; this step turns it into a world position.
					newPos				= actionTransform.localToWorldMatrix.MultiplyPoint3x4(newPos);

					Pickup p			= PickupManager.instance.AddPickupAt(pickupName, newPos);
					if(p != null && p.rigidbody != null)
					{
						p.rigidbody.velocity		= Vector3.zero;
						p.rigidbody.angularVelocity	= Vector3.zero;
						p.rigidbody.useGravity		= useGravity;
						p.rigidbody.isKinematic		= isKinematic;
					}
					
					numLeft--;

					lastSpawnTime					= Time.time;
				}
			}
		}
	}
}

public class PickupAction : Action {

	// List of pickup spawns
	public List<PickupSpawn>	pickupsSpawns				= new List<PickupSpawn>();

	public override void TakeAction(Trigger t)
	{
		base.TakeAction(t);

		for(int i = 0; i < pickupsSpawns.Count; ++i)
		{
			pickupsSpawns[i].isActive	= true;
		}
	}

	public override void OnStart ()
	{
		base.OnStart ();

		foreach(PickupSpawn ps in pickupsSpawns)
		{
			ps.actionTransform		= transform;
			ps.Reset();
		}
	}

	public override void DoReset()
	{
		base.DoReset();
	
		foreach(PickupSpawn ps in pickupsSpawns)
		{
			ps.Reset();
		}
	}


	public override void OnUpdate()
	{
		base.OnUpdate();

		// Spawn only if enough time has passed
		// Remember current time
		// Check to see if we should stop spawning (our num to spawn is 0)
		for(int i = 0; i < pickupsSpawns.Count; ++i)
		{
			// Example: with numToSpawn 3, delay 1, timeBetweenSpawns 0.5 and a trigger at t = 10,
			// spawns come at about 11, 11.5 and 12, and the next update deactivates the entry.
			if(pickupsSpawns[i].isActive)
			{
				if(pickupsSpawns[i].numToSpawn < 0 || pickupsSpawns[i].numLeft > 0)
				{	
					pickupsSpawns[i].SpawnPickup();
				}
				else
				{
					pickupsSpawns[i].isActive			= false;
				}
			}
		}
	}

	public override void OnGizmos()
	{
		base.OnGizmos();
		
		Gizmos.color = Color.red;

		for(int i = 0; i < pickupsSpawns.Count; ++i)
		{
			// Visualize spawn circle
			Gizmos.DrawWireSphere(transform.localToWorldMatrix.MultiplyPoint3x4(pickupsSpawns[i].spawnLocation), pickupsSpawns[i].spawnRadius);
		}
	}
}
