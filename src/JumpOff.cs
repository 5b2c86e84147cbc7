/*
 * A wall jump. While airborne, holding a direction with a wall hit by a ray of length
 * distanceToWall from checkPoint above the origin, a jump press launches opposite to the facing
 * direction. Facing is flipped when the ability finishes.
 */
using UnityEngine;

public class JumpOff : Jump
{
	private float distanceToWall;

	private float checkPoint;

	private int checkDirX;

	private int checkLayerMask;

	public JumpOff(JumpOffComponent component, Character attacker, tk2dSpriteAnimator animator)
		: base(component, attacker, animator)
	{
		_charStates = (int)CharState.jumpOff;
		checkPoint = component.checkPoint;
		distanceToWall = component.distanceToWall;
		checkLayerMask = (int)component.checkLayers;
	}

	public override void Start()
	{
		// Does not call base.Start, so Jump.Start's numJumps increment and jump-back branch are
		// skipped here.
		_startTime = Time.time;
		if (durationChanged)
		{
			animator.Play(animClip, 0f, newFPS);
		}
		else
		{
			animator.Play(animClip);
		}
		jumpPerformed = false;
		if (attacker.controlState == CharControlState.user)
		{
			Keys.lastUserAttackWasLauncher = false;
		}
		attacker.transform.rotation = Quaternion.identity;
		// The clamp matches Jump's, but the sign is reversed to push away from the facing side.
		actVel.x = (float)(-attacker.GetFacingDir()) * Mathf.Clamp(Mathf.Abs(attacker.rigidbody.velocity.x * initVelFactor), minDistance, maxDistance);
		actVel.y = launchHeight;
		attacker.clearVelFirst = true;
	}

	public override void Finish()
	{
		base.Finish();
		// Flips facing so the character ends up facing the way it jumped.
		attacker.facing = (attacker.facing == CharFacing.left) ? CharFacing.right : CharFacing.left;
	}

	public override bool CheckAbilIntent()
	{
		bool moveHeld = false;
		if (Keys.KeyPressed(Keys.KeyEnum.moveLeft))
		{
			moveHeld = true;
			// Stored for CheckAbilIsValid's raycast; left wins when both keys are held.
			checkDirX = -1;
		}
		else if (Keys.KeyPressed(Keys.KeyEnum.moveRight))
		{
			moveHeld = true;
			checkDirX = 1;
		}
		return Keys.KeyDown(Keys.KeyEnum.jump) && moveHeld;
	}

	public override bool CheckAbilIsValid()
	{
		Vector3 direction = new Vector3((float)checkDirX, 0f, 0f);
		// The probe starts at z 0, checkPoint above the character's origin.
		Vector3 position = new Vector3(attacker.transform.position.x, attacker.transform.position.y + checkPoint, 0f);
		bool wallAhead = Physics.Raycast(position, direction, distanceToWall, checkLayerMask);
		return wallAhead && !attacker.hitTaken && !attacker.isCarrying && !attacker.grounded && !attacker.isHeld && !Masks.MaskContainsAny(attacker.currentStateMask, CharState.jump | CharState.jumpOff);
	}

	public override bool CheckAbilIsStillValid()
	{
		return !attacker.hitTaken && !attacker.isHeld;
	}
}
