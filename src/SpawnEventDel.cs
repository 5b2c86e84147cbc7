/*
 * Event signature taking no arguments and returning nothing, used by ISpawnable's events.
 */
using UnityEngine;

public delegate void SpawnEventDel();
