using UnityEngine;

/// <summary>
/// Control modes use bit values 1, 2 and 4, though the enum is not marked Flags.
/// </summary>
public enum CharControlState
{
	user = 1,
	auto = 2,
	manual = 4
}
