/*
 * Effect choices for breakable triggers; none is 0 and so is the default.
 */
using UnityEngine;

public enum BreakableTriggerEffect
{
	none,
	justTrigger,
	breakOtherBreakables
}
