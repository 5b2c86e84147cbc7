/*
 * An uppercut special attack. It is triggered by the facing direction plus up and gated by special
 * power, and starting it empties the player's special power. On the lift frame it adds an impulse
 * to the attacker before the base frame handling runs. Update and FixedUpdate are overridden to do
 * nothing, and Finish skips the base version, recording only the finish time and clearing
 * autoGuard.
 */
using UnityEngine;

public class UpperCutComponent : AttackComponent
{
	/// <summary>
	/// Animation frame at which the lift impulse fires, and the impulse vector. Defaults: frame 5,
	/// straight up 5.
	/// </summary>
	public int liftFrame = 5;
	public Vector3 liftVector = new Vector3(0, 5, 0);

	public UpperCutComponent()
	{
	}

	public override Ability GetAbilObject( Character attacker, tk2dSpriteAnimator animator)
	{
		return new UpperCutAttack( this, attacker, animator);
	}
}

public class UpperCutAttack : Attack
{
	int liftFrame;
	Vector3 liftVector;

	public UpperCutAttack( UpperCutComponent component, Character attacker, tk2dSpriteAnimator animator)
		: base( component, attacker, animator)
	{
		_charStates = (int)CharState.upperCut;

		liftFrame = component.liftFrame;
		liftVector = component.liftVector;
	}

	public override void Start()
	{
		base.Start();
		
		Player.instance.specialPower = 0;
	}
	
	/// <summary>
	/// Returns immediately, so the base per-frame logic does not run for this attack.
	/// </summary>
	public override void Update()
	{
		return;
	}

	public override void FixedUpdate()
	{
		return;
	}

	public override void Finish()
	{
		_finishTime = Time.time;
		autoGuard = false;
	}

	public override int ChangedFrameHandler( int frame )
	{
		if (liftFrame == frame)
		{
			// The impulse is added before the base handler processes the same frame.
			attacker.AddForce(ForceMode.Impulse, liftVector);
		}

		return base.ChangedFrameHandler( frame );
	}

	public override bool CheckAbilIntent()
	{
		return ((attacker.GetFacingDir() == -1) ?
				Keys.KeySpecialPress(Keys.KeyEnum.moveLeft, Keys.KeyEnum.moveUp) :
				Keys.KeySpecialPress(Keys.KeyEnum.moveRight, Keys.KeyEnum.moveUp));
	}
	
	public override bool CheckAbilIsValid()
	{	
		return base.CheckAbilIsValid() && CheckPower();
	}

	/// <summary>
	/// Hits taken are not checked. The attack ends only when held or when the hit or charge state
	/// appears.
	/// </summary>
	public override bool CheckAbilIsStillValid()
	{
	    return !attacker.isHeld &&
				!Masks.MaskContainsAny(attacker.abilIntentAndValidMask, (CharState.hit | CharState.charge));
	}
}
