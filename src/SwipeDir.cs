/*
 * Swipe directions use single bits, though the enum lacks the Flags attribute.
 */
using UnityEngine;

public enum SwipeDir
{
	none = 0,
	right = 1 << 0,
	left = 1 << 1,
	up = 1 << 2,
	down = 1 << 3
}
