using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Pools one cloud per prefab at the spawner's position. Every 2 to 5 seconds a coroutine takes a
/// random idle cloud, gives it a speed from 1 to 2.5 and a height offset from -2 to 2, and sends it
/// off. Each cloud returns itself through recycleCloud.
/// </summary>
public class newMapCloudSpawner : MonoBehaviour
{
  public GameObject[] cloudPrefab;
  private Vector3 cloudStartPos;
  public Vector3 cloudEndPos;
  private List<newMapCloud> usableClouds = new List<newMapCloud>();

  private void Start ()
  {
    this.cloudStartPos = this.transform.position;
    this.createClouds();
    this.StartCoroutine(this.cloudSpawner());
  }

  private void createClouds ()
  {
    for (int index = 0; index < this.cloudPrefab.Length; ++index)
    {
      GameObject gameObject = (GameObject) Object.Instantiate((Object) this.cloudPrefab[index], this.cloudStartPos, Quaternion.identity);
      this.usableClouds.Add(gameObject.GetComponent<newMapCloud>());
      gameObject.GetComponent<newMapCloud>().spawner = this;
    }
  }

  public void recycleCloud (newMapCloud _cloud)
  {
    this.usableClouds.Add(_cloud);
    _cloud.transform.position = this.cloudStartPos;
  }

  private void spawnNewCloud ()
  {
    // The range -0.49 to count-0.51, rounded, gives indices 0 to count-1. With 3 clouds, -0.49 to
    // 2.49 rounds to 0, 1 or 2.
    newMapCloud cloud = this.usableClouds[Mathf.RoundToInt(Random.Range(-0.49f, (float) (this.usableClouds.Count - 0.509999990463257)))];
    // Removes the chosen cloud from the pool so it cannot be picked again until it is recycled.
    this.usableClouds.Remove(cloud);
    cloud.speed = Random.Range(1f, 2.5f);
    cloud.transform.position = new Vector3(this.cloudStartPos.x, this.cloudStartPos.y + Random.Range(-2f, 2f), this.cloudStartPos.z);
    cloud.startCloud(cloud.transform.position.y);
  }

  private IEnumerator cloudSpawner()
  {
    while (Application.isPlaying)
    {
      // With every cloud in flight, this tick spawns nothing and only waits again.
      if (this.usableClouds.Count > 0)
        this.spawnNewCloud();
      yield return new WaitForSeconds(Random.Range(2f, 5f));
    }
  }
}
