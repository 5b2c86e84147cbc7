/*
 * A leaping attack. At jumpFrame, jumpVector is applied as an impulse with x mirrored by facing.
 * At the frame before fallFrame the animation pauses, and it is set to fallFrame once vertical
 * velocity turns negative. From fallFrame, each Update looks for hits until one connects; then the
 * animation plays on from fallFrame + 1 and the camera shakes. The attacker gets invincibility for
 * the ability's duration and moves to its overlap layer.
 */
using UnityEngine;

public class JumpAttack : Attack
{
	private Vector3 actVel;

	private Vector3 jumpVector;

	private int jumpFrame;

	private int fallFrame;

	private bool checkFalling;

	private bool checkAttacking;

	private string effectName = string.Empty;

	public JumpAttack(JumpAttackComponent component, Character attacker, tk2dSpriteAnimator animator)
		: base(component, attacker, animator)
	{
		_charStates = (int)CharState.jumpAttack;
		jumpVector = component.jumpVector;
		effectName = component.effectName;
		jumpFrame = component.jumpFrame;
		fallFrame = component.fallFrame;
	}

	public override void Start()
	{
		base.Start();
		checkFalling = false;
		checkAttacking = false;
		actVel.y = jumpVector.y;
		actVel.x = (float)attacker.GetFacingDir() * jumpVector.x;
		attacker.hitTaken = false;
		attacker.enemyInvincibility = true;
		attacker.gameObject.layer = attacker.overlapLayer;
		attacker.CoroutineInvincible(duration);
	}

	public override void Update()
	{
		base.Update();
		if (attacker.grounded)
		{
			// Landing resumes a paused animation even if no descent was seen.
			animator.Resume();
		}
		if (checkFalling && attacker.rigidbody.velocity.y < 0f)
		{
			checkFalling = false;
			animator.SetFrame(fallFrame);
		}
		if (checkAttacking)
		{
			CalcWorldFists(attacker.transform.localToWorldMatrix, attacker.GetFacingDir());
			FindHits(false);
			ApplyAttack();
			PlayStrikeSound();
			// The first successful hit stops further checks for this activation.
			if (hitCount >= 1)
			{
				checkAttacking = false;
				animator.PlayFromFrame(fallFrame + 1);
				Level.instance.camController.AddShake(shakeStrength, shakeTime);
			}
		}
	}

	public override int ChangedFrameHandler(int frame)
	{
		if (frame == jumpFrame)
		{
			attacker.AddForce(ForceMode.Impulse, actVel);
			if (effectName != string.Empty)
			{
				EffectManager.FireEffect(effectName, attacker.transform.position, Vector3.one, attacker.transform.rotation, attacker.GetFacingDir() < 0, false);
			}
		}
		if (fallFrame - 1 == frame)
		{
			checkFalling = true;
			animator.Pause();
		}
		if (fallFrame == frame)
		{
			checkAttacking = true;
		}
		return 0;
	}

	public override bool CheckAbilIsValid()
	{
		// A negative cooldown, or no earlier finish, means no wait. Example: cooldown 1 and a
		// finish 0.4s ago make it invalid.
		return !attacker.isHeld && !Masks.MaskContainsAny(attacker.currentStateMask, CharState.attack | CharState.thrown | CharState.held) && !attacker.hitTaken && !attacker.isCarrying && !Masks.MaskContainsAny(attacker.abilIntentAndValidMask, CharState.attack | CharState.drain) && (cooldown < 0f || finishTime < 0f || Time.time - finishTime >= cooldown);
	}

	public override bool CheckAbilIsStillValid()
	{
		// With autoGuard, taking a hit does not end the attack.
		return !attacker.isHeld && (!attacker.hitTaken || autoGuard) && !Masks.MaskContainsAny(attacker.abilIntentAndValidMask, CharState.dead) && (!(attacker is Player) || !Masks.MaskContainsAny(attacker.abilIntentAndValidMask, CharState.jump | CharState.jumpOff | CharState.block | CharState.attack | CharState.drain));
	}
}
