/*
 * Throws projectiles from a fixed-size pool. The pool is filled in the constructor from the
 * component's prefab and its clones. On the animation's throw frame, one object is taken from the
 * queue and launched as a hammer or a fireball. A thrown object rejoins the queue through its
 * ReturnToPool event. A player uses it through a special key press gated by special power. Other
 * characters use it when their target lies within a distance band, and only while the pool has
 * objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThrowAttackComponent : AbilityComponent
{
	public ThrowAttackMode throwAttackMode;
	public Throwable throwablePrefab;

	public int maxObjects;
	public int throwFrame;

	public Vector3 initThrowVector = Vector3.right;

	public float[] throwSpeedRange = new float[2];
	public float closeRange;
	public float farRange;

	public bool autoAim;

	public ThrowAttackComponent()
	{
	}

	public override Ability GetAbilObject( Character attacker, tk2dSpriteAnimator animator)
	{
		return new ThrowAttack( this, attacker, animator);
	}
}

public class ThrowAttack : Ability
{
	int throwFrame;
	Vector3 initThrowDirection;
	float closeRange, farRange;
	/// <summary>
	/// Pool of inactive throwables. Dequeued when thrown and re-enqueued by the ReturnToPool
	/// handler.
	/// </summary>
	Queue<Throwable> throwables;
	/// <summary>
	/// Local offset of the prefab relative to the thrower. It is mirrored by facing on each throw.
	/// </summary>
	Vector3 initLocalPos;
	float initRotZ;
	Vector3 initScale;
	ThrowAttackMode throwAttackMode;
	bool autoAim;
	float[] throwSpeedRange = new float[2];

	public ThrowAttack( ThrowAttackComponent component, Character newAttacker, tk2dSpriteAnimator animator)
		: base( component, newAttacker, animator)
	{
		attacker = newAttacker;
		_charStates = (int)CharState.throwing;

		throwFrame = component.throwFrame;
		initThrowDirection = component.initThrowVector;

		throwSpeedRange[0] = component.throwSpeedRange[0];
		throwSpeedRange[1] = component.throwSpeedRange[1];

		closeRange = component.closeRange;
		farRange = component.farRange;
		throwAttackMode = component.throwAttackMode;
		autoAim = component.autoAim;

		throwables = new Queue<Throwable>(component.maxObjects);
		Throwable t = component.throwablePrefab;

		// localPosition is read before the prefab is detached, while it is still relative to its
		// parent. Rotation and lossyScale are read after detaching.
		initLocalPos = t.transform.localPosition;

		t.transform.parent = null;
		initRotZ = t.transform.rotation.eulerAngles.z;
		initScale = t.transform.lossyScale;
		t.thrower = newAttacker;
		t.ReturnToPool += ReturnToPool;
		t.BuildSprite();
		throwables.Enqueue(t);
		// The prefab itself is one pool entry, so maxObjects 3 means the prefab plus 2 clones.
		// When maxObjects is 1 or less, the loop adds nothing.
		for (int i = 1; i < component.maxObjects; i++)
		{
			Throwable to = Object.Instantiate (t, initLocalPos, Quaternion.identity) as Throwable;
			to.thrower = newAttacker;
			to.ReturnToPool += ReturnToPool;
			to.BuildSprite();
			to.gameObject.SetActive(false);
			throwables.Enqueue(to);
		}
		// The prefab is deactivated last because Instantiate above copies its active state.
		t.gameObject.SetActive(false);
	}

	public override void Start()
	{
		base.Start();

		if (attacker is Player)
		{
			Player.instance.specialPower = 0f;
		}

		if (attacker.grounded)
		{
			attacker.clearVelFirst = true;
		}
	}

	public override int ChangedFrameHandler( int frame )
	{
		if (frame == throwFrame)
		{
			// With every object already thrown, the throw frame does nothing and returns 0.
			if (throwables.Count == 0)
			{
				return 0;
			}

			if (throwAttackMode == ThrowAttackMode.Hammer)
			{
				ThrowHammer(attacker.GetFacingDir());
			}
			else if (throwAttackMode == ThrowAttackMode.Fireball)
			{
				ThrowFireball(attacker.GetFacingDir());
			}
		}

		// The return value is 1 for players and 0 for other characters, whether or not this frame
		// threw.
		return (attacker is Player) ? 1 : 0;
	}

	public override bool CheckAbilIntent()
	{
		return ((attacker.GetFacingDir() == -1) ?
			Keys.KeySpecialPress(Keys.KeyEnum.moveDown, Keys.KeyEnum.moveLeft) :
			Keys.KeySpecialPress(Keys.KeyEnum.moveDown, Keys.KeyEnum.moveRight));
	}

	public override bool CheckAbilIsValid()
	{
		if (attacker is Player)
		{
			return attacker.grounded && Time.time - finishTime >= cooldown && CheckPower();
		}

		// -1 marks "no target" and fails the range test below. Example: closeRange 2, farRange 8
		// accepts a target distance of 5.
		float dist = (attacker.targetObject == null) ? -1 : attacker.dirToTargetObject.magnitude;
			
		return (attacker.grounded && !attacker.isHeld &&
				throwables.Count > 0 && !Masks.MaskContainsAny(attacker.currentStateMask, CharState.stun | CharState.hit | CharState.throwing) &&
				(dist >= 0 && dist >= closeRange && dist <= farRange) &&
				(Time.time - finishTime >= cooldown));
	}

	public override bool CheckAbilIsStillValid()
	{
		return !attacker.hitTaken;
	}

	private bool CheckPower()
	{
		// When power is short, the meter is shaken with a punch tween, at most once per 0.2 s. Any
		// earlier tween is cancelled and the meter's position and rotation are reset first.
		if (Player.instance.specialPower <= 15f && Time.time - Player.instance.timeRetrySmash > .2f)
		{
			LeanTween.cancel (Player.instance.specialMeter.gameObject);
			Player.instance.specialMeter.gameObject.transform.localPosition = new Vector3 (0.9f, -0.3f, 0);
			Player.instance.specialMeter.gameObject.transform.rotation = Quaternion.Euler (Vector3.zero);
			LeanTween.moveLocalX (Player.instance.specialMeter.gameObject, 0.1f, 0.3f).setEase (LeanTweenType.punch);
			LeanTween.rotateZ (Player.instance.specialMeter.gameObject, -7f, 0.3f).setEase (LeanTweenType.punch);
			Player.instance.timeRetrySmash = Time.time;
		}

		return Player.instance.specialPower >= 15f;
	}

	private void ThrowFireball(float facingDir)
	{
		Throwable t = throwables.Dequeue();
		
		// The spawn offset is mirrored on x by facing and then taken from the attacker's local
		// space into world space.
		Vector3 v3 = new Vector3(initLocalPos.x * facingDir, initLocalPos.y, initLocalPos.z);
		t.transform.position = attacker.transform.localToWorldMatrix.MultiplyPoint3x4(v3);
		t.transform.rotation = Quaternion.identity;
		t.transform.localScale = Vector3.Scale (initScale, attacker.transform.localScale);
		
		t.clearVelFirst = true;
		
		t.ClearForces();
		// The fireball always gets a horizontal impulse of 10 in the facing direction.
		t.AddForce( ForceMode.Impulse, (facingDir * 10f), 0, 0);

		if (attacker is Enemy)
		{
			float distANDspeed = Vector3.Distance(Player.instance.transform.position, t.transform.position);
			// The player is warned slightly before impact, using speed 10. Example: distance 6
			// gives 6/10 - 0.1 = 0.5 s. Abs keeps the time positive when facing is -1.
			float warnTime = Mathf.Abs(distANDspeed / (facingDir * 10f)) - .1f;
			Player.instance.AttackIncoming(t, warnTime);
		}

		t.SetFacing(attacker.facing);
		t.SetActive(true);
	}

	private void ThrowHammer(float facingDir)
	{
		Throwable t = throwables.Dequeue();
		// Needs the attacker to have a target object, which reaches here through the distance
		// check in CheckAbilIsValid.
		t.target = attacker.targetObject.gameObject;
		
		Vector3 v3 = new Vector3(initLocalPos.x * facingDir, initLocalPos.y, initLocalPos.z);
		t.transform.position = attacker.transform.localToWorldMatrix.MultiplyPoint3x4(v3);
		// Facing left mirrors the prefab's tilt. Example: initRotZ 30 becomes 330.
		t.transform.rotation = Quaternion.Euler(0, 0, ((facingDir > 0)) ? initRotZ : 360 - initRotZ);
		t.transform.localScale = Vector3.Scale (initScale, attacker.transform.localScale);
		
		t.clearVelFirst = true;

		t.ClearForces();

		Vector3 v4;
		v4 = new Vector3();
		
		if (autoAim)
		{
			// These are the launch velocity components that bring the hammer to the target after
			// maxActiveTime under gravity. Example: dx 6, dy 0, T 1, gravity -9.81 gives x 6 and y
			// 4.905, since 4.905 - 0.5×9.81 = 0.
			Vector3 dirToTarg = t.target.transform.position - t.transform.position;
			v4.x = dirToTarg.x / t.maxActiveTime;
			v4.y = (dirToTarg.y - (0.5f * Physics.gravity.y * t.maxActiveTime * t.maxActiveTime)) / t.maxActiveTime;
			v4.z = initThrowDirection.z;
		}
		else
		{
			v4.x = (initThrowDirection.x * facingDir);
			v4.y = initThrowDirection.y;
			v4.z = initThrowDirection.z;
		}

		t.AddForce( ForceMode.Impulse, v4);

		Character character = t.target.GetComponent<Character>();

		if (character != null)
		{
			// A target that is a Character is warned 0.1 s before the throwable's active time
			// ends.
			character.AttackIncoming(t, t.maxActiveTime - 0.1f);
		}

		t.SetFacing(attacker.facing);
		t.SetActive(true);
	}

	private void ReturnToPool( Throwable obj )
	{
		throwables.Enqueue( obj );
	}
}
