/*
 * Runs a physics object that hurts actors it touches and can itself be hit, spawned at a spawn
 * point and despawned after a blinking countdown. OnStart turns the inspector hit filters into
 * per-actor-type lookups and subscribes ContactEvent to the base class's contact events. A contact
 * with a matching damageable actor goes through ApplyHitTo, which enforces a one-second cooldown
 * per actor type and then calls TakeHit on the victim. TakeHit on this object pushes it, records
 * the hit and passes a hit on to every other filtered actor it is touching. Spawn resets
 * transform, physics, health and cooldowns, and Update later hands the object back to its spawn
 * point.
 */
using UnityEngine;

public class PhysicsHazard : CollCounter, IDamageable, ISpawnable
{
    public event SpawnEventDel OnSpawn;
    public event SpawnEventDel OnDespawn;
    public event HitEventDel OnHitTaken;
    public event HealthChangedEventDel OnHealthChanged;

    protected int _health;
    /// <summary>
    /// Read through defaultHealth and copied into _health by Spawn; with the default 5 damage per
    /// collision it takes 40 successful hits to reach zero.
    /// </summary>
    [SerializeField]
    protected int _deafultHealth = 200;

    public int damageOnCollision = 5;
    public bool deActivateOnDespawn = true;
    public float timeToDespawn = 1;
    public float deSpawnBlinkTime = 0.5f;
    public float deSpawnBlinkFreq = 0.2f;
    public string hitAnimName = string.Empty;
    public float hitSoundVolume = 1.0f;
    public float hitSoundPitch = 1.0f;
    public string hitOtherEffectName = string.Empty;
    public string hitThisEffectName = string.Empty;

    protected HitInfo _lastHit;
    protected int _hitsTaken;
    protected SpawnPoint _spawnPoint;

    public float hitImpulseScale;
    public HitFilter[] hitFilters;
    /// <summary>
    /// Keyed by actor type and built only in OnStart, always with the same keys as lastHitTimes,
    /// which ApplyHitTo relies on when it indexes lastHitTimes.
    /// </summary>
    protected System.Collections.Generic.Dictionary<System.Type, HitFilter> filters = new System.Collections.Generic.Dictionary<System.Type, HitFilter>();
    /// <summary>
    /// Time of the last successful hit per actor type, -1 meaning none yet; the cooldown is per
    /// type, so hitting one actor also blocks other actors of the same class for a second.
    /// </summary>
    protected System.Collections.Generic.Dictionary<System.Type, float> lastHitTimes = new System.Collections.Generic.Dictionary<System.Type, float>();

    public bool buildsCombo;
    public bool deSpawn;
    public AudioClip hitSound;

    /// <summary>
    /// Set by the health setter once health drops to zero or below, and put back to -1 by Spawn and
    /// by the despawn countdown in Update.
    /// </summary>
    protected float deathTime = -1;
    protected float deSpawnBlinkStartTime = -1;
    protected float lastBlinkTime = -1;
    protected Actor a;

    protected Transform initParent;
    protected Vector3 initScale;
    protected Quaternion initRot;

    protected MeshRenderer meshRender;
    protected tk2dSpriteAnimator spriteAnimator;

    private float spawnTime;

    public int defaultHealth { get { return _deafultHealth; } }


    public int health
    {
        get { return _health; }
        set
        {
            // Going through this setter, unlike Spawn's direct write to _health, records deathTime
            // and raises OnHealthChanged.
            _health = value;
            if (health <= 0)
                deathTime = Time.time;
            if (OnHealthChanged != null)
                OnHealthChanged(this);
        }
    }

    public HitInfo lastHit { get { return _lastHit; } }
    public int hitsTaken { get { return _hitsTaken; } }

    public SpawnPoint spawnPoint
    {
        get { return _spawnPoint; }
        set { _spawnPoint = value; }
    }

    public void SetSpawnPoint(SpawnPoint sp)
    {
        _spawnPoint = sp;
    }

