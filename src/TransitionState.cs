/*
 * Transition states where transitioning is 0, so a default value reads as transitioning.
 */
using UnityEngine;

public enum TransitionState
{
	transitioning = 0,
	done = 1
}
