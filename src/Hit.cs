/*
 * A hit reaction. It becomes valid when the character has taken a hit whose effects overlap the
 * configured triggering effects. It turns the character toward the hit point, drops any carried
 * actor and plays one of its clips. It lasts until the animation has run out and the body has
 * settled on the ground, until maxDownTime passes, or until the character is held or intends to
 * examine or shoot. It also keeps a per-activation list of actors the hit was applied to and
 * offers an impact sound rate-limited by lastCollideTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Hit : Ability
{
	/// <summary>
	/// Bitwise OR of every configured HitEffect; any shared bit with the last hit's mask triggers
	/// the reaction.
	/// </summary>
	private int triggeringHitsMask;

	private float endVelocityTol;

	private float _hitOtherTime;

	private List<Actor> hitAppliedTo = new List<Actor>();

	private float minTimeBetweenHitSounds;

	private float hitSoundVolume;

	private List<AudioClip> _hitSoundClip;

	private float maxDownTime;

	/// <summary>
	/// Set to the activation time in Start and compared in PlayHitObjectSound. It is public, so
	/// other code can move it.
	/// </summary>
	public float lastCollideTime;

	private bool useAlternateAnims;

	private List<tk2dSpriteAnimationClip> alternateAnims;

	public float hitOtherTime
	{
		get
		{
			return _hitOtherTime;
		}
	}

	public Hit(HitComponent component, Character attacker, tk2dSpriteAnimator animator)
		: base(component, attacker, animator)
	{
		_charStates = (int)CharState.hit;
		triggeringHitsMask = 0;
		if (component.triggeringHits != null)
		{
			foreach (HitEffect hitEffect in component.triggeringHits)
			{
				triggeringHitsMask |= (int)hitEffect;
			}
		}
		endVelocityTol = component.endVelocityTolerance;
		_hitOtherTime = component.hitTime;
		minTimeBetweenHitSounds = component.minTimeBetweenHitSounds;
		hitSoundVolume = component.hitSoundVolume;
		// The array clips and the single clip go into one pool for random picks.
		_hitSoundClip = new List<AudioClip>(component.hitObjectSounds);
		if (component.hitObjectSound != null)
		{
			_hitSoundClip.Add(component.hitObjectSound);
		}
		maxDownTime = component.maxDownTime;
		useAlternateAnims = component.useAlternateAnims;
		alternateAnims = new List<tk2dSpriteAnimationClip>();
		// The default clip is entry 0, so it stays among the random picks.
		alternateAnims.Add(animClip);
		foreach (string alternateAnim in component.alternateAnims)
		{
			alternateAnims.Add(animator.GetClipByName(alternateAnim));
		}
		lastCollideTime = -1f;
	}

	public override void Start()
	{
		base.Start();
		lastCollideTime = Time.time;
		hitAppliedTo.Clear();
		animator.transform.localRotation = Quaternion.identity;
		// A hit point to the right turns the character right; zero or left turns it left.
		if ((attacker.lastHit.hitPoint - attacker.transform.position).x > 0f)
		{
			if (attacker.facing == CharFacing.left)
			{
				attacker.facing = CharFacing.right;
			}
		}
		else if (attacker.facing == CharFacing.right)
		{
			attacker.facing = CharFacing.left;
		}
		if (attacker.isCarrying)
		{
			attacker.RemoveCarry();
		}
		animator.Play(GetAnimClip());
	}

	public override void Update()
	{
		base.Update();
		if (attacker is Enemy && !attacker.isHeld && !attacker.isCarrying && !(attacker as Enemy).smashImmune && Masks.MaskContainsAny(attacker.lastHit.hitEffectMask, HitEffect.stun | HitEffect.stun2seconds))
		{
			// Stunned enemies that are not held, carrying or smash-immune spin their sprite 5
			// degrees about y each frame. Start and Finish reset the rotation.
			animator.transform.Rotate(0f, 5f, 0f);
		}
	}

	public override void Finish()
	{
		base.Finish();
		animator.transform.localRotation = Quaternion.identity;
		// Clearing hitTaken stops the same hit from retriggering this reaction.
		attacker.hitTaken = false;
	}

	public override bool CheckAbilIsValid()
	{
		return attacker.hitTaken && Masks.MaskContainsAny(triggeringHitsMask, attacker.lastHit.hitEffectMask) && !Masks.MaskContainsAny(attacker.nextAbilStateMask, CharState.jump) && !Masks.MaskContainsAny(attacker.currentStateMask, CharState.stun | CharState.shooting | CharState.dead);
	}

	public override bool CheckAbilIsStillValid()
	{
		// Ends when the animation has passed its duration, the body is grounded and speed is under
		// endVelocityTol. A negative maxDownTime removes the time cap.
		return !attacker.isHeld && (!(animator.TotalElapsedTime > animator.Duration) || !attacker.grounded || !(attacker.rigidbody.velocity.magnitude < endVelocityTol)) && (maxDownTime < 0f || !(animator.TotalElapsedTime > maxDownTime)) && !Masks.MaskContainsAny(attacker.abilIntentAndValidMask, CharState.examine | CharState.shooting);
	}

	public void PlayHitObjectSound()
	{
		// Example: with minTimeBetweenHitSounds 0.75, a call 0.5s after lastCollideTime plays
		// nothing. This method does not update lastCollideTime.
		if (_hitSoundClip.Count > 0 && (lastCollideTime < 0f || Time.time - lastCollideTime >= minTimeBetweenHitSounds))
		{
			AudioManager.PlaySound(_hitSoundClip[UnityEngine.Random.Range(0, _hitSoundClip.Count)], hitSoundVolume, attacker.transform.position);
		}
	}

	public bool HitBeenAppliedTo(Actor a)
	{
		return hitAppliedTo.Contains(a);
	}

	public void ApplyHitTo(Actor a)
	{
		hitAppliedTo.Add(a);
	}

	private tk2dSpriteAnimationClip GetAnimClip()
	{
		// The list holds at least the default clip, so the count check passes whenever the clip
		// was added.
		if (useAlternateAnims && alternateAnims.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, alternateAnims.Count);
			return alternateAnims[index];
		}
		return animClip;
	}
}