    public override void OnStart()
    {
        base.OnStart();

        meshRender = GetComponent<MeshRenderer>();
        spriteAnimator = GetComponent<tk2dSpriteAnimator>();

        if (hitFilters != null)
        {
            for (int i = 0; i < hitFilters.Length; ++i)
            {
                hitFilters[i].Init(i);
                foreach (System.Type actorType in hitFilters[i].actorTypeList)
                {
                    // A type named by a later filter overwrites the earlier mapping, so the last
                    // filter in the array wins, while its cooldown entry is added only once.
                    if (!filters.ContainsKey(actorType))
                    {
                        filters.Add(actorType, hitFilters[i]);
                        lastHitTimes.Add(actorType, -1);
                    }
                    else filters[actorType] = hitFilters[i];
                }
            }
        }

        _hitsTaken = 0;

        initParent = transform.parent;
        initScale = transform.localScale;
        initRot = transform.rotation;

        OnContactEvent += new ContactEventDel(ContactEvent);

        if (hitThisEffectName != string.Empty)
            EffectManager.LinkSprite(hitThisEffectName, gameObject);

        // -1 keeps the despawn countdown in Update idle until Spawn sets a real time.
        spawnTime = -1;
    }


    public virtual void Spawn()
    {
        Clear();

        // spawnPoint must have been assigned, through the property or SetSpawnPoint, before Spawn
        // runs.
        transform.position = spawnPoint.transform.position;
        transform.rotation = initRot;
        transform.parent = initParent;
        transform.localScale = initScale;

        clearVelFirst = true;
        ClearForces();

        _hitsTaken = 0;
        _health = defaultHealth;

        if (hitThisEffectName != string.Empty)
            EffectManager.StopSprite(hitThisEffectName, gameObject);

        // The keys are copied into an array first because assigning into lastHitTimes while
        // enumerating its Keys would invalidate the enumerator; the array is sized from filters,
        // which holds the same keys.
        System.Type[] keys = new System.Type[filters.Count];
        lastHitTimes.Keys.CopyTo(keys, 0);
        foreach (System.Type actorType in keys)
        {
            lastHitTimes[actorType] = -1;
        }

        deathTime = -1;
        lastBlinkTime = -1;
        deSpawnBlinkStartTime = -1;
        // Undoes blink state from an earlier despawn, which may have left the renderer off.
        meshRender.enabled = true;


        if (spriteAnimator.Playing)
            spriteAnimator.Stop();

        if (hitThisEffectName != string.Empty)
            EffectManager.StopSprite(hitThisEffectName, gameObject);

        if (!gameObject.activeInHierarchy)
            gameObject.SetActive(true);

        spawnTime = Time.time;

        if (OnSpawn != null)
            OnSpawn();
    }

    public virtual void DeSpawn()
    {
        if(deActivateOnDespawn)
            gameObject.SetActive(false);

        ClearForces();

        if (spriteAnimator.Playing)
            spriteAnimator.Stop();

        if (hitThisEffectName != string.Empty)
            EffectManager.StopSprite(hitThisEffectName, gameObject);

        spawnTime = -1;
    }

    public override void Update()
    {
        base.Update();

        // Example: spawned at t=10 with timeToDespawn 1, the blink starts on the first frame at or
        // after t=11; spawnTime is cleared so this fires only once per spawn.
        if (deSpawn && spawnTime >= 0 && Time.time - spawnTime >= timeToDespawn)
        {
            deSpawnBlinkStartTime = Time.time;
            spawnTime = -1;
            deathTime = -1;
        }

        if (deSpawnBlinkStartTime >= 0)
        {
            // With deSpawnBlinkTime 0.5 and deSpawnBlinkFreq 0.2 the renderer toggles at roughly
            // 0, 0.2 and 0.4 seconds into the blink, frame timing permitting, and the object is
            // handed to its spawn point once 0.5 has passed.
            if (Time.time - deSpawnBlinkStartTime <= deSpawnBlinkTime)
            {
                if (lastBlinkTime < 0 || Time.time - lastBlinkTime >= deSpawnBlinkFreq)
                {
                    // Toggles rather than sets, so the renderer can be left off; Spawn turns
                    // meshRender back on.
                    meshRender.enabled = !meshRender.enabled;
                    lastBlinkTime = Time.time;
                }
            }
            else
            {
                deSpawnBlinkStartTime = -1;
                spawnPoint.DeSpawnObject(gameObject);
            }
        }
    }

