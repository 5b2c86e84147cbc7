using UnityEngine;

/// <summary>
/// touch is 0 and the default, distinct from the ongoing touching state.
/// </summary>
public enum TriggerState
{
	touch = 0,
	touching = 1,
	notTouching = 2
}
