/*
 * Makes a grounded character run. The component holds inspector settings and builds a Run for a
 * given character. Run gets its input from CheckAbilIntent, which also records the intended
 * direction; Start then uses that direction to turn the character and to pick the push strength.
 * Pushes are not applied every physics step. A push is armed when the animation reaches one of the
 * listed push frames, which also triggers a step effect and sound, and it is spent on the next
 * FixedUpdate. Movement-speed modifiers scale the forces and the animation speed together.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Ability component to attach to object to make it able to run.
/// </summary>
public class RunComponent : AbilityComponent
{
	public float standardForce;
	public float afterDashForce;
	public float keyPressTime;

	public PhysicMaterial physMaterial;

	public int[] pushFrames;
	public AudioClip[] stepSounds;
	public float stepSoundVolume = 1;
	
	public string stepEffectName = string.Empty;

	public RunComponent()
	{
	}

	public override Ability GetAbilObject( Character attacker, tk2dSpriteAnimator animator)
	{
		return new Run( this, attacker, animator);
	}
}

public class Run : Ability
{
	/// <summary>
	/// Each def_ value keeps the inspector value so DoReset can undo any speed scaling. The working
	/// value is what Modify multiplies.
	/// </summary>
	private float def_standardForce, standardForce;
	private float def_afterDashForce, afterDashForce;

	/// <summary>
	/// Velocity magnitude for the current run. SetMaxForce copies it from afterDashForce or
	/// standardForce.
	/// </summary>
	private float maxForce;
	private float keyPressTime;

	private PhysicMaterial physMaterial;

	private List<int> pushFrames;
	private AudioClip[] stepSounds;
	/// <summary>
	/// Index of the next clip in stepSounds. PlayRunSound advances it and wraps it.
	/// </summary>
	private int currentStepSound;
	private float stepSoundVolume;

	/// <summary>
	/// Set by ChangedFrameHandler on a push frame and cleared after one FixedUpdate. Each push
	/// frame therefore sets velocity exactly once.
	/// </summary>
	private bool applyPush;

	/// <summary>
	/// Direction chosen by the last CheckAbilIntent call. Start reads it, so intent must be checked
	/// before the ability starts.
	/// </summary>
	private Keys.KeyEnum intendedKey;

	private string stepEffectName;

	/// <summary>
	/// Remembered so that the parameterless SetMaxForce can re-choose the force after Modify
	/// rescales it.
	/// </summary>
	private int charPrevStateMask;

	public Run( RunComponent component, Character attacker, tk2dSpriteAnimator animator )
		: base( component, attacker, animator)
	{
		_charStates = (int)CharState.run;

		def_standardForce = component.standardForce;
		standardForce = def_standardForce;

		def_afterDashForce = component.afterDashForce;
		afterDashForce = def_afterDashForce;

		keyPressTime = component.keyPressTime;

		physMaterial = component.physMaterial;

		if (component.pushFrames != null)
		{
			// The list is copied from the component's array, so each Run has its own list.
			pushFrames = new List<int>(component.pushFrames);
		}

		stepSounds = component.stepSounds;
		stepEffectName = component.stepEffectName;
		stepSoundVolume = component.stepSoundVolume;

		currentStepSound = 0;
		applyPush = false;
	}

	public override void Start()
	{
		base.Start();

		attacker.locked = false;
		attacker.rotLocked = true;

		if (physMaterial != null)
		{
			attacker.collider.material = physMaterial;
		}

		// A run that follows a dash uses afterDashForce instead of standardForce.
		SetMaxForce(attacker.previousStateMask);

		// Only user-controlled characters are turned to face the key they pressed.
		if (attacker.controlState == CharControlState.user)
		{
			if (intendedKey == Keys.KeyEnum.moveRight && attacker.facing == CharFacing.left)
			{
				attacker.facing = CharFacing.right;
			}
			else if (intendedKey == Keys.KeyEnum.moveLeft && attacker.facing == CharFacing.right)
			{
				attacker.facing = CharFacing.left;
			}
		}
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();

		if (attacker.locked)
		{
			attacker.locked = false;
		}

		if (applyPush)
		{
			// Velocity follows the character's local right axis, mirrored by facing, and upward
			// slopes get double vertical speed. Example: maxForce 4, dir (0.8, 0.6, 0), facing 1
			// gives x 3.2 and y 0.6×2×4 = 4.8. With facing -1, y = -0.6×4 = -2.4 because
			// dir.y×facing is negative, so no doubling applies. The z component is dir.z unscaled.
			Vector3 dir = attacker.transform.right;
			int facing = attacker.GetFacingDir();
			attacker.rigidbody.velocity = new Vector3(maxForce * dir.x * facing, dir.y * facing * ((dir.y * facing > 0f) ? 2f : 1f) * maxForce, dir.z);

			// If the x sign disagrees with facing, x is flipped so the character always moves the
			// way it faces.
			if ((attacker.rigidbody.velocity.x > 0f && attacker.GetFacingDir() < 0) ||
			   (attacker.rigidbody.velocity.x < 0f && attacker.GetFacingDir() > 0))
			{
				attacker.rigidbody.velocity = new Vector3(attacker.rigidbody.velocity.x * -1, attacker.rigidbody.velocity.y, attacker.rigidbody.velocity.z);
			}

			applyPush = false;
		}
	}

	public override void Finish()
	{
		base.Finish();

		applyPush = false;

		if (physMaterial != null)
		{
			// The character's standard material is restored only when Start swapped it in.
			attacker.collider.material = attacker.physMaterialStandard;
		}
	}

	public override int ChangedFrameHandler( int frame )
	{
		base.ChangedFrameHandler(frame);

		if (ContainsPushFrame(frame))
		{
			applyPush = true;

			if (stepEffectName != string.Empty)
			{
				EffectManager.FireEffect(stepEffectName, attacker.transform.position, Vector3.one, attacker.transform.rotation, (attacker.GetFacingDir() < 0), false);
			}
			
			PlayRunSound();
		}
		
		return 0;
	}

	public override bool CheckAbilIntent()
	{
		bool didIntend = false;
		
		// An axis value beyond 0.2 counts as pressed. No input counts while there is no level or
		// while its countdown runs.
		bool leftPressed = Level.instance != null && !Level.instance.isCountDown && (-Keys.GetAxisPressed("Horizontal") > 0.2);
		bool rightPressed = Level.instance != null && !Level.instance.isCountDown && (Keys.GetAxisPressed("Horizontal") > 0.2);
		
		float leftPressedTime = KeyTimes.GetDownTime(Keys.KeyEnum.moveLeft);
		float rightPressedTime = KeyTimes.GetDownTime(Keys.KeyEnum.moveRight);

		// When both directions are held, the key with the longer down time wins. Equal times give
		// no intent.
		if (leftPressed && rightPressed)
		{
			if (leftPressedTime > rightPressedTime)
			{
				intendedKey = Keys.KeyEnum.moveLeft;
				didIntend = true;
			}
			else if (rightPressedTime > leftPressedTime)
			{
				intendedKey = Keys.KeyEnum.moveRight;
				didIntend = true;
			}
		}
		else if (leftPressed)
		{
			intendedKey = Keys.KeyEnum.moveLeft;
			didIntend = true;
		}
		else if (rightPressed)
		{
			intendedKey = Keys.KeyEnum.moveRight;
			didIntend = true;
		}

		// The chosen key must also have been held longer than keyPressTime. A short tap therefore
		// does not start a run.
		return didIntend && Keys.KeyDownPastTime(intendedKey, keyPressTime);
	}

	public override bool CheckAbilIsValid()
	{
		return !attacker.hitTaken && attacker.grounded && !attacker.isHeld &&
				((requireCarry && attacker.isCarrying) || (!requireCarry && !attacker.isCarrying)) &&
				!Masks.MaskContainsAny(attacker.currentStateMask, (CharState.fallOff | CharState.jumping | CharState.dash | CharState.smashAttack)) && !Level.dialogPaused;
	}

	public override bool CheckAbilIsStillValid()
	{
		return !attacker.hitTaken && attacker.grounded &&
				Masks.MaskContainsAny(attacker.abilIntentAndValidMask, CharState.run) &&
				!Masks.MaskContainsAny(attacker.abilIntentAndValidMask, (CharState.jumping | CharState.dash | CharState.smashAttack | CharState.hit));
	}

	public override void DoReset()
	{
		base.DoReset();

		standardForce = def_standardForce;
		afterDashForce = def_afterDashForce;
	}

	public void SetMaxForce( int previousStateMask )
	{
		charPrevStateMask = previousStateMask;
		SetMaxForce();
	}

	protected void SetMaxForce()
	{
		// The force depends on the previous state, not the current one. Example: previous mask
		// containing dash selects afterDashForce.
		if (Masks.MaskContainsAny(charPrevStateMask, CharState.dash))
		{
			maxForce = afterDashForce;
		}
		else
		{
			maxForce = standardForce;
		}
	}

	public override void Modify( AbilityModType modType, params object[] parameters )
	{
		base.Modify(modType, parameters);

		// Only a modType containing both the reset and the remove flags restores the default
		// forces.
		if (Masks.MaskContainsAll(modType, AbilityModType.reset | AbilityModType.remove))
		{
			DoReset();
		}
		else if (Masks.MaskContainsAny(modType, AbilityModType.movementSpeed))
		{
			// parameters[0] must be a boxed float. Example: 1.5 makes the animation fps 1.5× its
			// clip rate and multiplies both forces by 1.5. The multiplications accumulate across
			// calls until DoReset.
			float newSpeed = (float)parameters[0];
			newFPS = animClip.fps * newSpeed;
			standardForce *= newSpeed;
			afterDashForce *= newSpeed;
			SetMaxForce();
			durationChanged = true;
		}
	}

	public void PlayRunSound()
	{
		if (stepSounds != null && stepSounds.Length > 0)
		{
			AudioManager.PlaySound(stepSounds[currentStepSound], stepSoundVolume, attacker.transform.position);
			
			// Cycles through the clips in order. Example: with 3 clips the index goes 0, 1, 2, 0.
			currentStepSound = ((currentStepSound + 1) >= stepSounds.Length) ? 0 : currentStepSound + 1;
		}
	}
	
	public bool ContainsPushFrame( int frame )
	{
		return pushFrames.Contains(frame);
	}
}
