/*
 * Puts a character into a stun state after certain hits. The component lists the hit effects that
 * trigger it, and the constructor ORs them into one mask. CheckAbilIsValid accepts three routes: a
 * matching grounded hit, a standing stun requested through the intent mask, or the dizzy state
 * after a smash hit. Start clears rotation and drops anything carried; for a player it also sets a
 * knockdown flag, which Finish clears along with hitTaken. A non-negative stunTime caps how long a
 * looping stun lasts.
 */
using UnityEngine;

public class StunComponent : AbilityComponent
{
	public HitEffect[] triggeringHitEffects;
	public bool isDizzyAfterSmashHit = true;
	[Tooltip("Stun time for looped stun animation, -1 default for non-looped animation.")]
	public float stunTime = -1;

	public StunComponent()
	{
	}

	public override Ability GetAbilObject( Character attacker, tk2dSpriteAnimator animator)
	{
		return new Stun( this, attacker, animator);
	}
}

public class Stun : Ability
{
	/// <summary>
	/// Bitwise OR of every HitEffect listed on the component. It is 0 when none are listed, which
	/// matches no hit.
	/// </summary>
	private int _triggeringHitEffectMask;
	private bool dizzyAfterSmash;

	private float stunTime;

	public Stun( StunComponent component, Character attacker, tk2dSpriteAnimator animator)
		: base( component, attacker, animator)
	{
		_charStates = (int)CharState.stun;

		_triggeringHitEffectMask = 0;

		if (component.triggeringHitEffects != null)
		{
			foreach( HitEffect hit in component.triggeringHitEffects)
			{
				_triggeringHitEffectMask |= (int)hit;
			}
		}

		dizzyAfterSmash = component.isDizzyAfterSmashHit;

		stunTime = component.stunTime;
	}
	
	public int triggeringHitEffectMask
	{
		get
		{
			return _triggeringHitEffectMask;
		}
	}

	public override void Start()
	{
		base.Start();

		attacker.transform.rotation = Quaternion.identity;

		// Only players track knockdown stun, and only when knockDownStun is among the triggering
		// effects.
		if (attacker is Player && Masks.MaskContainsAny(triggeringHitEffectMask, HitEffect.knockDownStun))
		{
			(attacker as Player).stunKD = true;
		}

		if (attacker.isCarrying)
		{
			attacker.RemoveCarry();
		}
	}

	public override void Finish()
	{
		base.Finish();

		attacker.hitTaken = false;

		if (attacker is Player)
		{
			(attacker as Player).stunKD = false;
		}
	}

	public override bool CheckAbilIsValid()
	{
		// This route needs standingStun in the mask and the stun state in the intent-and-valid
		// mask.
		bool dizzyStun = Masks.MaskContainsAny(triggeringHitEffectMask, HitEffect.standingStun) &&
							Masks.MaskContainsAny(attacker.abilIntentAndValidMask, CharState.stun);
		
		// This route fires while in the hit state after a smash that did not bounce, provided this
		// stun handles a knockdown variant. It also requires hitTaken to be false, unlike the main
		// route.
		bool smashDizzyStun = dizzyAfterSmash &&
								!attacker.hitTaken && !attacker.isHeld &&
								Masks.MaskContainsAny(attacker.currentStateMask, CharState.hit) &&
								Masks.MaskContainsAny(attacker.lastHit.hitEffectMask, HitEffect.smash) &&
								Masks.MaskContainsAny(triggeringHitEffectMask, HitEffect.knockDownStun | HitEffect.bounceKnockDowbnStun) &&
								!Masks.MaskContainsAny(attacker.lastHit.hitEffectMask, HitEffect.bounce);
				
		// && binds before ||, so this reads as (hitTaken && grounded && not held && last hit
		// matches the mask) || smashDizzyStun || dizzyStun.
		return attacker.hitTaken && attacker.grounded && !attacker.isHeld &&
				Masks.MaskContainsAny( attacker.lastHit.hitEffectMask, triggeringHitEffectMask)
				|| smashDizzyStun || dizzyStun;
	}

	public override bool CheckAbilIsStillValid()
	{
		// A negative stunTime means no time limit. Example: stunTime 1.5 ends the stun once the
		// animator has run for more than 1.5 s.
		return !attacker.isHeld &&
			(stunTime < 0 || animator.TotalElapsedTime <= stunTime) &&
				attacker.health > 0;
	}
}
