/*
 * Runs a boss that walks toward the player, chooses close or ranged hammer attacks, and at 75%,
 * 50% and 25% of its life jumps onto a platform until spawned enemies have despawned.
 * ActivateTriggerHandler starts a Behaviour coroutine that reads curState every frame and calls
 * the method for that state. The hide, unhide and move-back coroutines set isJumping, which makes
 * every other jump request return early, and they make the rigidbody kinematic while LeanTween
 * moves the boss. TakeHit lowers life, shrinks the clipped life bar, and either stuns, hides or
 * calls Die. A second trigger calls Restart to reset life, wave and position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BossPBehaviour : Actor, IDamageable
{
	#region IDamageable properties

	/// <summary>
	/// health and its backing field _health are separate from life, which is the value TakeHit
	/// lowers and every threshold reads.
	/// </summary>
	public int defaultHealth { get { return maxLife; } }

	public int health { get { return _health; } set { _health = value; } }

	public HitInfo lastHit { get { return _lastHit; } }

	public int hitsTaken { get { return _hitsTaken; } }

	public event HitEventDel OnHitTaken;

	public event HealthChangedEventDel OnHealthChanged;


	#endregion

	/// <summary>
	/// Each value except Dead has a case in Behaviour's switch.
	/// </summary>
	private enum State
	{
		Stunned,
		Waiting,
		RangeAttack,
		CloseAttackA,
		CloseAttackB,
		Dead,
		WalkingToPlayer
	}

	public Trigger bossTrigger;
	public Trigger struggleDeathTrigger;

	private State curState = State.Waiting;
	private Animation anim;
	private Collider coll;

	/// <summary>
	/// maxLife is both the starting life and the divisor for the life bar and wave ratios, so it
	/// must be nonzero.
	/// </summary>
	private int life;
	public int maxLife;

	public tk2dSpriteAnimator spriteAnimator;
	public tk2dSprite _sprite;

	public string isHitAnimation;
	public string deathAnimation;

	/// <summary>
	/// Counts down in WaitBehaviour and is re-rolled from minMaxBetweenIdle when it reaches zero.
	/// </summary>
	private float timeBeforeIdle;
	public string idleAnimation;
	public Vector2 minMaxBetweenIdle;

	/// <summary>
	/// Final despawns still needed before OnEnnDeath brings the boss back down; ActivateList sets
	/// it to 3.
	/// </summary>
	private int curNumEnn = 3;

	public GameObject hammerPrefab;

	public List<SpawnPoint> puttySpawns;
	public List<SpawnPoint> puttySecondSpawns;
	public List<SpawnPoint> puttyThirdSpawns;

	public Transform plateformPointTrans;

	public Transform jumpToGroundTrans;
	public Transform jumpToStartTrans;
	private Rigidbody rigid;
	public float jumpSpeed;

	/// <summary>
	/// True while HideRoutine, UnhideRoutine or MoveToBack runs; HideBehind, Unhide and GoBack
	/// ignore calls while it is set.
	/// </summary>
	private bool isJumping;

	/// <summary>
	/// Wave index compared with the 75%, 50% and 25% thresholds in SpawnWave and TakeHit; at 2 or
	/// more, the spin attack becomes possible.
	/// </summary>
	private int curWave;

	private Coroutine behaviourRoutine;

	/// <summary>
	/// While true, WalkBehaviour stops steering, WaitBehaviour returns early and Update skips its
	/// bounds check.
	/// </summary>
	private bool isAttacking;

	public bool isVulnerable = true;

	public Transform rightLimitPosition;
	public Transform leftLimitPosition;

	public float timeGotStunned;
	public float timeForStun;

	public Collider[] damageColliders;

	public float rangeForRangeAttack;

	public float rangeForCloseAttack;

	public tk2dClippedSprite lifebarSprite;

	public OnGGDeath deathTrigger;

	public ParticleSystem deathParticles;
	public ParticleSystem deathBossPFire;
	public ParticleSystem deathBossExplosion;

	private Vector3 startPos;

	public GameObject jumpPushCollider;

	public Transform backPlateform;

	public GameObject blankDeathScreen;
	public GameObject whiteDeathOverlay;

	public AudioClip SwingAudio;
	public AudioClip HurtAudio;
	public AudioClip DeathAudio;
	public AudioClip HammerHitAudio;
	public AudioClip TauntAudio;
	public AudioClip LandAudio;

	public GameObject LifeBarObject;

	/// <summary>
	/// Rolled every frame the player is in close range, so the per-second chance is much higher
	/// than this value.
	/// </summary>
	[Range(0f, 1f)]
	public float chancesForCloseAttack;

	[Range(0f, 1f)]
	public float chancesForRangeAttack;

	public float walkSpeed;

    #region IDamageable vars

    protected int _health;
    protected HitInfo _lastHit;
    protected int _hitsTaken;

    #endregion

    void Start () {
        startPos = transform.position;
		rigid = GetComponent<Rigidbody>();
		life = maxLife;
		anim = GetComponent<Animation>();
		spriteAnimator = GetComponent<tk2dSpriteAnimator>();
		bossTrigger.OnTriggerTouchChange += ActivateTriggerHandler;
		struggleDeathTrigger.OnTriggerTouchChange += Restart;
		coll = GetComponent<Collider>();

		// With clipTopRight.x at 0, the bar starts empty and GenerateLifeBar can fill it.
		lifebarSprite.gameObject.SetActive(false);
		lifebarSprite.clipTopRight = new Vector2(0f, 1f);
	}

	/// <summary>
	/// Leaves behaviourRoutine running if one exists; the next boss trigger touch replaces it.
	/// </summary>
	void Restart(Trigger t)
	{
		life = maxLife;
		curWave = 0;
		transform.position = startPos;
		rigid.isKinematic = false;
		rigid.useGravity = true;
		isJumping = false;
		isAttacking = false;
		curState = State.Waiting;
		spriteAnimator.Sprite.color = Color.white;
		coll.enabled = true;

		// life equals maxLife here, so x is 1 and a later GenerateLifeBar loop exits at once.
		lifebarSprite.clipTopRight = new Vector2((float)life / (float) maxLife, 1f);
		lifebarSprite.gameObject.SetActive(false);


	}

	/// <summary>
	/// Each trigger touch starts a fresh Behaviour loop, replacing any loop already running.
	/// </summary>
	void ActivateTriggerHandler (Trigger t)
	{
		lifebarSprite.gameObject.SetActive(true);


		// Adds Time.deltaTime to x each frame, so an empty bar fills in about one second.
		StartCoroutine(GenerateLifeBar());
        if (behaviourRoutine != null) StopCoroutine(behaviourRoutine);
        behaviourRoutine = StartCoroutine(Behaviour());
    }

    private IEnumerator GenerateLifeBar()
    {
		while (lifebarSprite.clipTopRight.x < 1f)
		{
			lifebarSprite.clipTopRight = new Vector2(lifebarSprite.clipTopRight.x + Time.deltaTime, 1f);
			yield return new WaitForEndOfFrame();
		}
    }

	/// <summary>
	/// Subscribes OnEnnDeath on every activation, once per spawn point.
	/// </summary>
	private void ActivateList(List<SpawnPoint> _list)
	{
		foreach (SpawnPoint point in _list)
		{
			point.gameObject.SetActive(true);
			point.OnFinalDespawn -= OnEnnDeath;
			point.OnFinalDespawn += OnEnnDeath;
			point.on = true;
			// The count is 3 whatever the number of spawn points in the list.
			curNumEnn = 3;
		}
	}

	private void DisableColliders()
	{
		foreach (Collider collider in damageColliders)
		{
			collider.enabled = false;
		}
	}

	/// <summary>
	/// Example: 3 → 2 → 1 → 0 on the third despawn calls Unhide and returns to Waiting; later
	/// despawns take the count below zero without a second Unhide.
	/// </summary>
	private void OnEnnDeath()
	{
		curNumEnn--;
		if (curNumEnn == 0)
		{
			Unhide();
			curState = State.Waiting;
		}
	}

	private void HideBehind()
	{
		if (isJumping)
		{
			return;
		}

		StartCoroutine(HideRoutine());
	}

	public void PlaySwooshSound()
	{
		AudioManager.PlaySound(SwingAudio, transform.position);
	}

	public void PlayHammerFloorHitSound()
	{
		AudioManager.PlaySound(HammerHitAudio, transform.position);
	}

	/// <summary>
	/// Colliders are turned off first so the boss cannot deal damage during the jump.
	/// </summary>
	private IEnumerator HideRoutine()
	{
		DisableColliders();

		isJumping = true;
		// Kinematic with no gravity, so physics does not fight the LeanTween moves.
		rigid.isKinematic = true;
		rigid.useGravity = false;
		anim.Play("PHide");
		AudioManager.PlaySound(TauntAudio, transform);

		yield return new WaitForSeconds(0.22f);

		// The boss rises to 2 units above the platform over 0.8 s, then a second tween delayed by
		// 0.8 s drops it onto the platform over 0.35 s; the 1.15 s wait covers both.
		LeanTween.move(gameObject, new Vector3(transform.position.x, plateformPointTrans.position.y + 2f, transform.position.z), 0.8f).setEase(
			LeanTweenType.easeOutSine);
		LeanTween.move(gameObject,
			new Vector3(transform.position.x, plateformPointTrans.position.y, transform.position.z), 0.35f).setEase(
				LeanTweenType.easeInSine).setDelay(0.8f);
		Level.instance.camController.forceCameraZoom(11f);

		yield return new WaitForSeconds(1.15f);


		// With the collider off, WaitBehaviour returns early, so the boss idles on the platform
		// until Unhide re-enables it.
		coll.enabled = false;
		rigid.useGravity = false;

		isJumping = false;
		spriteAnimator.Play("BGTaunt");

		yield return new WaitForSeconds(0.1f);
	}

	/// <summary>
	/// Example: maxLife 20 and life 15 gives 0.75, so wave 0 activates puttySpawns; curWave
	/// advances on every call, whether or not a list was activated.
	/// </summary>
	public void SpawnWave()
	{
		if (curWave == 0 && ((float)life / (float)maxLife <= 0.75f))
		{
			ActivateList(puttySpawns);	
		}
		else if (curWave == 1 && ((float)life / (float)maxLife <= 0.5f))
		{
			ActivateList(puttySecondSpawns);
		}
		else if (curWave == 2 && ((float)life / (float)maxLife <= 0.25f))
		{
			ActivateList(puttyThirdSpawns);
		}
		curWave++;
	}

	private void Unhide()
	{
		if (isJumping)
		{
			return;
		}

		StartCoroutine(UnhideRoutine());
	}

	private IEnumerator UnhideRoutine()
	{
		DisableColliders();

		isJumping = true;
		rigid.isKinematic = true;
		rigid.useGravity = false;
		anim.Play("PUnhide");
		// jumpPushCollider is active only for the length of the jump down.
		jumpPushCollider.SetActive(true);
		yield return new WaitForSeconds(0.15f);

		// The boss rises 2 units above the platform over 0.35 s; from 0.5 s a second tween lowers
		// it to jumpToGroundTrans height over 0.6 s.
		LeanTween.move(gameObject, new Vector3(transform.position.x, plateformPointTrans.position.y + 2f, transform.position.z), 0.35f).setEase(
			LeanTweenType.easeInSine);
		LeanTween.move(gameObject,
			new Vector3(transform.position.x, jumpToGroundTrans.position.y, transform.position.z), 0.6f).setEase(
				LeanTweenType.easeInSine).setDelay(0.5f);
		Level.instance.camController.forceCameraZoom(9f);
		
		yield return new WaitForSeconds(0.95f);

		AudioManager.PlaySound(LandAudio, transform);

		// Restores physics, the white sprite colour and the collider, and puts the boss back in
		// Waiting.
		rigid.isKinematic = false;
		rigid.useGravity = true;
		isJumping = false;
		isAttacking = false;
		curState = State.Waiting;
		spriteAnimator.Sprite.color = Color.white;
		coll.enabled = true;
		jumpPushCollider.SetActive(false);
	}

	private void GoBack()
	{
		if (isJumping)
		{
			return;
		}

		StartCoroutine(MoveToBack());
	}

	/// <summary>
	/// Does not move the boss itself: it freezes physics for 0.5 s, restores gravity, waits another
	/// 0.5 s, then returns to Waiting.
	/// </summary>
	private IEnumerator MoveToBack()
	{
		DisableColliders();

		isJumping = true;
		rigid.isKinematic = true;
		rigid.useGravity = false;
		yield return new WaitForSeconds(0.5f);

		rigid.isKinematic = false;
		rigid.useGravity = true;

		yield return new WaitForSeconds(0.5f);

		isJumping = false;
		curState = State.Waiting;
		isAttacking = false;
	}


	public void DoHammerThrow()
	{
		isAttacking = true;
		anim.Play("PHammerThrow");
	}

    /// <summary>
    /// Runs once per frame until life reaches 0.
    /// </summary>
    private IEnumerator Behaviour()
    {
        while (life > 0)
        {
            switch (curState)
            {
                case State.CloseAttackA:
                    HammerFloorHitAttack();
					curState = State.Waiting;
                    break;
                case State.CloseAttackB:
					DoSpinAttack();
					curState = State.Waiting;
                    break;
                case State.RangeAttack:
                    DoHammerThrow();
					// The state stays RangeAttack, so DoHammerThrow runs again every frame until
					// another method such as GoBackToWait, MoveToBack or TakeHit changes curState.
					curState = State.RangeAttack;
                    break;
                case State.Stunned:
                    StunBehaviour();
                    break;
                case State.Waiting:
                    WaitBehaviour();
                    break;
				case State.WalkingToPlayer:
					WalkBehaviour();
					break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

	/// <summary>
	/// Applies only while not attacking and with gravity on, so kinematic jump phases are exempt.
	/// Crossing either x limit calls GoBack, which returns early while a jump runs.
	/// </summary>
	public override void Update()
	{
		if (!isAttacking)
		{
			if (rigid.useGravity)
			{
				if (transform.position.x > rightLimitPosition.position.x ||
				    transform.position.x < leftLimitPosition.position.x)
				{
					GoBack();
				}
			}
		}
	}

	public void WalkBehaviour()
	{
		if (!isJumping)
		{
			if (!isAttacking)
			{
				if (!spriteAnimator.IsPlaying("Walk"))
				{
					spriteAnimator.Play("Walk");
				}
				float distToPlayer = Vector3.Distance(transform.position, Player.instance.transform.position);
				// Close range is checked before ranged range, and both attacks need the player to
				// be under user control.
				if (distToPlayer < rangeForCloseAttack && Player.instance.controlState == CharControlState.user)
				{
					if (Random.Range(0f, 1f) <= chancesForCloseAttack)
					{
						// From wave 2 on, the close attack is a 50/50 choice between the spin and
						// the floor hit.
						if (curWave >= 2)
						{
							if (Random.Range(0f, 1f) > 0.5f)
							{
								curState = State.CloseAttackB;
							}
							else
							{
								curState = State.CloseAttackA;
							}
						}
						else
						{
							curState = State.CloseAttackA;
						}
					}
				}
				else if (distToPlayer < rangeForRangeAttack)
				{
					if (Random.Range(0f, 1f) <= chancesForRangeAttack && Player.instance.controlState == CharControlState.user)
					{

						curState = State.RangeAttack;
					}
				}

				// Flips the sign of localScale.x to face the player, then sets the velocity, which
				// also sets vertical velocity to zero; when the x values are equal, nothing
				// changes.
				if (transform.position.x > Player.instance.transform.position.x)
				{
					if (transform.localScale.x > 0f)
					{
						transform.localScale = new Vector3(transform.localScale.x*-1f, transform.localScale.y*1f, 1f);
					}
					rigid.velocity = new Vector3(-walkSpeed, 0f, 0f);
				}
				else if (transform.position.x < Player.instance.transform.position.x)
				{
					if (transform.localScale.x < 0f)
					{
						transform.localScale = new Vector3(transform.localScale.x*-1f, transform.localScale.y*1f, 1f);
					}
					rigid.velocity = new Vector3(walkSpeed, 0f, 0f);
				}
			}
		}
	}

	private void StunBehaviour()
	{
		// The stun lasts timeForStun seconds from the time TakeHit recorded; then GoBack runs.
		if (Time.time - timeGotStunned >= timeForStun)
		{
			curState = State.Waiting;
			GoBack();
		}
	}

	public void GoBackToWait()
	{
		curState = State.Waiting;
		isAttacking = false;
	}

	public void ThrowHammer()
	{
		// The hammer spawns at the prefab's own position, not at the boss.
		GameObject hammer = (GameObject)Instantiate(hammerPrefab, hammerPrefab.transform.position, Quaternion.identity);
		hammer.SetActive(true);
		Rigidbody rigid = hammer.GetComponent<Rigidbody> ();

		// Example: distance 3 and range 12 gives 2.5, raised to 5; distance 9 gives 7.5; anything
		// past the range is held at 10.
		float force = Mathf.Clamp(Vector3.Distance(transform.position, Player.instance.transform.position) / rangeForRangeAttack * 10f, 5f, 10f);

		// The sign of localScale.x sets the throw direction, and VelocityChange ignores the
		// hammer's mass.
		rigid.AddForce (new Vector3 (transform.localScale.x < 0 ? -force : force, 12f, 0f), ForceMode.VelocityChange);
	}

	public void HammerFloorHitAttack()
	{
		// Ignores the call while another attack is running.
		if (isAttacking)
		{
			return;
		}

		isAttacking = true;
		anim.Play("PAttack01");
	}

	public void SwitchToInvincible()
	{
		isVulnerable = false;
	}

	public void SwitchToVulnerable()
	{
		isVulnerable = true; 
	}

	public void DoSpinAttack()
	{
		isAttacking = true;
		anim.Play("PSpinAttack");
		StartCoroutine(SpinJumpRoutine());
	}

	public void EndAttack()
	{
		isAttacking = false;
	}

	/// <summary>
	/// Adds 9 upward, then after 0.6 s adds 9 downward.
	/// </summary>
	private IEnumerator SpinJumpRoutine()
	{
		rigid.AddForce(new Vector3(0f, 9f, 0f), ForceMode.VelocityChange);
		yield return new WaitForSeconds(0.6f);
		rigid.AddForce(new Vector3(0f, -9f, 0f), ForceMode.VelocityChange);
	}

	private void WaitBehaviour()
	{
		// A disabled collider means the boss is hidden on the platform, so it stays idle there.
		if (isAttacking || isJumping || !coll.enabled)
		{
			return;
		}

		float distToPlayer = Vector3.Distance(transform.position, Player.instance.transform.position);

		// 15 is a fixed walk-start distance, separate from both attack ranges.
		if (distToPlayer < 15f)
		{
			curState = State.WalkingToPlayer;
		}
		else if (timeBeforeIdle <= 0f)
		{
			timeBeforeIdle = UnityEngine.Random.Range(minMaxBetweenIdle.x, minMaxBetweenIdle.y);
		}
		else
		{
			timeBeforeIdle -= Time.deltaTime;
		}
	}

	public virtual void TakeHit(HitInfo info)
	{
		// Ignored once dead or while isVulnerable is false.
		if (curState != State.Dead && isVulnerable)
		{
			life -= info.damage;
			if (life <= 0)
			{
				Die();
			}
			else
			{
				if (!isJumping)
				{
					// A hit during a stun does not reset timeGotStunned, so repeated hits do not
					// lengthen the stun.
					if (curState != State.Stunned)
					{
						curState = State.Stunned;
						timeGotStunned = Time.time;
					}
					// Example: maxLife 20 and curWave 0: a hit that takes life to 15 (0.75) hides
					// the boss instead of playing PHit.
					if (curWave == 0 && ((float)life/(float)maxLife) <= 0.75f)
					{
						curState = State.Waiting;
						HideBehind();
					}
					else if (curWave == 1 && ((float)life/(float)maxLife) <= 0.5f)
					{
						curState = State.Waiting;
						HideBehind();
					}
					else if (curWave == 2 && ((float)life/(float)maxLife) <= 0.25f)
					{
						curState = State.Waiting;
						HideBehind();
					}
					else
					{
						AudioManager.PlaySound(HurtAudio, transform.position);

						anim.Play("PHit");
					}

					// The life bar is updated only when the hit lands outside a jump.
					lifebarSprite.clipTopRight = new Vector2((float) life/(float) maxLife, 1f);
				}
			}
		}
	}

	/// <summary>
	/// Behaviour's loop ends on its own because life is now 0 or less.
	/// </summary>
	private void Die()
	{
		curState = State.Dead;
		anim.Play("PDeath");
		deathTrigger.IsDead();
		StartCoroutine(DeathAnimation());
		DisableColliders();
	}

	/// <summary>
	/// Takes control from the player for about four seconds of camera shakes, fire and an
	/// explosion, hides the sprite and life bar, then gives control back.
	/// </summary>
	private IEnumerator DeathAnimation()
	{
		_sprite.SortingOrder = 22;

		LeanTween.alpha(blankDeathScreen, 1f, 3f);

		LeanTween.moveLocalY(gameObject, transform.localPosition.y + 1f, 4f);

		spriteAnimator.Stop();
		deathBossPFire.Play();

		_sprite.SetSprite("hit2_04");
		Player.instance.controlState = CharControlState.manual;

		rigid.useGravity = false;
		coll.enabled = false;

		lifebarSprite.gameObject.SetActive(false);

		deathParticles.Play(true);
		cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.3f, 0.5f), 0.2f, 1f);
		yield return new WaitForSeconds(1f);

		cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.1f, 0.2f),0.3f, 0.5f);
		yield return new WaitForSeconds(0.7f);

		cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.1f, 0.2f), 0.3f, 0.5f);
		yield return new WaitForSeconds(0.5f);

		cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.1f, 0.2f), 0.3f, 0.5f);
		yield return new WaitForSeconds(0.3f);

		cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.1f, 0.2f), 0.3f, 0.5f);
		yield return new WaitForSeconds(0.3f);

		cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.1f, 0.2f), 0.3f, 0.5f);
		yield return new WaitForSeconds(0.3f);


		LeanTween.alpha(whiteDeathOverlay, 1f, 0.5f);
		deathBossPFire.Stop();
		deathBossExplosion.Play();
		yield return new WaitForSeconds(0.5f);
		LifeBarObject.SetActive(false);

		_sprite.CachedRenderer.enabled = false;

		whiteDeathOverlay.gameObject.SetActive(false);


		LeanTween.alpha(blankDeathScreen, 0f, 0.4f);
		deathParticles.Stop(true);
		yield return new WaitForSeconds(0.4f);

		Player.instance.controlState = CharControlState.user;


	}

	/// <summary>
	/// Like DisableColliders, but can also enable the colliders.
	/// </summary>
	private void ChangeDamageColliderActive(bool _state)
	{
		foreach (Collider hitCollider in damageColliders)
		{
			hitCollider.enabled = _state;
		}
	}

	/// <summary>
	/// The grey sphere shows the ranged attack radius and the blue sphere the close attack radius.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		Gizmos.DrawSphere(transform.position, rangeForRangeAttack);

		Gizmos.color = new Color(0.0f, 0.0f, 1.0f, 0.3f);
		Gizmos.DrawSphere(transform.position, rangeForCloseAttack);
	}
}
