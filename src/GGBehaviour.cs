/*
 * Runs a boss that does not move. A trigger plays its introduction and starts a coroutine that
 * each frame switches among waiting, ranged attack, close attack and stun, and does nothing while
 * a girder animation plays. Every hit removes one health point and plays the hit animation, and
 * Die runs at zero. When the putty spawner reports a despawn, the girder-breaking animation plays.
 * SpawnNewGirder sets isGirder, which blocks close attacks, and the struggle methods knock the
 * player back and later return control to them.
 */
using UnityEngine;
using System.Collections;

public class GGBehaviour : Actor, IDamageable 
{
    /// <summary>
    /// Dead has no case in Behaviour, so the loop idles on it until health ends the loop.
    /// </summary>
    private enum State
    {
        Stunned,
        Waiting,
        RangeAttack,
        CloseAttack,
        Dead
    }
   
	public TriggerLink bossTrigger;

	private State curState = State.Waiting;
	private Animation anim;

	/// <summary>
	/// The fight counts down health, not life.
	/// </summary>
	public int life;
	public int maxHealth;

	public float timeStunned = 2.0f;

	private float timeBeforeIdle;
	public string idleAnimation;
	public Vector2 minMaxBetweenIdle;

	private bool isCloseAttacking;
	public float distForCloseAttack;
	public string closeAttackAnimation;
	public Vector2 minMaxTimeBetweenClose;

	private bool isRangeAttacking;
	public float distForRangeAttack;
	public string RangeAttackAnimation;
	public GameObject groundHitObject;

	/// <summary>
	/// The ranged and close attack states share this cooldown.
	/// </summary>
	private float timeBeforeNextAttack;
	public Vector2 minMaxTimeBetweenRange;

	public OnGGDeath onDeathTrigger;

	public float timeIsStunned;
	public string stunnedAnimation;
	public string isHitAnimation;

	private float lastTimeAttacked;

	public string deathAnimation;
	
	public SpawnPoint puttySpawner;

	#region IDamageable properties

	public int defaultHealth { get { return maxHealth; } }

	/// <summary>
	/// Every write, including the one in Start, raises OnHealthChanged.
	/// </summary>
	public int health { get { return _health; } set { _health = value; if (OnHealthChanged != null) OnHealthChanged(this); } }

	public HitInfo lastHit { get { return _lastHit; } }

	public int hitsTaken { get { return _hitsTaken; } }

	public event HitEventDel OnHitTaken;

	public event HealthChangedEventDel OnHealthChanged;


	#endregion

    #region IDamageable vars

    protected int _health;
    protected HitInfo _lastHit;
    protected int _hitsTaken;

    #endregion

	/// <summary>
	/// Nothing in this class sets it back to false, so once a girder spawns, close attacks stay
	/// blocked.
	/// </summary>
	private bool isGirder;

	void Start () 
	{
		health = maxHealth;
		anim = GetComponent<Animation>();
		bossTrigger.trigger.OnTriggerTouchChange += ActivateTriggerHandler;
		puttySpawner.OnObjectDespawn += OnPuttyDeath;
	}

	void OnPuttyDeath(GameObject go)
	{
		anim.Play("GGBreakGirder");
	}

	void ActivateTriggerHandler (Trigger t)
	{
		// Unsubscribing means only the first touch starts the fight.
		bossTrigger.trigger.OnTriggerTouchChange -= ActivateTriggerHandler;
		anim.Play("IntroductionAnim");
		// This overrides any ranged attack distance set in the inspector.
		distForRangeAttack = 12.64f;
		StartCoroutine(Behaviour());
	}

	public void SpawnNewGirder()
	{
		anim.Play("GGSpawnGirder", PlayMode.StopAll);
		isGirder = true;
	}

    private IEnumerator Behaviour()
    {
		// Polls every 0.1 s so the fight starts only after the introduction and any girder spawn
		// finish.
		while (anim.IsPlaying("IntroductionAnim") || anim.IsPlaying("GGSpawnGirder"))
		{
			yield return new WaitForSeconds(0.1f);
		}
        while (health > 0)
        {
            if (!anim.IsPlaying("GGSpawnGirder") && !anim.IsPlaying("GGBreakGirder"))
            {
                switch (curState)
                {
                    case State.CloseAttack:
                        CloseAttackBehaviour();
                        break;
                    case State.RangeAttack:
                        RangeAttackBehaviour();
                        break;
                    case State.Stunned:
                        StunnedBehaviour();
                        break;
                    case State.Waiting:
                        WaitBehaviour();
                        break;
                }
            }
            yield return new WaitForEndOfFrame();
        }
        
    }

    private void WaitBehaviour()
    {
        // Any player inside ranged distance moves the boss to RangeAttack; otherwise only the idle
        // timer runs.
        if (Vector3.Distance(Player.instance.transform.position, transform.position) <= distForRangeAttack)
        {
            curState = State.RangeAttack;
        }
		else if (timeBeforeIdle <= 0f)
		{
            timeBeforeIdle = Random.Range(minMaxBetweenIdle.x, minMaxBetweenIdle.y);
            anim.Play(idleAnimation);
		}
        else 
        {
			timeBeforeIdle -= Time.deltaTime;
		}
    }

