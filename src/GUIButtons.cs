/*
 * GUI button ids, where NONE and MouseClick alias none and mouseLeft.
 */
using UnityEngine;

public enum GUIButtons
{
	none = 0,
	mouseLeft = 1,
	mouseRight = 2,
	mouseMiddle = 3,
	A = 4,
	B = 5,
	X = 6,
	Y = 7,
	start = 8,
	back = 9,
	NONE = none,
	MouseClick = mouseLeft
}
