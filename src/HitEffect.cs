using UnityEngine;

/// <summary>
/// none is 0 and so is the default.
/// </summary>
public enum HitEffect
{
	none			= 0,
	regular			= 1,
	smash			= 2,
	knockDownStun	= 4,
	standingStun	= 8,
	bounce			= 16,
	launch			= 32,
	strongSmash		= 64,
	throwing		= 128,
	bounceOff		= 256,
	bounceKnockDowbnStun = 1 << 9, // 512
	wrecking        = 1 << 10, // 1024
	collision       = 1 << 11, // 2048
	special         = 1 << 12, // 4096
    parry           = 1 << 13, // 8192
	ForwardSlice    = 1 << 14, // 16384
	OverheadSlice   = 1 << 15, // 32768
	ForwardSmash    = 1 << 16, // 65536
	SuperStun       = 1 << 17, // 131072
	poison          = 1 << 18, // 262144
	hitKnockedDown  = 1 << 19, // 524288
	// Names the callers read for the flags above.
	damage          = regular,
	enemyDamage     = smash,
	knockback       = smash,
	superSmash      = strongSmash,
	stun            = standingStun,
	stun2seconds    = SuperStun,
	forceBounce     = bounce,
	parried         = parry,
	blade           = ForwardSlice,
	grab            = throwing,
	ground          = hitKnockedDown,
	// The effects that push the victim; a guarded hit drops them.
	forceMask       = smash | bounce | launch | strongSmash | bounceOff | ForwardSmash
}
