/// <summary>
/// Power-of-two values for combining behaviours; none is 0 and so is the default.
/// </summary>
public enum HitOtherEffect
{
	none = 0,
	bounce = 1,
	noColl = 2,
	breakEnv = 4,
	hitEnemies = 8,
	ricochetOffEnemies = 16,
	stunEnemies = 32,
	knockDownEnemies = 64,
	slowVictimAtPeak = 128,
	// Callers put these in hitEffectMask, where they are read as HitEffect flags.
	launch = (int)HitEffect.launch,
	heavyFlinch = (int)HitEffect.smash,
	fragFlinch = (int)HitEffect.collision
}
