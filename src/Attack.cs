/*
 * Runs one configured strike: fist spheres are defined in the attacker's local space, mirrored by
 * facing and placed in the world, then overlap tests collect AttackHits for actors whose runtime
 * type has a HitFilter. CheckAbilIsValid does a fresh FindHits, and Start uses those hits to pick
 * a camera target and warn victims. On each listed animation frame ChangedFrameHandler rescans,
 * calls ApplyAttack to build a HitInfo per damageable hit, and may restart the clip for repeated
 * strikes. Finish turns whether anything was hit into the attacker's attackCycleCount, which
 * InComboRange checks on the next attempt. Update and Start also share input-window state with
 * other abilities through static Keys fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Attack : Ability
{
	/// <summary>
	/// Animation frame indices on which strikes land. Start also uses them to work out how long
	/// until the first impact.
	/// </summary>
	protected List<int> attackFrames = new List<int>();
	protected Keys.InputDir inputDir;
	/// <summary>
	/// Inclusive [min, max] bounds on attacker.attackCycleCount. A bound of -1 leaves that side
	/// open.
	/// </summary>
	protected int[] comboLevelRange = new int[2];
	/// <summary>
	/// Bitwise OR of every filter's hitEffectMask, built once in the constructor.
	/// </summary>
	protected int _hitEffectMask;
	protected int hitOtherEffectMask;
	/// <summary>
	/// Each entry holds a local offset in xyz and a sphere radius in w. worldFists has the same
	/// length and is refilled by CalcWorldFists.
	/// </summary>
	protected Vector4[] fists;
	protected Vector3[] worldFists;
	protected AttackPushMode pushMode;
	protected bool validDuringCombo;
	protected bool validOutOfCombo;
	protected bool flipCharFacing;
	protected bool onlyValidIfHits;
	protected bool onlyValidIfTargetHit;
	protected bool validInAir = true;
	protected bool validOnGround;
	protected bool shakeCamAlways;
	protected bool shakeCamOnHit;
	protected float shakeStrength;
	protected float shakeTime;
	protected float pullSpeed;
	protected List<AudioClip> strikeSound = new List<AudioClip>();
	protected float strikeSoundVolumeMod;
	/// <summary>
	/// -1 means not yet computed. The first Start computes it, and the value is kept for the
	/// lifetime of this instance.
	/// </summary>
	private float timeUntilHit = -1f;
	protected bool applied;
	/// <summary>
	/// Keyed by the exact runtime type from GetType, so an actor whose type is not listed in some
	/// filter is never hit.
	/// </summary>
	protected Dictionary<Type, HitFilter> filterMap = new Dictionary<Type, HitFilter>();
	protected Vector3 actImpulse;
	/// <summary>
	/// Holds at most one entry per actor, because AddHits returns an existing entry instead of
	/// adding a duplicate.
	/// </summary>
	protected List<AttackHit> _hits = new List<AttackHit>();
	/// <summary>
	/// Set by FindHits when a Character or crane root is hit. Update opens its cancel window only
	/// while this is true.
	/// </summary>
	protected bool canTransition;
	protected bool tauntAfterFinished;
	/// <summary>
	/// Once set, CheckAbilIsStillValid turns false as soon as applied is true, which ends the
	/// attack early.
	/// </summary>
	protected bool endAfterApply;
	private int _mod_strikeCount;
	private int _def_strikeCount = 1;
	protected int strikeCount = 1;
	/// <summary>
	/// Counts ApplyAttack calls since Start. When it equals strikeCount, applied is set.
	/// </summary>
	protected int numStrikes;
	protected int losCheckMask = -1073733632;
	/// <summary>
	/// The nearest hit among actors whose filter has id 0. Start uses it to choose the player's
	/// target.
	/// </summary>
	protected AttackHit closestHit;
	private Vector3 diff;
	private Vector3 fist;
	private bool didHit;
	/// <summary>
	/// Extra damage and force added by ApplyAttack. It is cleared on every Start.
	/// </summary>
	protected ChargeMod modByCharge;
	/// <summary>
	/// Keeps the stat counters in ApplyAttack to one increment per activation.
	/// </summary>
	private bool statUpdated;

	public int hitEffectMask
	{
		get
		{
			return _hitEffectMask;
		}
	}

	public List<AttackHit> hits
	{
		get
		{
			return _hits;
		}
	}

	public int hitCount
	{
		get
		{
			return _hits.Count;
		}
	}

	public Attack(AttackComponent component, Character attacker, tk2dSpriteAnimator animator)
		: base(component, attacker, animator)
	{
		base._charStates = (int)CharState.attack;
		inputDir = component.inputDirection;
		_hitEffectMask = 0;
		hitOtherEffectMask = 0;
		// Each filter is initialised with its list index and registered for every actor type it
		// lists. If two filters list the same type, Dictionary.Add throws.
		for (int i = 0; i < component.filters.Count; i++)
		{
			component.filters[i].Init(i);
			foreach (Type actorType in component.filters[i].actorTypeList)
			{
				filterMap.Add(actorType, component.filters[i]);
			}
			_hitEffectMask |= component.filters[i].hitEffectMask;
			hitOtherEffectMask |= component.filters[i].hitOtherEffectMask;
		}
		fists = new Vector4[component.fists.Count];
		component.fists.CopyTo(fists, 0);
		pushMode = component.pushMode;
		attackFrames.AddRange(component.attackFrames);
		validDuringCombo = component.validDuringCombo;
		validOutOfCombo = component.validOutOfCombo;
		comboLevelRange[0] = component.comboLevelRange[0];
		comboLevelRange[1] = component.comboLevelRange[1];
		flipCharFacing = component.flipFacingOnFinished;
		onlyValidIfHits = component.onlyValidIfHits;
		onlyValidIfTargetHit = component.onlyValidIfTargetHit;
		validInAir = component.validInAir;
		validOnGround = component.validOnGround;
		applied = false;
		shakeCamAlways = component.shakeCamAlways;
		shakeCamOnHit = component.shakeCamOnHit;
		shakeStrength = component.shakeStrength;
		shakeTime = component.shakeTime;
		pullSpeed = component.pullSpeed;
		if (component.strikeSound != null)
		{
			strikeSound.Add(component.strikeSound);
		}
		strikeSound.AddRange(component.strikeSounds);
		strikeSoundVolumeMod = component.strikeSoundVolumeMod;
		// Allocated once to match fists, so CalcWorldFists can write into it without allocating.
		worldFists = new Vector3[fists.Length];
		tauntAfterFinished = component.tauntAfterFinished;
		losCheckMask = (int)component.losCheckLayers;
		_mod_strikeCount = component.strikeCount;
	}

	public override void Start()
	{
		base.Start();
		modByCharge = null;
		numStrikes = 0;
		endAfterApply = false;
		applied = false;
		statUpdated = false;
		// Clears the input buffered during the previous attack's window, so Update records only
		// input made during this one.
		Keys.lastUserAttackInWindow = false;
		Keys.regAttackInWindow = false;
		Keys.smashAttackInWindow = false;
		Keys.moveDirectionInWindow = 0;
		Keys.swipeDirectionInWindow = 0;
		if (attacker.grounded)
		{
			attacker.rigidbody.velocity = Vector3.zero;
		}
		attacker.lastAttackTime = Time.time;
		// Airborne launchers are counted here. CheckAbilIsValid compares this count against
		// maxJumps - 1.
		if (!attacker.grounded && Masks.MaskContainsAny(hitEffectMask, HitEffect.launch))
		{
			attacker.airLaunchAttacks++;
		}
		if (attacker.controlState == CharControlState.user)
		{
			if (Level.instance.camController.primaryFocusObject != attacker.gameObject)
			{
				Level.instance.camController.SetPrimaryFocus(attacker.gameObject);
			}
			// A pile driver targets its grabbed actor rather than the nearest hit. Only a living
			// Character becomes the player's target.
			if (closestHit != null)
			{
				Actor actor;
				if (Masks.MaskContainsAny(base._charStates, CharState.pileDriverAttack))
				{
					actor = ((PileDriverAttack)this).grabbedActor;
				}
				else
				{
					actor = closestHit.actor;
				}
				if (actor is Character && !Masks.MaskContainsAny(((Character)actor).currentStateMask, CharState.dead))
				{
					((Player)attacker).SetTarget(actor);
				}
			}
		}
		// Adds up one frame duration per frame before the first attack frame. Example: ClipFps 20
		// gives 0.05 s per frame, and a first attack frame of 3 gives 0.15 s. If no frame matches,
		// the sum covers the whole clip.
		if (timeUntilHit < 0f)
		{
			timeUntilHit = 0f;
			float num = 1f / animator.ClipFps;
			for (int i = 0; i < animator.TotalFrames; i++)
			{
				if (attackFrames.Contains(i))
				{
					break;
				}
				timeUntilHit += num;
			}
		}
		// Marks a launcher only when it already has hits at start. Update then stops buffering
		// further attacks in the window.
		if (Masks.MaskContainsAny(hitEffectMask, HitEffect.launch) && hitCount > 0)
		{
			Keys.lastUserAttackWasLauncher = true;
		}
		else
		{
			Keys.lastUserAttackWasLauncher = false;
		}
		// Each Character currently in hits is told who is attacking and how long until impact.
		foreach (AttackHit hit in hits)
		{
			if (hit.actor is Character)
			{
				((Character)hit.actor).AttackIncoming(attacker, timeUntilHit);
			}
		}
		if (animName == "GutCheck")
		{
			Player.instance.specialPower = 0f;
		}
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();
		// Airborne players with hits have their forces cleared each physics step. ApplyPullForce
		// then drags the victims toward the fists until the attack is applied.
		if (attacker is Player && !attacker.grounded && hitCount > 0)
		{
			attacker.clearVelFirst = true;
			attacker.ClearForces();
			ApplyPullForce();
		}
	}

	public override void Finish()
	{
		base.Finish();
		canTransition = false;
		if (attacker.controlState == CharControlState.user)
		{
			// For the user, a launcher or going past maxTargetComboLevel resets the cycle.
			// Example: with a maximum of 3, a count of 2 becomes 3 on a hit, and the next finish
			// resets it to 0. A hit increments the count, and a miss resets it.
			if (Masks.MaskContainsAny(hitEffectMask, HitEffect.launch) || (attacker.attackCycleCount + 1 > attacker.maxTargetComboLevel))
			{
				attacker.attackCycleCount = 0;
			}
			else if (didHit)
			{
				didHit = false;
				attacker.attackCycleCount++;
				attacker.comboStartTime = Time.time;
			}
			else
			{
				attacker.attackCycleCount = 0;
			}
		}
		else
		{
			// Characters not under user control continue the cycle only when they hit with an
			// attack allowed during a combo.
			if (didHit && validDuringCombo)
			{
				attacker.attackCycleCount++;
				attacker.comboStartTime = Time.time;
			}
			else
			{
				attacker.attackCycleCount = 0;
			}
			didHit = false;
		}
		// Restores the gravity that ApplyAttack turns off for airborne user hits.
		attacker.rigidbody.useGravity = true;
		if (flipCharFacing)
		{
			Character character = attacker;
			character.facing = ((attacker.facing == CharFacing.right) ? CharFacing.left : CharFacing.right);
		}
		if (tauntAfterFinished)
		{
			attacker.nextAbilStateMask = (int)CharState.taunt;
		}
		if (attacker.isBossParry)
		{
			attacker.enemyInvincibility = false;
			attacker.isBossParry = false;
		}
	}

	public override int ChangedFrameHandler(int frame)
	{
		base.ChangedFrameHandler(frame);
		int result = 0;
		if (attackFrames.Contains(frame))
		{
			// Fists are recomputed from the current transform before scanning. When validInAir is
			// set, hits found earlier are kept and their contact points refreshed; otherwise the
			// list is rebuilt.
			CalcWorldFists(attacker.transform.localToWorldMatrix, attacker.GetFacingDir());
			result = (validInAir ? FindHits(true) : FindHits(false));
			ApplyAttack();
			PlayStrikeSound();
			// Restarting at frame 0 makes the attack frames fire again. Example: a strikeCount of
			// 3 plays them three times, and applied is set after the third.
			if (numStrikes < strikeCount)
			{
				animator.PlayFromFrame(0);
			}
		}
		return result;
	}

	public override bool CheckAbilIntent()
	{
		bool result = false;
		if (animName == "GutCheck")
		{
			// GutCheck is triggered by the special-move key and needs enough power, regardless of
			// inputDir.
			return Keys.KeyPressed(Keys.KeyEnum.specialMove) && CheckPower();
		}
		switch (inputDir)
		{
		case Keys.InputDir.left:
			// For left, the key pressed must point away from the current facing. For right, no
			// direction key is needed. Any other inputDir leaves the result false.
			result = ((attacker.facing != CharFacing.right) ? Keys.KeyPressed(Keys.KeyEnum.moveRight) : Keys.KeyPressed(Keys.KeyEnum.moveLeft));
			break;
		case Keys.InputDir.right:
			result = true;
			break;
		case Keys.InputDir.down:
			result = Keys.KeyPressed(Keys.KeyEnum.moveDown);
			break;
		case Keys.InputDir.up:
			result = Keys.KeyPressed(Keys.KeyEnum.moveUp);
			break;
		}
		// The direction condition must be combined with the attack key going down this frame.
		return result && Keys.KeyDown(Keys.KeyEnum.attack);
	}

	public override bool CheckAbilIsValid()
	{
		bool result = false;
		bool flag = true;
		// Example: with maxJumps 3, two airborne launchers are allowed before this blocks further
		// ones.
		if (!attacker.grounded && Masks.MaskContainsAny(hitEffectMask, HitEffect.launch) && attacker.airLaunchAttacks >= attacker.maxJumps - 1)
		{
			flag = false;
		}
		bool flag2 = ((!attacker.grounded) ? validInAir : validOnGround);
		bool flag3 = false;
		// Non-players skip the combo-state check. A player needs either an active combo with
		// validDuringCombo or none with validOutOfCombo.
		if (!(attacker is Player))
		{
			flag3 = true;
		}
		else
		{
			Player player = attacker as Player;
			if (validDuringCombo && player.comboCounter.comboLevel > 0)
			{
				flag3 = true;
			}
			if (validOutOfCombo && player.comboCounter.comboLevel == 0)
			{
				flag3 = true;
			}
		}
		// A character that has taken a hit can act only with the two named animations.
		if (!attacker.hitTaken || animName == "SpinningLariat" || animName == "DashThrough")
		{
			if (!attacker.isHeld && !attacker.isCarrying && flag2 && flag3 && (attacker.grounded || flag) && (cooldown < 0f || finishTime < 0f || Time.time - finishTime >= cooldown))
			{
				result = true;
			}
		}
		else
		{
			result = false;
		}
		if (result)
		{
			// A passing check leaves _hits and closestHit filled from a fresh scan, and Start
			// reads them later.
			CalcWorldFists(attacker.transform.localToWorldMatrix, attacker.GetFacingDir());
			FindHits(false);
		}
		else
		{
			return false;
		}
		// The hit-dependent conditions can be judged only after this scan.
		result = (InComboRange() && (!onlyValidIfHits || hitCount > 0) && (!onlyValidIfTargetHit || (attacker.targetObject != null && ContainsHitActor(attacker.targetObject) >= 0)));
		return result;
	}

	public override void Update()
	{
		base.Update();
		// The cancel window opens only for the user, after something was hit with canTransition
		// set, before an exit is decided, and not for a smash unless it also launches.
		if (attacker.controlState == CharControlState.user && hitCount > 0 && (!Masks.MaskContainsAny(hitEffectMask, HitEffect.smash) || Masks.MaskContainsAny(hitEffectMask, HitEffect.launch)) && canTransition && !endAfterApply && Masks.MaskContainsAny(attacker.abilIntentAndValidMask, (CharState)132272))
		{
			// Blocking only ends the attack. The next two branches also choose the follow-up
			// state.
			if (Masks.MaskContainsAny(attacker.abilIntentAndValidMask, CharState.block))
			{
				endAfterApply = true;
			}
			else if (Masks.MaskContainsAny(attacker.abilIntentAndValidMask, (CharState)48))
			{
				attacker.nextAbilStateMask = (int)(CharState)48;
				endAfterApply = true;
			}
			else if (Masks.MaskContainsAny(attacker.abilIntentAndValidMask, CharState.dash))
			{
				attacker.nextAbilStateMask = (int)CharState.dash;
				endAfterApply = true;
			}
			else if (Masks.MaskContainsAny(attacker.abilIntentAndValidMask, CharState.attack) && !Keys.lastUserAttackInWindow && !Keys.lastUserAttackWasLauncher)
			{
				Keys.regAttackInWindow = Keys.KeyDown(Keys.KeyEnum.attack) || Keys.KeyUp(Keys.KeyEnum.attack);
				Keys.smashAttackInWindow = Keys.KeyDown(Keys.KeyEnum.smashAttack) || Keys.KeyUp(Keys.KeyEnum.smashAttack);
				if (Keys.regAttackInWindow || Keys.smashAttackInWindow)
				{
					Keys.lastUserAttackInWindow = true;
					Keys.moveDirectionInWindow = 0;
					// Direction bits: right 1, left 2, up 4, down 8. Holding several keys combines
					// them.
					if (Keys.KeyPressed(Keys.KeyEnum.moveLeft))
					{
						Keys.moveDirectionInWindow |= 2;
					}
					if (Keys.KeyPressed(Keys.KeyEnum.moveRight))
					{
						Keys.moveDirectionInWindow |= 1;
					}
					if (Keys.KeyPressed(Keys.KeyEnum.moveUp))
					{
						Keys.moveDirectionInWindow |= 4;
					}
					if (Keys.KeyPressed(Keys.KeyEnum.moveDown))
					{
						Keys.moveDirectionInWindow |= 8;
					}
				}
				else
				{
					Keys.lastUserAttackInWindow = false;
				}
			}
		}
	}

	public override bool CheckAbilIsStillValid()
	{
		// autoGuard lets the attack continue after the attacker takes a hit.
		return (!endAfterApply || !applied) && !attacker.isHeld && (!attacker.hitTaken || autoGuard) && !Masks.MaskContainsAny(attacker.abilIntentAndValidMask, (CharState)24576);
	}

	protected bool CheckPower()
	{
		// Low power plays a shake tween on the meter at most once per 0.2 s, by resetting its
		// position and rotation and then tweening. Only the return value decides validity.
		if (Player.instance.specialPower <= 15f && Time.time - Player.instance.timeRetrySmash > 0.2f)
		{
			LeanTween.cancel(Player.instance.specialMeter.gameObject);
			Player.instance.specialMeter.gameObject.transform.localPosition = new Vector3(0.9f, -0.3f, 0f);
			Player.instance.specialMeter.gameObject.transform.rotation = Quaternion.Euler(Vector3.zero);
			LeanTween.moveLocalX(Player.instance.specialMeter.gameObject, 0.1f, 0.3f).setEase((LeanTweenType)34);
			LeanTween.rotateZ(Player.instance.specialMeter.gameObject, -7f, 0.3f).setEase((LeanTweenType)34);
			Player.instance.timeRetrySmash = Time.time;
		}
		return Player.instance.specialPower >= 15f;
	}

	public void PlayStrikeSound()
	{
		// Sound plays only when something was hit, using a random clip from the combined list.
		if (hitCount > 0 && strikeSound.Count > 0)
		{
			AudioManager.PlaySound(strikeSound[UnityEngine.Random.Range(0, strikeSound.Count)], strikeSoundVolumeMod, attacker.transform.position);
		}
	}

	public override void DoReset()
	{
		base.DoReset();
		// The component's strikeCount is used unless it is 1; otherwise the default of 1 applies.
		if (_mod_strikeCount != 1)
		{
			strikeCount = _mod_strikeCount;
		}
		else
		{
			strikeCount = _def_strikeCount;
		}
	}

	public override void Modify(AbilityModType modType, params object[] parameters)
	{
		base.Modify(modType, parameters);
		// Hit-count mods affect only attacks with the regular effect. The defaults bit restores
		// one strike, and otherwise parameters[0] must be a boxed int.
		if (Masks.MaskContainsAll(modType, AbilityModType.defaults | AbilityModType.hitCount) && Masks.MaskContainsAny(hitEffectMask, HitEffect.regular))
		{
			strikeCount = _def_strikeCount;
		}
		else if (Masks.MaskContainsAny(modType, AbilityModType.hitCount) && Masks.MaskContainsAny(hitEffectMask, HitEffect.regular))
		{
			strikeCount = (int)parameters[0];
		}
		// When both bits are present, the speed change is cancelled and the attackSpeed
		// scaling below is skipped.
		if (Masks.MaskContainsAll(modType, AbilityModType.defaults | AbilityModType.attackSpeed))
		{
			durationChanged = false;
			return;
		}
		// parameters[0] must be a boxed float. Example: a 12 fps clip with a factor of 1.5 gives
		// newFPS 18.
		if (Masks.MaskContainsAny(modType, AbilityModType.attackSpeed))
		{
			float num = (float)parameters[0];
			newFPS = animClip.fps * num;
			durationChanged = true;
		}
	}

	public int GetHighestHitCount()
	{
		// Returns 0 for non-players or no hits. Otherwise it returns the largest per-target combo
		// count, which may be negative.
		if (!(attacker is Player) || hits.Count == 0)
		{
			return 0;
		}
		int num = -10;
		foreach (AttackHit hit in hits)
		{
			int targetComboCount = (attacker as Player).comboCounter.GetTargetComboCount(hit.actor);
			if (targetComboCount > num)
			{
				num = targetComboCount;
			}
		}
		return num;
	}

	public bool InComboRange()
	{
		int attackCycleCount = attacker.attackCycleCount;
		// Example: a range of [1, 3] accepts counts 1 to 3, and [-1, 0] accepts any count of 0 or
		// below.
		return (comboLevelRange[0] == -1 || attackCycleCount >= comboLevelRange[0]) && (comboLevelRange[1] == -1 || attackCycleCount <= comboLevelRange[1]);
	}

	public void SetPushMode(AttackPushMode newMode)
	{
		pushMode = newMode;
	}

	/// <summary>
	/// Multiplying local x by charFacing mirrors the offset for the opposite facing before the
	/// transform. MultiplyPoint3x4 ignores the projective row.
	/// </summary>
	public void CalcWorldFists(Matrix4x4 localToWorldMatrix, int charFacing)
	{
		for (int i = 0; i < fists.Length; i++)
		{
			Vector3 vector = new Vector3(fists[i].x * (float)charFacing, fists[i].y, fists[i].z);
			worldFists[i] = localToWorldMatrix.MultiplyPoint3x4(vector);
		}
	}

	/// <summary>
	/// Compares references and returns the index in _hits, or -1 if the actor is absent.
	/// </summary>
	public int ContainsHitActor(Actor a)
	{
		for (int i = 0; i < hitCount; i++)
		{
			if (_hits[i].actor == a)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Casts one overlap sphere per fist, with num2 as the fist index; it advances even for fists
	/// that touch nothing. Returns the total number of hits held afterwards.
	/// </summary>
	public int FindHits(bool keepCurrentHits = false)
	{
		if (!keepCurrentHits)
		{
			_hits.Clear();
			closestHit = null;
			canTransition = false;
		}
		float num = 100000f;
		int num2 = 0;
		Vector3 vector = default(Vector3);
		Vector3 vector2 = default(Vector3);
		int num3 = -1;
		foreach (Vector3 item in worldFists)
		{
			Collider[] array = Physics.OverlapSphere(item, fists[num2].w);
			if (array == null || array.Length <= 0)
			{
				num2++;
				continue;
			}
			Collider[] array2 = array;
			foreach (Collider collider in array2)
			{
				Actor component = collider.GetComponent<Actor>();
				// Crane colliders have no Actor of their own. The Actor is taken from the root
				// instead, and the filter on-state, self and LOS checks are skipped.
				if (component == null && collider.tag == "Crane")
				{
					component = collider.transform.root.GetComponent<Actor>();
					if (!(component != null) || !component.gameObject.activeInHierarchy || !filterMap.ContainsKey(component.GetType()))
					{
						continue;
					}
					vector = collider.ClosestPointOnBounds(item);
					vector2 = vector - item;
					if (!(vector2.magnitude <= fists[num2].w))
					{
						continue;
					}
					canTransition = true;
					AttackHit attackHit = AddHits(component, num2, vector, vector2);
					if (vector2.magnitude < num && filterMap.ContainsKey(component.GetType()) && filterMap[component.GetType()].id == 0)
					{
						num = vector2.magnitude;
						closestHit = attackHit;
					}
				}
				else
				{
					// A candidate needs a mapped type, an enabled filter, and must not be the
					// attacker.
					if (!(component != null) || !filterMap.ContainsKey(component.GetType()) || !(component != attacker) || !filterMap[component.GetType()].on)
					{
						continue;
					}
					HitFilter hitFilter = filterMap[component.GetType()];
					// num3 changes only when existing hits are kept, so a rebuild treats every
					// actor as new.
					if (keepCurrentHits)
					{
						num3 = ContainsHitActor(component);
					}
					if (num3 == -1)
					{
						if (!(component != attacker) || !component.gameObject.activeInHierarchy)
						{
							continue;
						}
						bool flag = true;
						if (component is Character)
						{
							Character character = component as Character;
							// Grounded characters that are dead, or stunned by a knock-down, are
							// skipped unless the filter's effect mask contains one of the listed
							// bits.
							if (!Masks.MaskContainsAny(hitFilter.hitEffectMask, (HitEffect)524322) && character.grounded && (Masks.MaskContainsAny(character.currentStateMask, CharState.dead) || (Masks.MaskContainsAny(character.currentStateMask, CharState.stun) && Masks.MaskContainsAny(((Stun)character.activeAbility).triggeringHitEffectMask, HitEffect.knockDownStun))))
							{
								flag = false;
							}
						}
						if (flag)
						{
							// ClosestPointOnBounds uses the axis-aligned bounds. A fist inside
							// them gives a zero vector, which always passes the radius test.
							vector = component.GetComponent<Collider>().ClosestPointOnBounds(item);
							vector2 = vector - item;
							if (vector2.magnitude <= fists[num2].w && attacker.CheckLOS(component.gameObject, losCheckMask))
							{
								if (component is Character)
								{
									canTransition = true;
								}
								AttackHit attackHit2 = AddHits(component, num2, vector, vector2);
								if (vector2.magnitude < num && hitFilter.id == 0)
								{
									num = vector2.magnitude;
									closestHit = attackHit2;
								}
							}
						}
					}
					else if (_hits[num3].fistIndex == num2)
					{
						vector = component.GetComponent<Collider>().ClosestPointOnBounds(item);
						vector2 = vector - item;
						_hits[num3].point = vector;
						_hits[num3].fistToPoint = vector2;
						if (vector2.magnitude < num)
						{
							num = vector2.magnitude;
							closestHit = _hits[num3];
						}
					}
				}
			}
			num2++;
		}
		return _hits.Count;
	}

	protected virtual AttackHit AddHits(Actor actor, int fistIndex, Vector3 closestPoint, Vector3 toClosest)
	{
		// An actor already present keeps its first fistIndex and contact point.
		foreach (AttackHit hit in _hits)
		{
			if (hit.actor == actor)
			{
				return hit;
			}
		}
		AttackHit attackHit = new AttackHit();
		attackHit.actor = actor;
		attackHit.fistIndex = fistIndex;
		attackHit.point = closestPoint;
		attackHit.fistToPoint = toClosest;
		_hits.Add(attackHit);
		return attackHit;
	}

	public virtual void ApplyPullForce()
	{
		// Pulling stops once the final strike has been applied, or when pullSpeed is zero or less.
		if (applied || !(pullSpeed > 0f))
		{
			return;
		}
		for (int i = 0; i < hitCount; i++)
		{
			Character character = _hits[i].actor as Character;
			if (character != null && !Masks.MaskContainsAny(character.currentStateMask, CharState.stun))
			{
				// The target point sits 0.25 units past the fist, away from the attacker's centre.
				// Victims are aimed at it.
				fist = worldFists[_hits[i].fistIndex] + (worldFists[_hits[i].fistIndex] - attacker.collider.bounds.center).normalized * 0.25f;
				diff = fist - character.collider.ClosestPointOnBounds(fist);
				// Living, non-stunned characters have their velocity set directly toward the point
				// at pullSpeed.
				if (!Masks.MaskContainsAny(character.currentStateMask, CharState.dead))
				{
					character.rigidbody.velocity = diff.normalized * pullSpeed;
				}
			}
		}
	}

	/// <summary>
	/// Writes the shared actImpulse field, which ApplyAttack reads right after this call for the
	/// same hit.
	/// </summary>
	protected virtual void SetPhysics(AttackHit hit)
	{
		HitFilter hitFilter = filterMap[hit.actor.GetType()];
		Vector3 forceVector = hitFilter.forceVector;
		switch (pushMode)
		{
		case AttackPushMode.charFacing:
			actImpulse.x = forceVector.x * (float)attacker.GetFacingDir();
			actImpulse.y = forceVector.y;
			actImpulse.z = forceVector.z;
			break;
		case AttackPushMode.towardFist:
			// Pushes to the side the fist is authored on in local space, mirrored by facing.
			actImpulse.x = forceVector.x * ((fists[hit.fistIndex].x < 0f) ? (-1f) : 1f) * (float)attacker.GetFacingDir();
			actImpulse.y = forceVector.y;
			actImpulse.z = forceVector.z;
			break;
		case AttackPushMode.fistToTarget:
		{
			// Keeps the filter's force magnitude but points it from the fist toward the contact
			// point. Example: a force of (3, 4, 0) has magnitude 5 along fistToPoint.
			float magnitude = forceVector.magnitude;
			actImpulse = hit.fistToPoint;
			actImpulse.Normalize();
			actImpulse *= magnitude;
			break;
		}
		case AttackPushMode.towardVictim:
			// The victim's side is taken from the sign of the contact offset, and 0 counts as the
			// negative side.
			actImpulse.x = forceVector.x * ((!(hit.fistToPoint.x > 0f)) ? (-1f) : 1f);
			actImpulse.y = forceVector.y;
			actImpulse.z = forceVector.z;
			break;
		case AttackPushMode.off:
			actImpulse = Vector3.zero;
			break;
		}
	}

	/// <summary>
	/// Subclasses can override this to change damage per hit.
	/// </summary>
	protected virtual int GetDamage(AttackHit hit)
	{
		return filterMap[hit.actor.GetType()].damage;
	}

	public virtual void ApplyAttack()
	{
		// Counts as a strike even when nothing is hit, so a repeated attack still reaches applied.
		numStrikes++;
		int num = 0;
		foreach (AttackHit hit in _hits)
		{
			HitFilter hitFilter = filterMap[hit.actor.GetType()];
			SetPhysics(hit);
			if (hit.actor is IDamageable)
			{
				num++;
				if (Masks.MaskContainsAny(hitFilter.hitOtherEffectMask, HitOtherEffect.breakEnv))
				{
					hit.actor.canBreakEnvironment = true;
				}
				Character dmgChar = hit.actor as Character;
				IDamageable damageable = hit.actor as IDamageable;
				int num2 = GetDamage(hit);
				// Charge bonuses are added after SetPhysics, so they stack on top of the filter's
				// impulse. The x part is mirrored by facing.
				if (modByCharge != null)
				{
					num2 += modByCharge.damage;
					actImpulse.x += modByCharge.forceVect.x * (float)attacker.GetFacingDir();
					actImpulse.y += modByCharge.forceVect.y;
					actImpulse.z += modByCharge.forceVect.z;
				}
				HitInfo hitInfo = new HitInfo();
				hitInfo.attacker = attacker;
				hitInfo.victim = hit.actor;
				hitInfo.attackAbil = this;
				hitInfo.hitEffectMask = hitFilter.hitEffectMask;
				hitInfo.damage = num2;
				hitInfo.forceMode = hitFilter.forceMode;
				hitInfo.forceVect = actImpulse;
				hitInfo.hitPoint = hit.point;
				PhysicsActor physicsActor = hit.actor as PhysicsActor;
				if (physicsActor != null)
				{
					physicsActor.clearVelFirst = true;
				}
				hitInfo.buildsCombo = hitFilter.buildsCombo;
				// Hits on dead characters or Breakables never build combo.
				if ((dmgChar != null && Masks.MaskContainsAny(dmgChar.currentStateMask, CharState.dead)) || hit.actor is Breakable)
				{
					hitInfo.buildsCombo = false;
				}
				hitInfo.hitOtherEffectMask = hitOtherEffectMask;
				didHit = true;
				damageable.TakeHit(hitInfo);
				// Gravity is turned off for airborne user hits, except pile drivers, and Finish
				// turns it back on.
				if (!attacker.grounded && attacker.controlState == CharControlState.user && !Masks.MaskContainsAny(base._charStates, CharState.pileDriverAttack))
				{
					attacker.rigidbody.useGravity = false;
				}
				attacker.AttackEvent(ref hitInfo);
			}
			else if (hit.actor.GetComponent<Rigidbody>() != null)
			{
				hit.actor.GetComponent<Rigidbody>().AddForceAtPosition(actImpulse, hit.point, hitFilter.forceMode);
			}
		}
		// If nothing damageable was hit, AttackEvent is raised once without a HitInfo.
		if (num == 0)
		{
			attacker.AttackEvent();
		}
		if (hitCount > 0)
		{
			if (shakeCamOnHit)
			{
				Level.instance.camController.AddShake(shakeStrength, shakeTime);
			}
			// Stats are counted once per activation, only for the player and only when the level
			// number is not 0.
			if (!statUpdated && attacker is Player && Level.currentLevelNum != 0)
			{
				if (animName == "SmashDown02" || animName == "SmashStraight" || animName == "HighAttack04" || animName == "SmashDown01" || animName == "AirSmashStraight01" || animName == "AirSmashUp01")
				{
					SteamManager.StatsAndAchievements.TotalSmashesGiven++;
				}
				else if (animName == "SmashBack")
				{
					SteamManager.StatsAndAchievements.TotalBackSmashesGiven++;
				}
				if (this is UpperCutAttack)
				{
					SteamManager.StatsAndAchievements.TotalUppercut++;
				}
				statUpdated = true;
			}
		}
		else if (shakeCamAlways)
		{
			Level.instance.camController.AddShake(shakeStrength, shakeTime);
		}
		// Uses equality, matching the once-per-strike increment above.
		if (numStrikes == strikeCount)
		{
			applied = true;
		}
	}
}
