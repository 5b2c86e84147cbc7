using UnityEngine;

/// <summary>
/// ability is 0, so an unset sticker type reads as ability.
/// </summary>
public enum stickerType
{
	ability,
	perk
}
