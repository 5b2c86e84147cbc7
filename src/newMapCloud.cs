/*
 * Moves a cloud at speed units per second toward the spawner's end point at its own height. Within
 * 1 unit on x, it stops and returns itself to the spawner's pool. A speed of 0 leaves it idle.
 */
using UnityEngine;


public class newMapCloud : MonoBehaviour
{
  public float speed;
  public newMapCloudSpawner spawner;
  private Vector3 endPos;

  /// <summary>
  /// Keeps the spawner's end x and z and replaces y, so the cloud travels horizontally.
  /// </summary>
  public void startCloud (float _yPos)
  {
    this.endPos = this.spawner.cloudEndPos;
    this.endPos.y = _yPos;
  }

  private void Update ()
  {
    if (this.speed <= 0f)
      return;
    this.transform.position = Vector3.MoveTowards(this.transform.position, this.endPos, this.speed * Time.deltaTime);
    if (Mathf.Abs(this.endPos.x - this.transform.position.x) >= 1f)
      return;
    this.speed = 0.0f;
    this.spawner.recycleCloud(this);
  }
}
