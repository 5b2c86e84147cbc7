/*
 * Runs a blocking ability backed by a shield meter whose value is clamped to the range 0 to
 * maxShieldPower and mirrored in the shield object's scale. The constructor copies settings from a
 * BlockComponent, hides the shield, and ORs the immune hit effects into one bitmask. Start shows
 * the shield and restores the configured cooldown. Update drains power along the decay curve,
 * timed from the block's start. Finish hides the shield again, and if the meter was drained it
 * refills it but adds to the cooldown.
 */
using UnityEngine;

public class Block : Ability
{
	GameObject shieldObject;
	Vector3 shieldOrigScale;
	float maxShieldPower;
	float _shieldPower;
	public float shieldPower
	{
		get { return _shieldPower; }
		// Example: with maxShieldPower 10 and value 1, the ratio 0.1 is raised to 0.2, so the
		// shield shows at 20% of its original scale rather than vanishing.
		set { _shieldPower = Mathf.Clamp(value, 0.0f, maxShieldPower);
			if(shieldObject != null)
				shieldObject.transform.localScale = shieldOrigScale * (Mathf.Clamp(_shieldPower/maxShieldPower, 0.2f, 1.0f));
		}
	}
	float shieldRegenSpeed;
	AnimationCurve decayCurve;
	float _knockBackSpeed;
	public float knockBackSpeed { get { return _knockBackSpeed; } }
	float _chipDamagePercent;
	public float chipDamagePercent { get { return _chipDamagePercent; } }
	/// <summary>
	/// Bitwise OR of every HitEffect listed in hitEffectsImmuneTo, built once in the constructor.
	/// </summary>
	int _hitEffectMask;
	public int hitEffectMask { get { return _hitEffectMask; } }
	/// <summary>
	/// True from Start until Finish, so CheckAbilIntent can keep the block going while the key
	/// stays held.
	/// </summary>
	bool started = false;
	/// <summary>
	/// The configured cooldown; Start puts it back after Finish adds a drained-shield penalty.
	/// </summary>
	float origCooldown;

	public Block(BlockComponent component, Character attacker, tk2dSpriteAnimator animator) :
		base (component, attacker, animator)
		{
			_charStates = (int)CharState.block;
			origCooldown = cooldown;
			shieldObject = component.shieldObject;
			if(shieldObject != null)
			{
				shieldOrigScale = shieldObject.transform.localScale;
				shieldObject.SetActive(false);
			}
			maxShieldPower = component.maxShieldPower;
			shieldRegenSpeed = component.shieldRegenSpeed;
			decayCurve = component.decayCurve;
			_knockBackSpeed = component.knockBackSpeed;
			_chipDamagePercent = component.chipPercentage;
			_hitEffectMask = 0;
			foreach(HitEffect hEff in component.hitEffectsImmuneTo)
				_hitEffectMask |= (int)hEff;
		}

	public override void Update()
	{
		// The drain rate comes from the decay curve at the seconds since the block started, scaled
		// by the frame time, so how the rate changes over a long block depends on the curve's
		// shape.
		if(shieldPower > 0.0f)
			shieldPower = Mathf.Clamp(shieldPower - (decayCurve.Evaluate(Time.time - startTime) * Time.deltaTime), 0.0f, maxShieldPower);
	}

	public override void Start()
	{
		base.Start();
		
		if(shieldObject != null)
			shieldObject.SetActive(true);
		
		started = true;
		// Undoes any penalty added by the last Finish, so the penalty only lasts between a finish
		// and the next start.
		cooldown = origCooldown;
		attacker.collider.material = attacker.physMaterialStandard;
		Enemy enemy = attacker as Enemy;
		if(enemy != null)
			enemy.blockStartTime = Time.time;
	}

	public override void Finish()
	{
		base.Finish();
		attacker.hitTaken = false;
		if(shieldObject != null)
			shieldObject.SetActive(false);
		
		started = false;
		
		if(shieldPower < 0.1f)
		{
			shieldPower = maxShieldPower;
			// A drained shield refills at once but delays the next block. A negative cooldown (no
			// wait) becomes 1 second (-1 + 2), and 0.5 becomes 1.5.
			cooldown += (origCooldown < 0 ? 2 : 1);
		}

		Enemy enemy = attacker as Enemy;
		if(enemy != null)
			enemy.blockStartTime = -1.0f;
	}

	public override int ChangedFrameHandler(int frame)
	{
		base.ChangedFrameHandler(frame);
		// Pauses on frame 1 so the guard pose holds for as long as the block lasts.
		if(frame == 1)
			animator.Pause();
		return 0;
	}

	public override bool CheckAbilIntent()
	{
		// A new press needs shield power left; once started, the block continues until the key is
		// released.
		if((Keys.KeyDown(Keys.KeyEnum.block) && shieldPower > 0.0f)
		   ||
		   (started && !Keys.KeyUp(Keys.KeyEnum.block)))
		   return true;
		else
			return false;
	}

	public override bool CheckAbilIsValid()
	{
		bool recharged = false;
		// Enemies may start a block while hitTaken is set, as long as their shield has power.
		// Players may not.
		if(attacker is Enemy)
			recharged = (attacker.hitTaken && shieldPower > 0.0f);
		// The cooldown check is skipped when cooldown is negative or finishTime is negative.
		if(((!attacker.hitTaken || recharged)
			&& !attacker.isHeld && attacker.grounded
			&& !attacker.isCarrying
			&& ((cooldown < 0.0f || finishTime < 0.0f) ||
					(Time.time - finishTime >= cooldown))))
			return true;
		else
			return false;
	}

	public override bool CheckAbilIsStillValid()
	{
		// Players drop the block when hit, but enemies do not. The block also ends when power runs
		// out, the block intent bit is gone, or knockback or structPropel is both intended and
		// valid.
		return ((!attacker.hitTaken || attacker is Enemy) && Masks.MaskContainsAny(attacker.abilIntentMask, (int)CharState.block) && shieldPower > 0.0f
		        && !Masks.MaskContainsAny(attacker.abilIntentAndValidMask, (int)(CharState.knockback | CharState.structPropel)));
	}

	public void Reset()
	{
		shieldPower = maxShieldPower;
		if(shieldObject != null)
			shieldObject.SetActive(false);
	}

	public void RegenShield()
	{
		// Adds regenSpeed per second of frame time; the setter clamps any overshoot back to
		// maxShieldPower.
		if(shieldPower < maxShieldPower)
			shieldPower += shieldRegenSpeed * Time.deltaTime;
	}
}
