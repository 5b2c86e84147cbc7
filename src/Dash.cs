/*
 * Moves the character horizontally a set distance during the animation frames between
 * dashStartFrame and dashStopFrame. Start turns the distance into a constant velocity; FixedUpdate
 * applies it while dashStarted is set; ChangedFrameHandler sets and clears that flag and fires
 * start and landing effects. Air dashes count against maxAirDashes. Modify scales the distances,
 * and a reset restores them.
 */
using UnityEngine;

public class Dash : Ability
{
	int dashStartFrame, dashStopFrame, dashLandFrame;
	float groundDistance, def_groundDistance;
	float airDistance, def_airDistance;
	PhysicMaterial physMaterial;
	Vector3 actForce;
	bool dashStarted = false;
	/// <summary>
	/// Seconds between the start and stop frames, cached after the first Start; a negative value
	/// makes Start recompute it.
	/// </summary>
	float dashTime = -1;
	string startEffectName, finishEffectName;
	int dashLayer;

	public Dash(DashComponent component, Character attacker, tk2dSpriteAnimator animator) :
		base (component, attacker, animator)
		{
			_charStates = (int)CharState.dash;
			dashStartFrame = component.dashStartFrame;
			dashStopFrame = component.dashStopFrame;
			dashLandFrame = component.dashLandFrame;
			def_groundDistance = component.groundDistance;
			groundDistance = def_groundDistance;
			def_airDistance = component.airDistance;
			airDistance = def_airDistance;
			physMaterial = component.physMaterial;
			startEffectName = component.startEffectName;
			finishEffectName = component.finishEffectName;
			dashLayer = LayerMask.NameToLayer(component.dashLayer);
		}

	public override void Start()
	{
		base.Start();
		dashStarted = false;
		attacker.locked = false;
		if(dashTime < 0)
			dashTime = (float)(dashStopFrame - dashStartFrame) / animator.ClipFps;
		
		if(attacker.grounded)
			actForce = new Vector3(attacker.GetFacingDir() * groundDistance / dashTime, 0.0f, 0.0f);
		else
		{
			actForce = new Vector3(attacker.GetFacingDir() * airDistance / dashTime, 0.0f, 0.0f);
			// Each airborne start uses up one air dash; CheckAbilIsValid refuses the AirDash
			// animation once airDashes reaches maxAirDashes.
			attacker.airDashes++;
		}
		
		if(physMaterial != null)
			attacker.collider.material = physMaterial;
		
		if(attacker.isCarrying)
			attacker.RemoveCarry();
		
		// Puts the character on the layer whose name DashComponent gives, resolved once in the
		// constructor.
		attacker.gameObject.layer = dashLayer;
	}
	
	public override void FixedUpdate()
	{
		base.FixedUpdate();
		if(dashStarted)
		{
			// While the level is paused, the velocity is zeroed but dashStarted is kept, so the
			// dash continues after the pause.
			if(Level.instance.specialPaused || Level.dialogPaused)
				attacker.rigidbody.velocity = Vector3.zero;
			else
				attacker.rigidbody.velocity = actForce;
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
		if(frame == dashStartFrame)
		{
			dashStarted = true;
			// Skips the start effect when no name is set or the character is airborne.
			if(startEffectName != string.Empty && attacker.grounded)
				EffectManager.FireEffect(startEffectName, attacker.transform.position, Vector3.one, attacker.transform.rotation, attacker.GetFacingDir() < 0, false);
		}
		else if(frame == dashStopFrame)
		{
			dashStarted = false;
		}
		else if(frame == dashLandFrame)
		{
			if(finishEffectName != string.Empty && attacker.grounded)
				EffectManager.FireEffect(finishEffectName, attacker.transform.position, Vector3.one, attacker.transform.rotation, attacker.GetFacingDir() < 0, false);
		}
		return 0;
	}

	public override bool CheckAbilIntent()
	{
		if(Keys.KeyDown(Keys.KeyEnum.dash))
			return true;
		else
			return false;
	}
	
	public override bool CheckAbilIsValid()
	{
		bool isRightDash = attacker.grounded;
		// An ability with the AirDash animation is valid only in the air and while air dashes
		// remain; any other dash needs the ground.
		if(animName == "AirDash")
			isRightDash = !attacker.grounded && attacker.airDashes < attacker.maxAirDashes;
		if(!attacker.hitTaken && !attacker.isCarrying
				&& !attacker.isHeld && Time.time - finishTime >= cooldown
				&& isRightDash)
			return true;
		return false;
	}
	
	public override bool CheckAbilIsStillValid()
	{
		// For the first 10% of the animation, or when the character is not user-controlled, the
		// dash cannot be cancelled. After that, intending a dash, dash attack, block, smash attack
		// or death ends it.
		if(!attacker.isHeld &&
			(animator.ElapsedPercent < 0.1f || attacker.controlState != CharControlState.user ||
				!Masks.MaskContainsAny(attacker.abilIntentAndValidMask, (int)(CharState.dash | CharState.dashAttack | CharState.block | CharState.smashAttack | CharState.dead))))
			return true;
		else
			return false;
	}
	
	public override void DoReset()
	{
		base.DoReset();
		groundDistance = def_groundDistance;
		airDistance = def_airDistance;
	}
	
	public override void Modify(AbilityModType modType, params object[] parameters)
	{
		base.Modify (modType, parameters);
		if(Masks.MaskContainsAll((int)modType, (int)AbilityModType.resetToDefaults))
			DoReset();
		else if(Masks.MaskContainsAny((int)modType, (int)AbilityModType.movementSpeed))
		{
			float mod = (float)parameters[0];
			// Multipliers compound: two movementSpeed mods of 1.5 scale the distance by 2.25 until
			// resetToDefaults runs.
			groundDistance *= mod;
			airDistance *= mod;
			// Forces the dash time to be recomputed at the next Start.
			dashTime = -1;
		}
	}
}
