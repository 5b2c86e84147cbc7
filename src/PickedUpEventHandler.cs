/*
 * Event signature taking no arguments and returning nothing, raised on pickup.
 */
using UnityEngine;

public delegate void PickedUpEventHandler();
