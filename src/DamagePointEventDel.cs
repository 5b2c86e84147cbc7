/*
 * Event signature taking no arguments and returning nothing, for damage points.
 */
using UnityEngine;

public delegate void DamagePointEventDel();
