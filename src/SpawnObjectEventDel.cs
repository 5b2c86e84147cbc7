/*
 * Event signature that receives the spawned GameObject.
 */
using UnityEngine;

public delegate void SpawnObjectEventDel(GameObject go);
