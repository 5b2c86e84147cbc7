using UnityEngine;

/// <summary>
/// Two announcer kinds: combo hits and multiplier type, numbered 0 and 1.
/// </summary>
public enum AnnouncerType
{ 
	comboHits,
	multiplierType
}
