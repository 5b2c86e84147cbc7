/*
 * Turns the assigned spawn point on, then a coroutine turns it off again after one second.
 */
using UnityEngine;
using System.Collections;

public class ATSpawnerTrigger : MonoBehaviour {

    public SpawnPoint _spawner;
	
	public void TriggerSpawner () {
        
        _spawner.on = true;
        StartCoroutine(WaitToEndSpawn());

	}
	
	IEnumerator WaitToEndSpawn() {
     yield return new WaitForSeconds(1);
    _spawner.on = false;
}
}
