/*
 * Inspector settings for a parry; GetAbilObject builds a Parry that copies these values in its
 * constructor.
 */
using UnityEngine;

public class ParryComponent : AbilityComponent{
	public HitEffect[] hitEffects;
	public Vector3 impulse;
	public int damage;
	public float pressWindow;
	public int attackFrame;
	/// <summary>
	/// Optional single clip added to the attackSounds pool.
	/// </summary>
	public AudioClip attackSound;
	public AudioClip[] attackSounds;
	public float attackSoundVolume = 1f;
	public string attackEffectName;
	public AudioClip preAttackSound;
	
	public tk2dSprite parryIndicatorRight;
	public tk2dSprite parryIndicatorLeft;
	
	public override Ability GetAbilObject( Character attacker, tk2dSpriteAnimator animator ){
		return new Parry( this, attacker, animator );
	}
}
