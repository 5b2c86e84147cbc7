/*
 * Door states, with open as 0 and therefore the default.
 */
using UnityEngine;

public enum DoorState
{
	open,
	opening,
	closing,
	closed
}