    public void TakeHit(HitInfo info)
    {
        // Only pushes this object; in this class health is lowered only in ContactEvent, not here.
        AddForce(info.forceMode, info.forceVect * hitImpulseScale);

        info.buildsCombo = buildsCombo;

        ++_hitsTaken;
        // Handlers get the hit by ref and may change it before it is stored as lastHit.
        if (OnHitTaken != null)
            OnHitTaken(ref info);
        _lastHit = info;

        if (hitThisEffectName != string.Empty)
            EffectManager.PlaySprite(hitThisEffectName, gameObject);

        // Passes the blow on: each filtered damageable actor now in contact, other than the
        // attacker, is hit with the contact normal and point stored for that object, still subject
        // to the per-type cooldown.
        foreach (GameObject o in contactObjs)
        {
            if (o != info.attacker.gameObject)
            {
                a = o.GetComponent<Actor>();
                if (a != null && filters.ContainsKey(a.GetType()) && a is IDamageable)
                {
                    ApplyHitTo(a, filters[a.GetType()], contactPts[o].normal, contactPts[o].point);
                }
            }
        }
    }

    private void ContactEvent(ContactEventType type, GameObject other, Vector3 point, Vector3 normal)
    {
        a = other.GetComponent<Actor>();

        // Other contact event types are ignored here.
        if (type == ContactEventType.Enter && a != null && filters.ContainsKey(a.GetType()) && a is IDamageable)
        {
            bool success = ApplyHitTo(a, filters[a.GetType()], normal, point);
            if (success)
            {
                if (hitAnimName != string.Empty)
                    spriteAnimator.Play(hitAnimName);

                // Uses the property, so reaching zero records deathTime and raises
                // OnHealthChanged; a hit blocked by the cooldown costs no health.
                health -= damageOnCollision;
            }
        }
    }

    public virtual bool ApplyHitTo(Actor a, HitFilter hf, Vector3 contactNormal, Vector3 contactPoint)
    {
        System.Type xType = a.GetType();
        // Callers check filters first, since a type with no entry would make this lookup throw.
        // Example: a hit on a type at t=3.0 blocks that type until t=4.0; a contact at 3.6 returns
        // false and leaves the stored time unchanged.
        if (lastHitTimes[xType] >= 0 && Time.time - lastHitTimes[xType] < 1)
            return false;

        HitInfo hi = new HitInfo();
        hf.CopyToHitInfo(ref hi);
        hi.attacker = this;
        hi.attackAbil = null;
        hi.victim = a;
        hi.damage = hf.damage;
        hi.hitPoint = contactPoint;

        // The filter's horizontal force is mirrored when the contact normal points toward +x, so
        // the push direction depends on which side the contact is on; the else branch keeps it as
        // copied.
        if (contactNormal.x > 0)
            hi.forceVect = new Vector3(-hi.forceVect.x, hi.forceVect.y, hi.forceVect.z);
        else
            hi.forceVect = new Vector3(hi.forceVect.x, hi.forceVect.y, hi.forceVect.z);

        ((IDamageable)a).TakeHit(hi);
        AudioManager.PlaySound(hitSound, hitSoundVolume, transform.position);

        if (hitOtherEffectName != string.Empty)
            EffectManager.FireEffect(hitOtherEffectName, contactPoint, Vector3.one, Quaternion.identity);

        // Recorded only after a hit is delivered, so a false return never starts the cooldown.
        lastHitTimes[xType] = Time.time;
        return true;
    }
}
