/*
 * Inspector settings for a block ability, copied into a new Block by GetAbilObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlockComponent : AbilityComponent
{
	public GameObject shieldObject;
	public float maxShieldPower;
	public float shieldRegenSpeed;
	public AnimationCurve decayCurve;
	public float knockBackSpeed;
	/// <summary>
	/// Default 0.2 is the chip damage fraction that Block exposes as chipDamagePercent.
	/// </summary>
	public float chipPercentage = 0.2f;
	public List<HitEffect> hitEffectsImmuneTo = new List<HitEffect>();
	
	public override Ability GetAbilObject(Character attacker, tk2dSpriteAnimator animator)
	{
		return new Block(this, attacker, animator);
	}
}
