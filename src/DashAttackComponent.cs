/*
 * Inspector settings for the dash attack. dashCharLayer is a layer name, and dashTime defaults to
 * 0.5 seconds.
 */
using UnityEngine;

public class DashAttackComponent : AttackComponent
{
	public int dashFrame;
	public string dashCharLayer;
	public Vector3 dashToPoint;
	public float dashTime = 0.5f;
	public AudioClip dashSound;
	public float dashSoundVolume;
	public string dashEffectName;
	
	public override Ability GetAbilObject(Character attacker, tk2dSpriteAnimator animator)
	{
		return new DashAttack(this, attacker, animator);
	}
}
