/*
 * Inspector settings and factory for Hit; Hit copies these values when it is built.
 */
using System.Collections.Generic;
using UnityEngine;

public class HitComponent : AbilityComponent
{
	public AudioClip hitObjectSound;

	public AudioClip[] hitObjectSounds;

	/// <summary>
	/// Speed below which a grounded character counts as settled.
	/// </summary>
	public float endVelocityTolerance = 0.01f;

	public HitEffect[] triggeringHits;

	protected int triggeringHitsMask;

	public float hitTime = 2f;

	public float hitSoundVolume = 1f;

	public float minTimeBetweenHitSounds = 0.75f;

	/// <summary>
	/// Negative means no cap on how long the reaction may last.
	/// </summary>
	public float maxDownTime = -1f;

	public bool useAlternateAnims;

	public List<string> alternateAnims = new List<string>();

	protected List<Actor> hitAppliedTo = new List<Actor>();

	protected float lastCollideTime = -1f;

	public override Ability GetAbilObject(Character attacker, tk2dSpriteAnimator animator)
	{
		return new Hit(this, attacker, animator);
	}
}
