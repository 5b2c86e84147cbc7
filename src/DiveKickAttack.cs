/*
 * Runs a diagonal dive kick, started by a special press of the down key. Gravity is turned off and
 * the dive velocity is forced every Update, mirrored by facing. On attack frames it searches for
 * hits and applies the attack. On the second attack frame with nothing hit, it pauses the
 * animation. The kick ends on a nearby Wall collider, on landing, or on block or dash intent;
 * Finish stops the character and restores gravity.
 */
using UnityEngine;

public class DiveKickAttack : Attack
{
	Vector3 _diveVector;

	public DiveKickAttack(DiveKickComponent component, Character attacker, tk2dSpriteAnimator animator) :
		base (component, attacker, animator)
		{
			_charStates = (int)CharState.diveKick;
			_diveVector = component.diveVector;
		}

	public override void Start()
	{
		base.Start();
		attacker.ClearForces();
		attacker.rigidbody.useGravity = false;
		attacker.rigidbody.velocity = getDiveVector(attacker.GetFacingDir());
		
		Player.instance.specialPower = 0.0f;
	}

	public override void Update()
	{
		attacker.ClearForces();
		attacker.rigidbody.velocity = getDiveVector(attacker.GetFacingDir());
	}

	public override void FixedUpdate()
	{
	}

	public override void Finish()
	{
		base.Finish();
		attacker.rigidbody.velocity = Vector3.zero;
		attacker.rigidbody.useGravity = true;
	}

	public override int ChangedFrameHandler(int frame)
	{
		int hitCount = 0;
		if(attackFrames.Contains(frame))
		{
			CalcWorldFists(attacker.transform.localToWorldMatrix, attacker.GetFacingDir());
			hitCount = FindHits(false);
			ApplyAttack();
			PlayStrikeSound();
			
			// Requires at least two attack frames. The pose holds on the second one until a hit
			// resumes it.
			if(attackFrames[1] == frame && hitCount < 1)
				animator.Pause();
			else
				animator.Resume();
		}
		return hitCount;
	}
	
	public override bool CheckAbilIntent()
	{
		if(Keys.KeySpecialPress(Keys.KeyEnum.moveDown))
			return true;
		else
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
		// Any collider on the Wall layer within 0.75 units of the collider's center ends the dive.
		Collider[] wallCols = Physics.OverlapSphere(attacker.collider.bounds.center, 0.75f);
		foreach(Collider col in wallCols)
		{
			if(col.gameObject.layer == LayerMask.NameToLayer("Wall"))
				return false;
		}
		if(!attacker.grounded && !Masks.MaskContainsAny(attacker.abilIntentAndValidMask, (int)(CharState.block | CharState.dash)))
			return true;
		else
			return false;
	}
	
	public Vector3 getDiveVector(int dir)
	{
		if(dir == -1)
		{
			Vector3 vect = _diveVector;
			// Example: (5, -5, 0) facing left becomes (-5, -5, 0).
			vect.x *= -1;
			return vect;
		}
		return _diveVector;
	}
}
