using UnityEngine;

/// <summary>
/// Bits 2 and 6, not 0 and 1: left is 4, right is 64, both together 68.
/// </summary>
[System.Flags]
public enum SwipeType
{
	neither = 0,
	left = 1 << 2,
	right = 1 << 6,
	// Swipe sets basic for the left mouse button and taunt for the right one.
	basic = left,
	taunt = right
}
