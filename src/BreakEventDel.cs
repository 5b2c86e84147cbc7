/*
 * Event signature taking no arguments and returning nothing, for break events.
 */
using UnityEngine;

public delegate void BreakEventDel();
