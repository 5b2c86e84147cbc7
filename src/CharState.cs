/// <summary>
/// idle is 0, so it cannot be tested as a flag: (state &amp; idle) is always zero.
/// </summary>
public enum CharState
{
	idle                = 0,
	run                 = 1,
	ready               = 2,
	fall                = 4,
	hit                 = 8,
	jump                = 16,
	jumpOff             = 32,
	taunt               = 64,
	attack              = 128,
	grab                = 256,
	land                = 512,
	dash                = 1024,
	dashAttack          = 2048,
	reaction            = 4096,
	smashAttack         = 8192,
	dead                = 16384,
	stun                = 32768,
	charge              = 65536,
	block               = 131072,
	parry               = 262144,
	jumpOffAttack       = 524288,
	pileDriverAttack    = 1048576,
	throwAttack         = 2097152,
	held                = 4194304,
	throwObject         = 8388608,
	ramAttack           = 16777216,
	grabAttack          = 33554432,
	stomp               = 67108864,
	jumpAttack          = 134217728,
	superMove           = 268435456,
	lariatAttack        = 536870912,
	diveKickAttack      = 1073741824,
	/// <summary>
	/// This is bit 31, the sign bit (1 &lt;&lt; 31), so int has no higher bit left for another
	/// state.
	/// </summary>
	upperCutAttack      = -2147483648
}
