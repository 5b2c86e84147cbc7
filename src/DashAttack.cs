/*
 * Runs a lunge attack, started from a block by double-tapping toward the facing direction. Start
 * keeps only the first stored hit and uses its actor as the victim. At dashFrame the animation
 * pauses and a velocity is set that reaches a point offset from the victim in dashTime seconds.
 * FixedUpdate holds that velocity while clearing the victim's forces, then halves it and resumes
 * the animation.
 */
using UnityEngine;

public class DashAttack : Attack
{
	int dashFrame, dashCharLayer;
	Vector3 dashToPoint;
	float dashTime;
	AudioClip dashSound;
	float dashSoundVolume;
	string dashEffectName;
	
	//for tracking a forced dash
	float dashStartTime;
	Character victim;
	bool isDashing;
	Vector3 dashForce;

	public DashAttack(DashAttackComponent component, Character attacker, tk2dSpriteAnimator animator) :
		base (component, attacker, animator)
		{
			_charStates = (int)CharState.dashAttack;
			dashFrame = component.dashFrame;
			dashCharLayer = LayerMask.NameToLayer(component.dashCharLayer);
			dashToPoint = component.dashToPoint;
			dashTime = component.dashTime;
			dashSound = component.dashSound;
			dashSoundVolume = component.dashSoundVolume;
			dashEffectName = component.dashEffectName;
		}

	public override void Start()
	{
		base.Start();
		dashStartTime = -1;
		// Assumes hits holds at least one entry when Start runs.
		AttackHit stored = hits[0];
		hits.Clear();
		hits.Add(stored);
		victim = stored.actor as Character;
		isDashing = false;
		
		// Starting this attack uses up all of the player's special power.
		Player.instance.specialPower = 0.0f;
	}
	
	public override void FixedUpdate()
	{
		if(isDashing)
		{
			float dashTimeCounter = Time.fixedTime - dashStartTime;
			if(dashTimeCounter <= dashTime)
			{
				// Keeps the victim still during the lunge so the target point stays valid.
				victim.clearVelFirst = true;
				victim.ClearForces();
				attacker.rigidbody.velocity = dashForce;
			}
			else
			{
				isDashing = false;
				dashStartTime = -1;
				// Halving the velocity leaves some leftover slide instead of a dead stop.
				attacker.rigidbody.velocity = attacker.rigidbody.velocity * 0.5f;
				animator.Resume();
			}
		}
	}
	
	public override void Finish()
	{
		base.Finish();
		if(isDashing)
		{
			isDashing = false;
			dashStartTime = -1;
			attacker.rigidbody.velocity = attacker.rigidbody.velocity * 0.5f;
		}
	}
	
	public override int ChangedFrameHandler(int frame)
	{
		if(frame == dashFrame)
		{
			isDashing = true;
			animator.Pause();
			dashStartTime = Time.time;
			Vector3 posOffset = new Vector3();
			// Example: victim at x 10 and facing -1 with dashToPoint.x 1.5 gives a target x of
			// 8.5. From x 5 with dashTime 0.5, dashForce.x is 3.5 / 0.5 = 7.
			posOffset.x = victim.transform.position.x + (attacker.GetFacingDir() * dashToPoint.x);
			posOffset.y = victim.transform.position.y + dashToPoint.y;
			// Keeps the attacker's own depth, so the lunge moves only in x and y.
			posOffset.z = attacker.transform.position.z;
			posOffset -= attacker.transform.position;
			dashForce = posOffset / dashTime;
			attacker.gameObject.layer = dashCharLayer;
			AudioManager.PlaySound(dashSound, dashSoundVolume, attacker.transform.position);
			if(dashEffectName != string.Empty)
				EffectManager.FireEffect(dashEffectName, attacker.transform.position, Vector3.one, Quaternion.identity);
		}
		
		if(attackFrames.Contains(frame))
		{
			ApplyAttack();
			PlayStrikeSound();
		}
		// Always returns 1, whether or not the frame applied an attack.
		return 1;
	}

	public override bool CheckAbilIntent()
	{
		// Needs block in the current or previous state, plus a double press of the key for the
		// facing direction.
		if(Masks.MaskContainsAny(attacker.currentStateMask | attacker.previousStateMask, (int)CharState.block)
				&& (attacker.GetFacingDir() == -1 ? Keys.KeyDoublePress(Keys.KeyEnum.moveLeft) : Keys.KeyDoublePress(Keys.KeyEnum.moveRight)))
			return true;
		return false;
	}
	
	public override bool CheckAbilIsValid()
	{
		if(base.CheckAbilIsValid() && CheckPower())
			return true;
		else
			return false;
	}
	
	public override bool CheckAbilIsStillValid()
	{
		if(!attacker.isHeld && !Masks.MaskContainsAny(attacker.abilIntentAndValidMask, (int)CharState.dead))
			return true;
		else
			return false;
	}
	
	public override void Modify(AbilityModType modType, params object[] parameters)
	{
		// Passes on only modifications that include the movementSpeed bits; all others are
		// ignored.
		if(Masks.MaskContainsAll((int)modType, (int)AbilityModType.movementSpeed))
			base.Modify(modType, parameters);
	}
}
