/*
 * Runs the airborne falling state. It is valid while not grounded, not held, not a boss, and not
 * dead, blocking or launched. It ends on landing or death. Start records the starting position and
 * drops any carried object. Update picks between the wall-slide clip and the fall clip for
 * players, and eases rotation back to upright. Finish fires a landing effect.
 */
using UnityEngine;

public class Fall : Ability
{
	protected float rotationCorrectSpeed;
	public Vector3 startLoc;
	string endOnGroundEffect;
	Player player;
	tk2dSpriteAnimationClip playerWallSlide;

	public Fall(FallComponent component, Character attacker, tk2dSpriteAnimator animator) :
		base (component, attacker, animator)
		{
			_charStates = (int)CharState.fall;
			rotationCorrectSpeed = component.rotationCorrectSpeed;
			endOnGroundEffect = component.endOnGroundEffect;
			player = attacker as Player;
			if(player != null)
				playerWallSlide = animator.GetClipByName("Sliding");
		}
	
	public override void Start()
	{
		base.Start();
		attacker.locked = false;
		startLoc = attacker.transform.position;
		if(attacker.isCarrying)
			attacker.RemoveCarry();
	}
	
	public override void Update()
	{
		if(player != null)
		{
			if(player.wallSlide)
				animator.Play(playerWallSlide);
			else
				animator.Play(animClip);
		}
		if(attacker.transform.rotation != Quaternion.identity)
		   attacker.transform.rotation = Quaternion.Lerp(attacker.transform.rotation, Quaternion.identity,	rotationCorrectSpeed * Time.deltaTime);
	}
	
	public override void Finish()
	{
		base.Finish();
		if(attacker.grounded && endOnGroundEffect != string.Empty)
		{
			if(player != null)
			{
				// The player's landing effect is skipped while the peel effect is running.
				if(!Player.instance.peelEffect.peeling)
					EffectManager.FireEffect(endOnGroundEffect, attacker.transform.position, Vector3.one, attacker.transform.rotation);
			}
			else
			{
				EffectManager.FireEffect(endOnGroundEffect, attacker.transform.position, Vector3.one, attacker.transform.rotation);
			}
		}
	}

	public override bool CheckAbilIsValid()
	{
		if(!attacker.grounded && !attacker.isHeld
				&& !Masks.MaskContainsAny(attacker.currentStateMask, (int)(CharState.dead | CharState.block | CharState.launch))
				&& !attacker.isBoss)
			return true;
		else
			return false;
	}

	public override bool CheckAbilIsStillValid()
	{
		if(!attacker.grounded && !Masks.MaskContainsAny(attacker.abilIntentAndValidMask, (int)CharState.dead))
			return true;
		else
			return false;
	}
}
