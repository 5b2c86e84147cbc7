/*
 * Repeat directions, with right as 0 and therefore the default.
 */
using UnityEngine;

public enum SpriteRepeatDirection
{
	right,
	left,
	up,
	down
}
