/*
 * A jump. Start picks a launch velocity: horizontal speed is the current x speed times
 * initVelFactor, clamped to [minDistance, maxDistance] in the facing direction, and vertical speed
 * is launchHeight. The velocity is applied only when the animation reaches jumpFrame. Enemies in a
 * jump-back goal use that goal's numbers and move backward. numJumps counts jumps against maxJumps
 * and jumpNumberRange. The ability stays valid until it has launched and stopped rising.
 */
using UnityEngine;

public class Jump : Ability
{
	private Enemy enemy;

	protected Vector3 actVel = Vector3.zero;

	protected float launchHeight;

	protected float minDistance;

	protected float maxDistance;

	protected float initVelFactor;

	protected bool jumpPerformed;

	/// <summary>
	/// Set on the collider at launch; Finish restores the standard material.
	/// </summary>
	private PhysicMaterial physMaterial;

	private int jumpFrame;

	/// <summary>
	/// Inclusive bounds on numJumps before this jump; -1 leaves that side open.
	/// </summary>
	private int[] jumpNumberRange = new int[2];

	private string effectName = string.Empty;

	public Jump(JumpComponent component, Character attacker, tk2dSpriteAnimator animator)
		: base(component, attacker, animator)
	{
		_charStates = (int)CharState.jump;
		enemy = attacker as Enemy;
		launchHeight = component.launchHeight;
		minDistance = component.minDistance;
		maxDistance = component.maxDistance;
		initVelFactor = component.initVelFactor;
		jumpNumberRange[0] = component.jumpNumberRange[0];
		jumpNumberRange[1] = component.jumpNumberRange[1];
		effectName = component.effectName;
		physMaterial = component.physMaterial;
		jumpFrame = component.jumpFrame;
	}

	public override void Start()
	{
		base.Start();
		jumpPerformed = false;
		if (attacker.controlState == CharControlState.user)
		{
			Keys.lastUserAttackWasLauncher = false;
		}
		attacker.transform.rotation = Quaternion.identity;
		// Counted at activation, before the launch frame is reached.
		attacker.numJumps++;
		// Example: x speed 8 and factor 0.5 give 4, which is clamped to 3 when the range is [2,
		// 3].
		float distance = Mathf.Clamp(Mathf.Abs(attacker.rigidbody.velocity.x * initVelFactor), minDistance, maxDistance);
		if (enemy != null && Masks.MaskContainsAny(enemy.currentGoalState, GoalState.jumpBack))
		{
			JumpBack jumpBack = enemy.activeGoal as JumpBack;
			if (jumpBack != null)
			{
				distance = Mathf.Clamp(Mathf.Abs(attacker.rigidbody.velocity.x * jumpBack.initalVelocity), jumpBack.minDistance, jumpBack.maxDistance);
				// Negated, so the jump goes opposite to the facing direction.
				actVel.x = (float)attacker.GetFacingDir() * (0f - distance);
				actVel.y = jumpBack.jumpHeight;
			}
		}
		else
		{
			actVel.x = (float)attacker.GetFacingDir() * distance;
			actVel.y = launchHeight;
		}
	}

	public override void Finish()
	{
		base.Finish();
		attacker.collider.material = attacker.physMaterialStandard;
	}

	public override int ChangedFrameHandler(int frame)
	{
		base.ChangedFrameHandler(frame);
		if (frame == jumpFrame)
		{
			attacker.collider.material = physMaterial;
			// Replaces the current velocity rather than adding to it.
			attacker.rigidbody.velocity = actVel;
			if (effectName != string.Empty)
			{
				EffectManager.FireEffect(effectName, attacker.transform.position, Vector3.one, attacker.transform.rotation, attacker.GetFacingDir() < 0, false);
			}
			// After this, CheckAbilIsStillValid needs upward velocity.
			jumpPerformed = true;
		}
		return 0;
	}

	public override bool CheckAbilIntent()
	{
		bool intent = false;
		// After an attack or stun, holding jump is enough. While already jumping, a fresh press
		// after this activation's startTime is needed. Otherwise a press is needed, and it does
		// not count while floor collisions are being ignored and move down is held.
		intent = ((!Masks.MaskContainsAny(attacker.previousStateMask, CharState.attack | CharState.stun)) ? (Masks.MaskContainsAny(attacker.currentStateMask, CharState.jump) ? (Keys.KeyDown(Keys.KeyEnum.jump) && KeyTimes.GetDownTime(Keys.KeyEnum.jump) > startTime) : (Keys.KeyDown(Keys.KeyEnum.jump) && (attacker.ignoreFloorColls.Count == 0 || !Keys.KeyPressed(Keys.KeyEnum.moveDown)))) : Keys.KeyPressed(Keys.KeyEnum.jump));
		return intent && !Level.dialogPaused;
	}

	public override bool CheckAbilIsValid()
	{
		return !attacker.hitTaken && !attacker.isCarrying && !attacker.isHeld && attacker.numJumps < attacker.maxJumps && !Masks.MaskContainsAny(attacker.abilIntentAndValidMask, CharState.attack | CharState.drain) && JumpNumCheck(attacker.numJumps);
	}

	public override bool CheckAbilIsStillValid()
	{
		// Players also end the jump in the air when they intend one of the listed actions; once
		// grounded, those intents no longer end it.
		return !attacker.hitTaken && !attacker.isHeld && (!jumpPerformed || attacker.rigidbody.velocity.y > 0f) && (!(attacker is Player) || attacker.grounded || !Masks.MaskContainsAny(attacker.abilIntentAndValidMask, CharState.jump | CharState.jumpOff | CharState.block | CharState.attack | CharState.drain | CharState.blocking | CharState.examine | CharState.launcher));
	}

	private bool JumpNumCheck(int numJumps)
	{
		// numJumps is checked before Start increments it. [0, 0] allows only the first jump; [1,
		// -1] allows any jump after the first.
		return (jumpNumberRange[0] == -1 || numJumps >= jumpNumberRange[0]) && (jumpNumberRange[1] == -1 || numJumps <= jumpNumberRange[1]);
	}
}
