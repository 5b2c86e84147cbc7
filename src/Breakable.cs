/*
 * Models a destructible object with health. Hits arrive through TakeHit, either from other code,
 * from collisions with actors allowed to break environments, or from rigidbodies entering listed
 * triggers, and attacker type filters are checked before health drops. The health setter keeps the
 * sprite's damage frame and OnHealthChanged listeners in step. Reaching zero health calls Break,
 * which hands the object back to its spawn point, releases and pushes the fragment pieces, plays
 * sound and effects, drops pickups and updates counters and combo. Spawn restores health, pose and
 * physics from the spawn point so the object can be reused.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(BoxCollider))]
public class Breakable : PhysicsActor, IDamageable, ISpawnable
{
    #region Members

    private tk2dSpriteAnimator spriteAnimator;

    [SerializeField]
    protected int _defaultHealth = 50;
    private int _health;
    protected HitInfo _lastHit;
    protected int _hitsTaken;
    protected SpawnPoint _spawnPoint;

    public BreakablePiece[] pieces;

    public AudioClip[] randomBreakSounds;
    public AudioClip breakSound;

    /// <summary>
    /// Once true, TakeHit, the trigger handler and further breaking are all shut off until Spawn or
    /// OnStart clears it.
    /// </summary>
    private bool _broken = false;

    protected Actor otherA;

    public HitFilter[] hitFilters;

    public float forceToDamage = 1;
    public float minTimeBetweenHits = 1;

    public DamageMeterType damageMeterType = DamageMeterType.small;

    public string breakEffectName = string.Empty;

    public bool achievementWall = false;
    public bool achievementCrate = false;

    public List<Trigger> damagingTriggers = new List<Trigger>();

    /// <summary>
    /// Maps an attacker's exact runtime type to the filter that governs it, so a subclass is only
    /// matched when its own type is listed.
    /// </summary>
    protected Dictionary<System.Type, HitFilter> filters = new Dictionary<System.Type, HitFilter>();

    /// <summary>
    /// The minimum and maximum amounts of currency to drop.
    /// </summary>
    public int[] currencyDropRange = new int[2];

    /// <summary>
    /// The amount of health to drop.
    /// </summary>
    public int healthDropAmount = 20;

    #endregion

    #region Events

    public event HitEventDel OnHitTaken;
    public event HealthChangedEventDel OnHealthChanged;
    public event SpawnEventDel OnSpawn;
    public event SpawnEventDel OnDespawn;

    #endregion

    #region Properties

    public int defaultHealth
    {
        get { return _defaultHealth; }
    }
    public int health
    {
        get { return _health; }
        set
        {
            _health = value;

            // Picks a damage frame in proportion to lost health; with 50 default health, 20 health
            // and 5 frames it gives (1 - 0.4) * 5 = 3, and zero or negative health clamps to the
            // last frame. The animator found in Awake must exist before health is set.
            spriteAnimator.SetFrame(Mathf.Clamp((int)((1 - healthPercent) * spriteAnimator.TotalFrames), 0, spriteAnimator.TotalFrames - 1));

            if (OnHealthChanged != null)
                OnHealthChanged(this);
        }
    }
    public float healthPercent
    {
        get
        {
            // Can go below zero, since TakeHit subtracts damage without a floor.
            return (float)health / (float)_defaultHealth;
        }
    }
    public HitInfo lastHit
    {
        get { return _lastHit; }
    }
    public int hitsTaken
    {
        get { return _hitsTaken; }
    }
    public SpawnPoint spawnPoint
    {
        get { return _spawnPoint; }
        set
        {
            _spawnPoint = value;
        }
    }
    public bool broken
    {
        get { return _broken; }
        set
        {
            _broken = value;
        }
    }

    #endregion

    #region Methods

    public enum DamageMeterType {small = 0, medium = 1, large = 2}

    public override void Awake()
    {
        base.Awake();
        spriteAnimator = GetComponent<tk2dSpriteAnimator>();

        if (spriteAnimator == null)
        {
            Debug.LogError(this + " is missing tk2d sprite animator.");
        }

        if (GetComponent<Collider>() == null)
            Debug.LogError(this.ToString() + " does not have a collider, it must have one!");
    }

    /// <summary>
    /// On start, initialize filters, default health, and damaging triggers.
    /// </summary>
    public override void OnStart()
    {

        base.OnStart();
        rotLocked = false;

        //If we have filters, prepare a hash table dictionary for easy filtering.
        if (hitFilters != null)
        {
            // When two filters list the same type, the later filter replaces the earlier one.
            for (int i = 0; i < hitFilters.Length; i++)
            {
                hitFilters[i].Init(i);
                foreach (Type type in hitFilters[i].actorTypeList)
                {
                    if (!filters.ContainsKey(type))
                        filters.Add(type, hitFilters[i]);
                    else
                        filters[type] = hitFilters[i];
                }
            }
        }


        broken = false;
        // Setting health through the property also sets the first sprite frame and notifies
        // listeners.
        health = _defaultHealth;

        //Subscribe to triggers
        foreach (Trigger trigger in damagingTriggers)
        {
            trigger.OnTriggerTouchChange += DamagingTriggerHandler;
        }

        //Disable pieces to avoid ridiculous number of objects in the scene.
        for (int i = 0; i < pieces.Length; i++)
        {
            // Pieces stay disabled and parented until Break turns them on.
            if (pieces[i] == null)
            {
                Debug.LogError(this + " has null breakable pieces.");
                continue;
            }
            pieces[i].SetActive(false);
        }
    }

    /// <summary>
    /// Spawn the breakable back into the scene.
    /// </summary>
    public virtual void Spawn()
    {
        // Restores the object to the spawn point's pose and its default gravity and kinematic
        // state so a reused breakable starts fresh; spawnPoint must be set first.
        clearVelFirst = true;

        ClearForces();
        health = _defaultHealth;
        _hitsTaken = 0;
        gameObject.transform.position = spawnPoint.transform.position;
        gameObject.transform.rotation = spawnPoint.transform.rotation;
        gameObject.SetActive(true);
        rigidbody.useGravity = defaultGravity;
        rigidbody.isKinematic = defaultKinematic;
        for (int i = 0; i < pieces.Length; i++)
        {
            pieces[i].SetActive(false);
        }

        broken = false;

        if (OnSpawn != null)
            OnSpawn();
    }


    /// <summary>
    /// DeSpawn the breakable.
    /// </summary>
    public virtual void DeSpawn()
    {
        gameObject.SetActive(false);

        if (OnDespawn != null)
            OnDespawn();
    }

    /// <summary>
    /// Break this breakable.
    /// </summary>
    public virtual void Break()
    {
        // Fragments are released after the object is handed back, so the pieces fly while the
        // whole object is gone.
        spawnPoint.DeSpawnObject(gameObject);
		Level.instance.camController.ForceRemoveSecondaryFocus(gameObject);

        //Activate break pieces
        for (int i = 0; i < pieces.Length; i++)
        {
            // Passing true pushes each piece at the point on its bounds nearest the hit point, and
            // false pushes it at its own centre.
            pieces[i].SetActive(true);

			//If this breakable was instantly broken, apply the force to the entire object, not the center of each fragment.
			pieces[i].AddForceAtPosition(lastHit, hitsTaken > 0);
        }

        broken = true;

        if (breakSound != null)
        {
						// When random sounds are listed, one of them replaces breakSound, but only
						// when breakSound was already set.
						if (randomBreakSounds.Length > 0)
							breakSound = randomBreakSounds[UnityEngine.Random.Range(0,randomBreakSounds.Length)];
						AudioManager.PlaySound(breakSound, transform.position);
        }

        if (breakEffectName != string.Empty)
        {
            EffectManager.FireEffect(breakEffectName, this.transform.position, Vector3.one, this.transform.rotation);

        }

        // The health amount is split across the manager's health pickup types, each taking as many
        // whole units as still fit; 20 with types worth 15 then 5 drops one of each.
        DropPickUps(PickupManager.instance.GetHealthBreakdown(healthDropAmount));

        if (currencyDropRange.Length > 0)
        {
            // The upper bound is exclusive, so a range of [5, 10] drops 5 to 9, and [0, 0] drops
            // nothing.
            int currencyAmount = UnityEngine.Random.Range(currencyDropRange[0], currencyDropRange[1]);

            if (currencyAmount > 0)
            {
                DropPickUps(PickupManager.instance.GetCurrencyBreakdown(currencyAmount));
            }
        }

        SaveManager.broken += 1;

        // Larger breakables add more to the combo's damage points, using the meter type's value of
        // 0, 1 or 2.
        if (Player.instance.comboCounter != null && Player.instance.comboCounter.comboStarted)
            Player.instance.comboCounter.IncDamgePoint((int)damageMeterType);

        // Crate and wall totals only count breaks where the player dealt the final hit.
        if (lastHit != null && lastHit.attacker is Player)
        {
            if (achievementCrate)
                SteamManager.StatsAndAchievements.TotalCrateSmashed += 1;
            if (achievementWall)
                SteamManager.StatsAndAchievements.TotalWallSmashed += 1;
        }
    }

    private void DropPickUps(PickupSetReturn[] pickupsToDrop)
    {
        Vector3 pos = Vector3.zero;
        Pickup totalCurrency;
        for (int i = 0; i < pickupsToDrop.Length; i++)
        {
            for (int x = 0; x < pickupsToDrop[i].amountToSpawn; x++ )
            {
                // Each pickup lands at a random x and y inside this collider's bounds, on the z =
                // 0 plane.
                pos.x = UnityEngine.Random.Range(GetComponent<Collider>().bounds.min.x, GetComponent<Collider>().bounds.max.x);
                pos.y = UnityEngine.Random.Range(GetComponent<Collider>().bounds.min.y, GetComponent<Collider>().bounds.max.y);
                pos.z = 0;

                // A null return means no pickup of that name was free, so that one is skipped.
                totalCurrency = PickupManager.instance.AddPickupAt(pickupsToDrop[i].pickupName, pos);

                if (totalCurrency != null && lastHit != null)
                {
                    // Pickups are thrown along the final hit's direction, scaled by each pickup's
                    // own impulse factor.
                    totalCurrency.GetComponent<Rigidbody>().AddForce(lastHit.forceVect.normalized * totalCurrency.impulseFactor, ForceMode.Impulse);
                }
            }
        }
    }

    /// <summary>
    /// Damages this breakable when a moving object enters a damaging trigger.
    /// </summary>
    protected void DamagingTriggerHandler(Trigger t)
    {
        // Only entering bodies that have a rigidbody do damage.
        if (!broken && t.state == TriggerState.Enter && t.instigator != null && t.instigator.GetComponent<Rigidbody>() != null)
        {
            HitInfo hit = new HitInfo();
            hit.attacker = t.instigator.GetComponent<Actor>();
            hit.victim = this;
            hit.hitPoint = transform.position;
            // Damage is the body's speed times forceToDamage, cut down to a whole number, so a
            // speed of 12.7 with a factor of 1 deals 12.
            hit.damage = (int)(t.instigator.GetComponent<Rigidbody>().velocity.magnitude * forceToDamage);
            hit.forceMode = ForceMode.Impulse;
            hit.forceVect = t.instigator.GetComponent<Rigidbody>().velocity * .5f;
            TakeHit(hit);
        }
    }

    /// <summary>
    /// Takes a hit.
    /// </summary>
    /// <param name="info">The info of the hit.</param>
    public virtual void TakeHit(HitInfo info)
    {
        // Hits are accepted when there are no filters, or when the attacker's exact type has a
        // filter whose hit effect mask passes Masks.MaskContainsAny against this hit's mask. Hits
        // with no attacker are always ignored.
        if (!broken && info.attacker != null && (filters.Count == 0 || (filters.ContainsKey(info.attacker.GetType()) && Masks.MaskContainsAny(info.hitEffectMask, filters[info.attacker.GetType()].hitEffectMask))))
        {
            // Counted and stored before the health change, so Break and listeners see this hit as
            // lastHit.
            _hitsTaken++;
            _lastHit = info;
            int dmg = info.damage;

            health -= dmg;

            //Apply forces
            if (rigidbody != null)
            {
                AddForce(info.forceMode, info.forceVect, info.hitPoint);
            }

            if (health <= 0)
            {
                Break();

                // When an enemy that the player last hit smashes this object, the player is
                // credited with a combo-building heavy flinch hit.
                if (lastHit.attacker is Enemy && ((Enemy)lastHit.attacker).hitsTaken > 0 && ((Enemy)lastHit.attacker).lastHit.attacker is Player)
                {
                    HitInfo objectHit = new HitInfo();
                    objectHit.time = Time.time;
                    objectHit.buildsCombo = true;
                    objectHit.attacker = lastHit.attacker;
                    objectHit.victim = this;

                    objectHit.hitEffectMask = (int)HitOtherEffect.heavyFlinch;
                    Player.instance.AttackEvent(ref objectHit);
                }
            }
        }
    }

    protected override void OnCollisionEnter(Collision col)
    {
        base.OnCollisionEnter(col);
        //If this is an actor that can break environments
        otherA = col.gameObject.GetComponent<Actor>();
        // Only actors flagged to break environments can damage this object by collision.
        if (otherA != null && otherA.canBreakEnvironment)
        {
            if (filters.Count == 0 || filters.ContainsKey(otherA.GetType()))
            {
                //Check min time between hits
                if (hitsTaken > 0 && lastHit.attacker == otherA && Time.time - lastHit.time < minTimeBetweenHits)
                {
                    // Ignores repeat collisions from the same attacker within minTimeBetweenHits
                    // seconds of its previous hit, so a resting or rolling body does not hit every
                    // frame.
                    return;
                }
                HitFilter filter = (filters.ContainsKey(otherA.GetType()) ? filters[otherA.GetType()] : null);
                int filterID = -1;
                if (filter != null)
                {
                    filterID = filter.actorTypeList.IndexOf(otherA.GetType());
                }
                // When a filter matched, the collision only counts at a relative speed of at least
                // 1; unfiltered collisions always count.
                if (filter == null || filterID >= filter.actorTypeList.Count || col.relativeVelocity.magnitude >= 1)
                {
                    HitInfo hit = new HitInfo();
                    hit.attacker = otherA;
                    hit.victim = this;
                    hit.hitPoint = otherA.GetComponent<Collider>().ClosestPointOnBounds(transform.position); ;
                    hit.time = Time.time;
                    hit.buildsCombo = false;
                    // Filtered types other than WreckingBall get fragFlinch, so their filter mask
                    // has to allow fragFlinch or TakeHit rejects the hit.
                    if (filters.Count > 0 && otherA.GetType() == typeof(WreckingBall))
                    {
                        hit.hitEffectMask = filters[otherA.GetType()].hitEffectMask;
                    }
                    else
                    {
                        hit.hitEffectMask = (int)HitOtherEffect.fragFlinch;
                    }
                    // With a relative speed of 7.5 and forceToDamage of 2, this deals 15 damage.
                    hit.damage = (int)(col.relativeVelocity.magnitude * forceToDamage);
                    hit.forceMode = ForceMode.Impulse;
                    hit.forceVect = col.relativeVelocity;

                    hit.attackAbil = null;

                    TakeHit(hit);

                    // When this collision broke the object, the other physics actor's velocity is
                    // set to the collision's relative velocity.
                    if (broken && otherA is PhysicsActor)
                    {
                        (otherA as PhysicsActor).rigidbody.velocity = col.relativeVelocity;
                    }
                }
            }
        }
    }

    #endregion
}
