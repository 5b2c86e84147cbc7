/*
 * Contract for resettable objects that expose a reset priority and raise OnReset.
 */
using UnityEngine;

public interface IResetable {
	event ResetEventDel OnReset;
	int resetPriority { get; }
	
	void DoReset();
}
