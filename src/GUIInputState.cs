using UnityEngine;

/// <summary>
/// GUI input states numbered 0 to 5, with down as the default.
/// </summary>
public enum GUIInputState
{
	down = 0,
	pressed = 1,
	up = 2,
	over = 3,
	enter = 4,
	exit = 5
}
