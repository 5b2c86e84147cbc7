/*
 * When triggered, sets each listed spawn point's on flag to isOn, but only if modifyOnStatus is
 * set.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnPointAction : Action {
	public bool					modifyOnStatus;
	public bool					isOn;

	public List<SpawnPoint>		spawns			= new List<SpawnPoint>();

	public override void TakeAction(Trigger t)
	{
		base.TakeAction(t);

		foreach(SpawnPoint sp in spawns)
		{
			if(modifyOnStatus)
			{
				sp.on			= isOn;
			}
		}
	}
}
