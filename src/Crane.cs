/*
 * Drives a boss crane that walks along the x axis, picks attack animations, deals damage through
 * sphere checks and takes damage on a highlighted weak spot. Each frame, Update moves the crane
 * while a walk animation plays and starts the first ability whose range, cooldown and health band
 * all pass. While a fist index is switched on, Update hits actors overlapping that damage filter's
 * spheres. TakeHit lowers health and either flickers the current weak spot or releases it, so the
 * hint coroutine picks another. At zero health the crane walks back to deathLocation and runs a
 * timed death sequence; the player's resetEnemies event restores it unless it is already dead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Crane : Actor, IDamageable
{
	#region Public variables

	[System.Serializable]
	public class DamageFilter
	{
		public GameObject parent;
		/// <summary>
		/// Each entry's x, y and z give a sphere centre offset from parent, or from the crane when
		/// parent is null; w gives the radius. Update and OnDrawGizmos both read the entries this
		/// way.
		/// </summary>
		public List<Vector4> fistList;

		[HideInInspector]
		public int numOfHits = 0;
		public int totalHits = 1;
		public LayerMask hitLayer;
		public HitFilter hitFilter;
	}

	[System.Serializable]
	public class AbilityInfo
	{
		public string animationName;
		public int triggerRange;
		/// <summary>
		/// Each entry is an inclusive band with x as the upper bound and y as the lower bound. For
		/// example, (1000, 500) admits health 700 but not 400.
		/// </summary>
		public List<Vector2> healthRange;
		public float cooldown;

		[HideInInspector]
		public float startTime;
	}

	[System.Serializable]
	public class targetSpot
	{
		public tk2dSprite sprite;
		public Collider collider;
		public ParticleSystem targettingPart;
		public ParticleSystem hitPart;
	}

	private Animation craneAnimator;

	public int _health = 1000;
	/// <summary>
	/// Where the crane should end up when it's dying.
	/// </summary>
	public Transform deathLocation;

	public float moveSpeed = 5.0f;

    public ProgressBar healthBar;
	public Trigger startingTrigger;
	public List<Actor> targets;
	public List<AbilityInfo> abilities;
	public List<DamageFilter> dmgFilters;
	public bool showFistGizmos;
	public bool showTriggerGizmos;

	public AudioSource moveSoundPlayer;
	public AudioSource engineSoundPlayer;
	public AudioClip backwardMoveSound;
	public AudioClip forwardMoveSound;
	public AudioClip crusherHitSound;
	public AudioClip crusherSwingSound;
	public AudioClip explosionSound;
	public AudioClip vroomSound;
	public AudioClip shutDownSound;
	public AudioClip deathExplosionSound;
	public AudioClip hitPartNotif;

	#endregion

	#region Private variables

	private int _defaultHealth;
	private bool _invincible;
	private bool _dying;
	private bool _dead;
	private Vector3 _defaultPosition;
	private Actor _target;

	private HitInfo _lastHit;
	private int _hitsTaken;

	/// <summary>
	/// Holds 1-based indices into dmgFilters; Update skips values of 0 or less.
	/// </summary>
	private List<int> activeFists;

	public Trigger triggerSupervisor;

	/// <summary>
	/// While dying, this stays false until the animation playing at death ends, so the walk back
	/// does not cut that animation off.
	/// </summary>
	private bool otherAnimationFinished;

	#endregion

	#region Properties

	public int defaultHealth { get { return _defaultHealth; } }

	public int health { get { return _health; } set { _health = value; } }
	public HitInfo lastHit { get { return _lastHit; } }
	public int hitsTaken { get { return _hitsTaken; } }

	#endregion
	#region Events

	public event HitEventDel OnHitTaken;

	public event HealthChangedEventDel OnHealthChanged;

	#endregion

	/// <summary>
	/// Caches the defaults that reset restores. It needs at least one entry in possibleHitParts,
	/// because the first part's sprite colour becomes the neutral flash colour, and at least one
	/// entry in targets.
	/// </summary>
	public new void Start()
	{
		craneAnimator = GetComponent<Animation>();

		flashingColorA = possibleHitParts[0].sprite.color;
		flashingColorB = new Color(1f, 0f, 0f, 1f);
		flashingColorC = new Color(0f, 1f, 0f, 1f);
		if(!AudioManager.Instance.MuteSound)
		{
			engineSoundPlayer.loop = true;
			engineSoundPlayer.Play();
			// SoundVolume is divided by 100, so a setting of 50 gives a volume of 0.5.
			engineSoundPlayer.volume = AudioManager.Instance.SoundVolume / 100f;
			moveSoundPlayer.volume = AudioManager.Instance.SoundVolume / 100f;
		}
		_defaultHealth = _health;
		_defaultPosition = transform.position;

		_invincible = false;
		_dying = false;
		_dead = false;
		_target = targets[0];

		_lastHit = null;
		_hitsTaken = 0;

		activeFists = new List<int>();

		otherAnimationFinished = false;

		if(healthBar != null)
		{
			healthBar.OnStart();
			healthBar.progress = (float)_health / (float)_defaultHealth;
		}

		foreach(DamageFilter df in dmgFilters)
			df.hitFilter.Init(1);

		foreach(AbilityInfo ai in abilities)
			ai.startTime = -100.0f;

		Player.instance.resetEnemies += reset;
	}

	/// <summary>
	/// When the crane is not dead, restores health, position, target and cooldowns. Once it is
	/// dead, it only touches triggerSupervisor again, as the death sequence does.
	/// </summary>
	void reset()
	{
		if(!_dead)
		{
			_health = _defaultHealth;

			if(healthBar != null)
				healthBar.progress = (float)_health / (float)_defaultHealth;

			transform.position = _defaultPosition;

			_invincible = false;
			_dying = false;
			_dead = false;
			_target = targets[0];

			_lastHit = null;
			_hitsTaken = 0;

			otherAnimationFinished = false;

			foreach(AbilityInfo ai in abilities)
				ai.startTime = -100.0f;
		}
		else
		{
			triggerSupervisor.Touch();
		}
	}

	/// <summary>
	/// Plays an explosion every 0.5 to 0.6 seconds while Update moves the crane back toward
	/// deathLocation. It stops the move sound once the crane passes that x.
	/// </summary>
	IEnumerator dyingAnimRoutine()
	{
		while(transform.position.x <= deathLocation.position.x)
		{
			playAnExplosion();
			yield return new WaitForSeconds(Random.Range(0.5f,0.6f));
		}
		moveSoundPlayer.Stop();
	}

	void playAnExplosion()
	{
		deathExplosionSystem.Play();
		AudioManager.PlaySound(explosionSound,transform.position);
		cameraEffectAdditions.Instance.shakeCamera(0.015f,0.1f);
	}

	public ParticleSystem deathExplosionSystem;
	public ParticleSystem deathSmokeParticles;
	public ParticleSystem smashHitEffect;
	public ParticleSystem fapjackLandEffect;

	/// <summary>
	/// Start the composite death animation.
	/// </summary>
	IEnumerator deathAnimation()
	{
		deathCameraAction.resetAfterTime = true;
		playAnExplosion();
		craneAnimator.Play("DeathSwing");
		craneAnimator.wrapMode = WrapMode.Once;

		for(int x=0;x<3;x++)
		{
			playAnExplosion();
			yield return new WaitForSeconds(0.5f);
		}

		Time.timeScale = 0.3f;
		float forBetweenExp = 0.1f;
		for(int x=0;x<6;x++)
		{
			playAnExplosion();
			yield return new WaitForSeconds(forBetweenExp);
			forBetweenExp -= 0.01f;
		}


		// This leaves the time scale alone while the level is paused, so unpausing keeps control
		// of it.
		if(!Level.instance.paused)
			Time.timeScale = 1.0f;
		craneAnimator.Stop();

		LeanTween.moveLocal(craneBall.gameObject,new Vector3(-40f,37.7f,0.03f),0.5f);
		dropPieces();
		explosionEffect.Play();
		cameraEffectAdditions.Instance.shakeCamera(new Vector2(-1f,1f),2f,0.3f);
		AudioManager.PlaySound(deathExplosionSound,transform.position);
		yield return new WaitForSeconds(0.8f);
		_dying = false;
		// Setting _dead makes Update return at once and makes reset only touch the supervisor.
		_dead = true;
		triggerSupervisor.Touch();
		yield return new WaitForSeconds(1f);
		fapjackLandEffect.Play();
		yield return new WaitForSeconds(0.9f);
		switchBallSprite();
		if(OnFireDeathParticles != null)
			OnFireDeathParticles.gameObject.SetActive(true);
	}

	public List<Rigidbody> partToExplode;

	/// <summary>
	/// Detaches each rigidbody and gives it a velocity change of about -12 to -10 on x and 10 to 12
	/// on y. All the pieces are hidden one second later.
	/// </summary>
	public void dropPieces()
	{
		for(int x=0;x<partToExplode.Count;x++)
		{
			partToExplode[x].transform.parent = null;
			partToExplode[x].isKinematic = false;
			partToExplode[x].useGravity = true;
			partToExplode[x].AddForceAtPosition(new Vector3(Random.Range(-10f,-12f),Random.Range(10f,12f),0f),transform.position,ForceMode.VelocityChange);
		}
		StartCoroutine(waitAndHide());
	}

	IEnumerator waitAndHide()
	{
		yield return new WaitForSeconds(1f);
		for(int x=0;x<partToExplode.Count;x++)
		{
			partToExplode[x].gameObject.SetActive(false);
		}
	}

	public void unparentMe(Transform _transform)
	{
		_transform.parent = null;
	}

	public void startDeathParticles()
	{
		AudioManager.PlaySound(shutDownSound,transform.position);
		deathSmokeParticles.Play();
	}

	public void playSmashEffectEvent()
	{
		smashHitEffect.Play();
		AudioManager.PlaySound(crusherHitSound,transform.position);
	}

	public void playSwooshSound()
	{
		AudioManager.PlaySound(crusherSwingSound,transform.position);
	}

	public GameObject[] chainParts;
	public CraneChain chainScript;
	public ParticleSystem chainBreak;

	/// <summary>
	/// Stops the chain script and hides every chain part.
	/// </summary>
	public void BreakChain()
	{
		chainBreak.Play();
		cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.2f,0.2f),3f,0.1f);
		chainScript.enabled = false;
		for(int x=0;x<chainParts.Length;x++)
		{
			chainParts[x].SetActive(false);
		}
	}

	public override void Update()
	{
		// The crane stays idle until startingTrigger, when one is assigned, has been touched.
		if(_dead || (startingTrigger != null && !startingTrigger.triggerTouched))
			return;

		// The hint loop starts once, when the third target is current and the player is within 9
		// units on x. This needs targets to have at least three entries.
		if(_target == targets[2] && !hintStarted)
		{
			if(Mathf.Abs(transform.position.x - Player.instance.transform.position.x) < 9f)
			{
				hintStarted = true;
				StartCoroutine(hintAnimations());
			}
		}
		
		// WalkBack moves the crane toward +x and WalkForward toward -x, at moveSpeed units per
		// second. Left of leftLimitObject, the crane moves only while dying. If checkCollision
		// reports a blocker, the crane falls back to Ready and can be damaged again.
		if(transform.position.x > leftLimitObject.transform.position.x || _dying)
		{
			if(craneAnimator.IsPlaying("WalkForward") || craneAnimator.IsPlaying("WalkBack"))
			{
				float movDir = 0.0f;
				movDir = craneAnimator.IsPlaying("WalkBack") == true ? moveSpeed : moveSpeed * -1.0f;
				if(checkCollision())
				{
					transform.position = transform.position + new Vector3(Time.deltaTime * movDir, 0.0f, 0.0f);
				}
				else
				{
					craneAnimator.CrossFade("Ready");
					_invincible = false;
				}
			}
		}
		// The clip comparison stops the move loop from restarting every frame; it switches only
		// when the walk direction changes.
		if(moveSoundPlayer.clip != backwardMoveSound && !AudioManager.Instance.MuteSound && GetComponent<Animation>().IsPlaying("WalkBack"))
		{
			moveSoundPlayer.clip = backwardMoveSound;
			moveSoundPlayer.Play();
		}
		else if(moveSoundPlayer.clip != forwardMoveSound && !AudioManager.Instance.MuteSound && !GetComponent<Animation>().IsPlaying("WalkBack"))
		{
			moveSoundPlayer.clip = forwardMoveSound;
			moveSoundPlayer.Play();
		}

		// Pins the crane to a fixed height of 3.87 and to z = 0 every frame.
		if(transform.position.y != 3.87f)
		{
			transform.Translate(0.0f,3.87f - transform.position.y,0.0f);
		}

		if(transform.position.z != 0)
		{
			transform.Translate(0.0f,0.0f,-transform.position.z);
		}

		// The dying branch returns before the abilities and fists run. The death sequence starts
		// once, on reaching deathLocation. Before that, the crane waits for its current animation
		// to finish and then walks back.
		if(_dying && !deathAnimationStarted)
		{
			if(transform.position.x >= deathLocation.position.x)
			{
				if(!deathAnimationStarted)
				{
					deathCameraAction.resetAfterTime = true;
					deathCameraAction.resetTime = 2.8f;
					deathCameraTrigger.Touch();
					startDeathParticles();
					deathAnimationStarted = true;
					StartCoroutine(deathAnimation());
				}
			}
			else
			{
				if(otherAnimationFinished)
				{
					craneAnimator.CrossFade("WalkBack");
				}
				else
				{
					if(!craneAnimator.isPlaying)
					{
						otherAnimationFinished = true;
					}
				}
			}

			return;
		}
		else
		{
			// The first frame with health at or below 0 starts dying. The crane also becomes
			// invincible, so later hits no longer lower health.
			if(_health <= 0)
			{
				_invincible = true;
				_dying = true;
				resetColor();
				StartCoroutine(dyingAnimRoutine());
				return;
			}
		}

		// When the current target is deactivated, the next target in the list takes over; on the
		// last one the index stays put.
		if(!_target.gameObject.activeInHierarchy)
		{
			int index = targets.IndexOf(_target);
			_target = targets[(index + 1 >= targets.Count ? index : index + 1)];
		}

		if(!craneAnimator.isPlaying && !_dead)
		{
			// Abilities are tried in list order, so earlier entries take priority, and only one
			// starts per idle frame.
			foreach(AbilityInfo info in abilities)
			{
				if(checkAbility(info))
				{
					craneAnimator.CrossFade(info.animationName);
					info.startTime = Time.time;
					break;
				}
			}
		}

		foreach(int fistNumber in activeFists)
		{
			if(fistNumber <= 0)
				continue;

			DamageFilter filter = dmgFilters[fistNumber-1];
			foreach(Vector4 vec in filter.fistList)
			{
				// The hit cap is checked before each sphere, not before each collider, so several
				// actors inside one sphere can all be hit in the same pass.
				if(filter.numOfHits >= filter.totalHits)
					continue;

				Vector3 point = (filter.parent == null ? transform.position : filter.parent.transform.position) + new Vector3(vec.x, vec.y, vec.z);
				Collider[] colliders = Physics.OverlapSphere(point, vec.w, filter.hitLayer);

				for(int i = 0; i != colliders.Length; ++i)
				{
					Actor actor = colliders[i].GetComponent<Actor>();
					if(actor != null && actor != this && actor is IDamageable)
					{
						//Fill in Hit Info
						Vector3 hitpos = actor.GetComponent<Collider>().ClosestPointOnBounds(transform.position);

						HitInfo info = new HitInfo();
						info.attacker = this;
						info.victim = actor;
						info.time = Time.time;
						info.hitEffectMask = filter.hitFilter.hitEffectMask;
						info.hitPoint = hitpos;
						info.forceMode = filter.hitFilter.forceMode;
						info.forceVect = filter.hitFilter.forceVector;
						info.buildsCombo = false;
						info.attackAbil = null;
						info.damage = filter.hitFilter.damage;

						(actor as IDamageable).TakeHit(info);
						filter.numOfHits++;
					}
				}
			}
		}
	}

	/// <summary>
	/// Re-tags every pooled weak spot as Stopper, which checkCollision ignores.
	/// </summary>
	void switchOffCollision()
	{
		foreach(targetSpot s in possibleHitParts)
		{
			s.collider.tag = "Stopper";
		}
	}

	public bool flickering = false;

	Color flashingColorA;
	Color flashingColorB;
	Color flashingColorC;

	/// <summary>
	/// Runs on a hit that does not switch the spot: it alternates the spot between the neutral
	/// colour and red eight times, 0.05 seconds apart. The colour reset at the end runs even when a
	/// flicker is already in progress.
	/// </summary>
	IEnumerator flicker()
	{
		if(!_dead)
		{
			if(!flickering)
			{
				flickering = true;
				
				if(curSpot != null)curSpot.hitPart.Play();
				for(int counter = 0;counter<8;counter++)
				{
					if(curSpot != null)
					{
						if(curSpot.sprite.color == flashingColorA)
						{
							curSpot.sprite.color = flashingColorB;
						}
						else
						{
							curSpot.sprite.color = flashingColorA;
						}
						yield return new WaitForSeconds(0.05f);
					}
				}
			}
			if(curSpot != null)
			curSpot.sprite.color = flashingColorA;
			resetColor();
			flickering = false;
		}
	}

	bool hintStarted = false;

	/// <summary>
	/// Holds the weak spot currently highlighted; while set, it is removed from possibleHitParts
	/// and tagged Crane.
	/// </summary>
	targetSpot curSpot;

	/// <summary>
	/// Loops while health is above zero. With no current spot, it takes one from the pool, tags it
	/// Crane and flashes it green 32 times, about 1.6 seconds. Otherwise it repeats a 16-flash hint
	/// every 5 seconds. waitForSwitch clears curSpot to force a new pick.
	/// </summary>
	IEnumerator hintAnimations()
	{
		curSpot = null;
		float lastTimeFlashed = 0f;
		while(health > 0)
		{
			if(curSpot == null)
			{
				int chosen = Random.Range(0,possibleHitParts.Count - 1);
				curSpot = possibleHitParts[chosen];
				curSpot.targettingPart.Play();

				possibleHitParts.RemoveAt(chosen);
				switchOffCollision();

				curSpot.collider.tag = "Crane";
				AudioManager.PlaySound(hitPartNotif,transform.position);
				lastTimeFlashed = Time.time;

				for(int counter = 0;counter<32;counter++)
				{
					if(curSpot != null)
					{
						if(curSpot.sprite.color == flashingColorA)
						{
							curSpot.sprite.color = flashingColorC;
						}
						else
						{
							curSpot.sprite.color = flashingColorA;
						}
					}
					else
					{
						resetColor();
					}
					yield return new WaitForSeconds(0.05f);
				}
			}
			else
			{
				if(Time.time - lastTimeFlashed > 5f)
				{
					lastTimeFlashed = Time.time;
					for(int counter = 0;counter<16;counter++)
					{
						if(curSpot != null)
						{
							if(curSpot.sprite.color == flashingColorA)
							{
								curSpot.sprite.color = flashingColorC;
							}
							else
							{
								curSpot.sprite.color = flashingColorA;
							}
						}

						else
						{
							resetColor();
						}
						yield return new WaitForSeconds(0.05f);
					}
				}
			}

			if(curSpot != null)curSpot.sprite.color = flashingColorA;

			yield return new WaitForSeconds(0.1f);
		}
	}

	void resetColor()
	{
		foreach(targetSpot s in possibleHitParts)
		{
			s.sprite.color = flashingColorA;
		}
		if(curSpot != null)
			curSpot.sprite.color = flashingColorA;
	}

	/// <summary>
	/// Releases the current spot and clears curSpot so the hint loop picks another. It returns the
	/// old spot to the pool only after a new one is chosen, so the same spot cannot be picked twice
	/// in a row.
	/// </summary>
	IEnumerator waitForSwitch()
	{
		targetSpot make;
		make = curSpot;
		curSpot.collider.tag = "Stopper";
		resetColor();
		curSpot = null;
		switchOffCollision();

		while(curSpot == null)
		{
			yield return new WaitForSeconds(0.1f);
		}

		possibleHitParts.Add(make);
	}

	public GameObject craneFapBall;
	public List<targetSpot> possibleHitParts;

	bool deathAnimationStarted = false;

	public void playEngineVroomSound()
	{
		AudioManager.PlaySound(vroomSound,transform.position);
	}

	public void switchBallSprite()
	{
		craneFapBall.GetComponent<Renderer>().enabled = false;
	}

	public GameObject craneBall;
	public CameraAction deathCameraAction;
	public Trigger deathCameraTrigger;
	public ParticleSystem explosionEffect;

	public GameObject leftLimitObject;

	/// <summary>
	/// Starts at 0.1, rises by 0.2 for each hit that only flickers and drops back to 0.1 on a
	/// switch. For example, 0.1, 0.3, 0.5, 0.7, 0.9, then 1.1, which Random.value can never exceed,
	/// so the sixth hit in a row always switches.
	/// </summary>
	private float chanceToSwitchPart = 0.1f;

	/// <summary>
	/// Returns false when the sphere at offset (2, 6, 0) with radius 6 touches any non-trigger
	/// collider that is not tagged Character or Stopper and does not share the crane's tag. No
	/// layer mask is used.
	/// </summary>
	private bool checkCollision()
	{
		bool ret = true;

		Collider[] colliders = Physics.OverlapSphere(transform.position + new Vector3(2.0f, 6.0f, 0.0f), 6.0f);
		foreach(Collider c in colliders)
		{
			if(c.tag != this.tag)
            {
                if(c.tag != "Character")
				{
					if(!c.isTrigger)
					{
						if(c.tag != "Stopper")
						{
					        ret = false;
						}
					}
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// An ability passes when the target is within triggerRange of the point offset (2, 4, 0), its
	/// cooldown has elapsed and health lies in at least one band. An empty healthRange never
	/// passes.
	/// </summary>
	private bool checkAbility(AbilityInfo ability)
	{
		bool ret = true;
		{
			bool valid = true;

			valid &= Vector3.Distance(_target.transform.position, transform.position + new Vector3(2.0f, 4.0f, 0.0f)) < ability.triggerRange;
			valid &= Time.time - ability.startTime > ability.cooldown;

			int counter = 0;
			for(; counter < ability.healthRange.Count; counter++)
			{
				if(_health <= ability.healthRange[counter].x && _health >= ability.healthRange[counter].y)
				{
					valid &= ret;
					break;
				}
			}
			
			if(counter == ability.healthRange.Count)
			{
				valid = false;
			}
			
			ret = valid;
		}
		return ret;
	}

	#region Public functions

	/// <summary>
	/// Ignores duplicates, so a fist index is processed once per frame.
	/// </summary>
	public void turnOnDamageFilter(int fistNumber)
	{
		if(!activeFists.Contains(fistNumber))
			activeFists.Add(fistNumber);
	}

	/// <summary>
	/// Resetting numOfHits lets the filter hit again the next time it is switched on.
	/// </summary>
	public void turnOffDamageFilter(int fistNumber)
	{
		if(activeFists.Contains(fistNumber))
		{
			activeFists.Remove(fistNumber);
			dmgFilters[fistNumber-1].numOfHits = 0;
		}
	}

	public void turnOnInvincible() { _invincible = true; }
	public void turnOffInvincible() { _invincible = false; }

	/// <summary>
	/// Counts and records the hit even while invincible. Health may go below zero; the death check
	/// happens in Update.
	/// </summary>
	public void TakeHit(HitInfo info)
	{
		_hitsTaken++;
		_lastHit = info;

		if(!_invincible)
		{
			_health -= info.damage;

			if(healthBar != null)
				healthBar.progress = (float)_health / (float)_defaultHealth;

			if(Random.value <= chanceToSwitchPart)
			{
				StartCoroutine(waitForSwitch());
				chanceToSwitchPart = 0.1f;
			}
			else
			{
				StartCoroutine(flicker());
				chanceToSwitchPart += 0.2f;
			}
		}
	}

	#endregion

	/// <summary>
	/// The blue spheres match checkAbility's range test, and the green sphere matches
	/// checkCollision's sphere.
	/// </summary>
	public void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		if(showFistGizmos)
		{
			foreach(DamageFilter filter in dmgFilters)
			{
				foreach(Vector4 vec in filter.fistList)
				{
					Vector3 point = (filter.parent == null ? transform.position : filter.parent.transform.position) + new Vector3(vec.x, vec.y, vec.z);
					Gizmos.DrawWireSphere(point, vec.w);
				}
			}
		}
		Gizmos.color = Color.blue;
		if(showTriggerGizmos)
		{
			foreach(AbilityInfo ai in abilities)
			{
				Gizmos.DrawWireSphere(transform.position + new Vector3(2.0f, 4.0f, 0.0f), ai.triggerRange);
			}
		}

		Gizmos.color = Color.green;
		if(showTriggerGizmos)
		{
			Gizmos.DrawWireSphere(transform.position + new Vector3(2.0f, 6.0f, 0.0f), 6.0f);
		}
	}

	public ParticleSystem OnFireDeathParticles;

}
