using UnityEngine;

/// <summary>
/// ability is 0, so an unset sticker type reads as ability.
/// </summary>
public enum stickerType
{
	ability,
	perk,
	// The store button of the pair; the other one is perk.
	equip = ability
}
