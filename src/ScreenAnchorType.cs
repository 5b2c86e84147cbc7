/*
 * Screen anchor positions, where none is 0 and therefore the default.
 */
using UnityEngine;

public enum ScreenAnchorType
{
	none,
	bottomCenter,
	topCenter,
	leftCenter,
	rightCenter,
	bottomLeft,
	topLeft,
	bottomRight,
	topRight,
	center
}
