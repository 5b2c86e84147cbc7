using UnityEngine;

/// <summary>
/// touch is 0 and the default, distinct from the ongoing touching state.
/// </summary>
public enum TriggerState
{
	touch = 0,
	touching = 1,
	notTouching = 2,
	// Names the listeners read: Touch() sets touch, UnTouch() and OnStart set notTouching.
	ON = touch,
	Enter = touch,
	off = notTouching,
	untouch = notTouching,
	neverTriggered = notTouching
}
