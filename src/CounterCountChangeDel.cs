/*
 * Event signature that receives the Counter whose count changed.
 */
using UnityEngine;

public delegate void CounterCountChangeDel(Counter counter);