    private void RangeAttackBehaviour()
    {
        if (!isRangeAttacking)
        {
            if (timeBeforeNextAttack <= 0f)
            {
                // Close range is checked first, then leaving range sends the boss back to Waiting;
                // otherwise the ranged animation starts.
                if (Vector3.Distance(Player.instance.transform.position, transform.position) <= distForCloseAttack && !isGirder)
                {
                    curState = State.CloseAttack;
                }
                else if (Vector3.Distance(Player.instance.transform.position, transform.position) > distForRangeAttack)
                {
                    curState = State.Waiting;						
                }
                else
                {
                    isRangeAttacking = true;
                    anim.Play(RangeAttackAnimation);
                }
            }
            else
            {
                timeBeforeNextAttack -= Time.deltaTime;
            }

        }
        else
        {
            // anim.isPlaying is false only when no clip is playing, so this also waits for any
            // other clip to end.
            if (!anim.isPlaying)
            {
                isRangeAttacking = false;
                // The cooldown starts after the attack ends; in CloseAttackBehaviour it starts
                // when the attack begins.
                timeBeforeNextAttack = Random.Range(minMaxTimeBetweenRange.x, minMaxTimeBetweenRange.y);
                anim.Play(idleAnimation);
            }

        }
    }

    private void StunnedBehaviour()
    {
        // The stun lasts as long as the hit animation.
        if (!anim.isPlaying)
        {
            curState = State.Waiting;
        }
    }

	public void SpawnPutty()
	{
		puttySpawner.on = true;
	}

    private void CloseAttackBehaviour()
    {
        if (!isCloseAttacking)
        {
            if (timeBeforeNextAttack >= 0)
            {
                timeBeforeNextAttack -= Time.deltaTime;
            }
            else if (Vector3.Distance(Player.instance.transform.position, transform.position) >= distForCloseAttack)
            {
                curState = State.RangeAttack;
            }
            else if (Vector3.Distance(Player.instance.transform.position, transform.position) > distForRangeAttack)
            {
                curState = State.Waiting;
            }
            else
            {
                isCloseAttacking = true;
                anim.Play(closeAttackAnimation);
                timeBeforeNextAttack = Random.Range(minMaxTimeBetweenClose.x, minMaxTimeBetweenClose.y);
            }
        }
        else
        {
            if (!anim.isPlaying)
            {
                isCloseAttacking = false;
            }

        }
    }

    public virtual void TakeHit(HitInfo info)
    {
        if (curState != State.Dead)
        {
            // Removes one point whatever info.damage says; because the Dead state blocks later
            // hits, health stops at 0.
            health--;
            if (health == 0)
            {
                Die();
            }
            else
            {
                curState = State.Stunned;
                anim.Play(isHitAnimation);
            }
        }
    }

	/// <summary>
	/// WaitForSeconds uses scaled time, so at a time scale of 0.2 the one-second wait takes about
	/// five real seconds; the scale then rises by 0.02 per frame, about 40 frames back to 1.
	/// </summary>
	IEnumerator SlowdownDeath()
	{
		Time.timeScale = .2f;
		yield return new WaitForSeconds(1f);
		while (Time.timeScale < 1f)
		{
			Time.timeScale = Mathf.MoveTowards(Time.timeScale, 1f, .02f);
			yield return new WaitForEndOfFrame();
		}
		if (!Level.instance.paused)
		{
			Time.timeScale = 1f;
		}
		onDeathTrigger.IsDead();
	}

	private void Die()
    {
        curState = State.Dead;
		anim.Play(deathAnimation);
		// With the collider off and the Rigidbody destroyed, the boss can no longer be hit or
		// pushed.
		GetComponent<Collider>().enabled = false;
		Destroy(GetComponent<Rigidbody>());
		onDeathTrigger.IsDead();
    }

	public void ReadyUpRangeEffect()
	{
		// The effect keeps the y it was spawned at (the boss's y) but moves to the player's x and
		// z.
		GameObject hit = (GameObject)GameObject.Instantiate(groundHitObject, transform.position, Quaternion.identity);
		// Example: with the player at x 10 and moving right, the effect lands at x 12; if the
		// player is still, it lands at x 10.
		if (Player.instance.rigidbody.velocity.x > 0f)
		{
			hit.transform.position = new Vector3(Player.instance.transform.position.x + 2.0f, hit.transform.position.y, Player.instance.transform.position.z);
		}
		else if (Player.instance.rigidbody.velocity.x < 0f)
		{
			hit.transform.position = new Vector3(Player.instance.transform.position.x - 2.0f, hit.transform.position.y, Player.instance.transform.position.z);
		}
		else
		{
			hit.transform.position = new Vector3(Player.instance.transform.position.x, hit.transform.position.y, Player.instance.transform.position.z);
		}
		hit.SetActive(true);
	}

    #region Struggle

	public void PushStruggle()
	{
		// Sets the player to auto control until EndStrugglePush restores user control.
		Player.instance.controlState = CharControlState.auto;
		HitInfo hit = new HitInfo();
		hit.damage = 0;
		hit.forceMode = ForceMode.Impulse;
		// A knockback with zero damage that always pushes along negative x.
		hit.forceVect = new Vector3(-500f, 15f, 0f);
		hit.jumpOffHit = false;
		hit.hitEffectMask = (int)HitEffect.knockback;
		hit.time = Time.time;
		hit.victim = Player.instance;
		Player.instance.TakeHit(hit);
	}

	public void EndStrugglePush()
	{
		Player.instance.controlState = CharControlState.user;
	}

    #endregion

	private void OnDrawGizmos()
	{
		// The previous Gizmos colour is restored afterward.
		Color old = Gizmos.color;
		Gizmos.color = new Color(1f, 0f, 0f, 0.3f);
		Gizmos.DrawSphere(transform.position, distForRangeAttack);

		Gizmos.color = new Color(0f, 1f, 0f, 0.3f);
		Gizmos.DrawSphere(transform.position, distForCloseAttack);
		Gizmos.color = old;
	}
}
