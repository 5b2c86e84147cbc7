using UnityEngine;

/// <summary>
/// No zero member, so default(HitEffect) matches nothing named.
/// </summary>
public enum HitEffect
{
	regular			= 1,
	smash			= 2,
	knockDownStun	= 4,
	standingStun	= 8,
	bounce			= 16,
	launch			= 32,
	strongSmash		= 64,
	throwing		= 128,
	bounceOff		= 256,

	/// <summary>
	/// Bit 9 (512) is left unused between bounceOff and wrecking.
	/// </summary>
	wrecking        = 1 << 10, // 1024
	collision       = 1 << 11, // 2048
	special         = 1 << 12, // 4096
    parry           = 1 << 13, // 8192
	ForwardSlice    = 1 << 14, // 16384
	OverheadSlice   = 1 << 15, // 32768
	ForwardSmash    = 1 << 16, // 65536
	SuperStun       = 1 << 17, // 131072
	poison          = 1 << 18, // 262144
	hitKnockedDown  = 1 << 19  // 524288
}
