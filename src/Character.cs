/*
 * Runs a Unity character as a prioritized set of abilities, with exactly one ability active at a
 * time and that ability's state bits held as the current state mask. OnStart turns each attached
 * AbilityComponent into an Ability object, ordered from highest to lowest priority, and then
 * destroys the components. Each Update rebuilds the intent and validity masks, then advances or
 * finishes the active ability, and starts a new one when none is running. FixedUpdate runs the
 * ground check. Incoming hits pass through TakeHit, which chains parry, block, damage, force and
 * hit counting. Spawn resets all of this state, and the death fade blinks the sprite before
 * respawning through the spawn point.
 */
using System.Collections.Generic;
using UnityEngine;

public class Character : CollCounter, IDamageable, ISpawnable {
    /// <summary>
    /// Holds the state bits of the running ability. StartActiveAbil sets it and FinishActiveAbil
    /// clears it to 0 after copying it into _previousStateMask.
    /// </summary>
    private int _currentStateMask;
    protected int _previousStateMask;
    private CharControlState _controlState;
    private CharControlState _defControlState;
    public int _defaultHealth;
    public ProgressBar healthProgressBar;
    private int _health;
    protected tk2dSpriteAnimator spriteAnimator;
    private SpawnPoint _spawnPoint;
    private bool _hitTaken;
    protected int _hitsTaken;
    protected int _attackCycleCount;
    private int _airLaunchAttacks;
    private HitInfo _lastHit;
    private PhysicsActor _targetObject;
    private Vector3 _dirToTargetObject;
    [System.NonSerialized]
    public bool forceGrounded; // Use this to force-ground a character for when they are on moving platforms, so we don't need to raycast every update
    protected bool _forceUnGrounded; // Use this to force-unground a character for when we need them to "jump" after being pushed into the ground
    /// <summary>
    /// Length of the downward ground rays cast from the collider's center. OnStart sets it to half
    /// the collider height plus 0.05, so a ray reaches just past the feet.
    /// </summary>
    protected float groundHeight = 0f;
    public LayerMask groundLayers;
    protected bool hitChar;
    protected Collider _currentFloor;
    private bool _grounded;
    protected Vector3 _lastGroundNormal;
    [HideInInspector]
    public int overlapLayer;
    protected int deadOverlapLayer;
    protected bool _def_doOverlapLayer;
    protected Ability _activeAbility;
    public Ability oldAbil;
    protected int _nextAbilStateMask;
    protected int _abilIntentMask;
    protected int _abilValidMask;
    protected int _abilIntentAndValidMask;
    protected Block block;
    protected Parry parry;
    private int _airDashes;
    [HideInInspector]
    public int numJumps;
    protected bool _isCarrying;
    protected PhysicsActor _carryActor;
    [HideInInspector]
    public FixedJoint carryJoint;
    [HideInInspector]
    public bool carryInitRotLocked;
    [HideInInspector]
    public float carryInitMass;
    protected float fadeDuration;
    [HideInInspector]
    public bool deathFade;
    public PhysicMaterial physMaterialStandard;
    public Vector3 eyePoint;
    [HideInInspector]
    public Transform origParent;
    [HideInInspector]
    public bool invincibility;
    [HideInInspector]
    public bool enemyInvincibility;
    protected bool isDead = false;
    public DamageMeterType damageMeterType = DamageMeterType.small;
    [HideInInspector]
    public bool isSpawningPutties;
    public bool stunImmune;
    public bool isBoss;
    [HideInInspector]
    public bool isBossParry;

    public event HealthChangedEventDel OnHealthChanged;
    public event SpawnEventDel OnSpawn;
    public event SpawnEventDel OnDespawn;
    public event AttackEventHandler OnAttack;
    public event HitEventDel OnHitTaken;
    
    /// <summary>
    /// Facing is the sign of the sprite animator's x scale. The setter flips the scale only when
    /// the requested side differs, so setting the same facing twice never toggles it.
    /// </summary>
    public CharFacing facing {
        get { return (spriteAnimator.transform.localScale.x < 0) ? CharFacing.left : CharFacing.right; }
        set {
            if (facing != value) {
                Vector3 scale = spriteAnimator.transform.localScale;
                scale.x *= -1f;
                spriteAnimator.transform.localScale = scale;
            }
        }
    }
    
    public override bool isHeld {
        get {
            return base.isHeld;
        }
        // When a carrying character becomes held, it first drops the actor it carries, so carry
        // joints never chain.
        set {
            if (isCarrying && isHeld != value && value)
                RemoveCarry();
            base.isHeld = value;
        }
    }
    
    public int currentStateMask {
        get { return _currentStateMask; }
    }
    
    public int previousStateMask {
        get {return _previousStateMask;}
    }
    
    public CharControlState controlState {
        get { return _controlState; }
        set {
            // Logs only on an actual change. SetControlState changes the value without logging and
            // also records it as the default.
            if (controlState != value) {
                _controlState = value;
                Debug.Log("control state of " + ToString() + " set to " + value.ToString());
            }
        }
    }
    
    public CharControlState defaultControlState {
        get { return _defControlState; }
    }
    
    public int health {
        get { return _health; }
        // No clamping happens here; callers such as ApplyDamage clamp to the range 0 to
        // defaultHealth. Every assignment raises OnHealthChanged, even when the value is
        // unchanged.
        set {
            _health = value;
            
            if (healthProgressBar != null) {
                // The punch tween runs only when the displayed fraction actually changes. Any
                // running tween is cancelled and the rotation is reset first, so repeated hits do
                // not stack their tilts.
                if (healthProgressBar.progress != healthPercent) {
                    LeanTween.cancel(healthProgressBar.gameObject);
                    healthProgressBar.transform.localRotation = Quaternion.identity;
                    LeanTween.rotateZ(healthProgressBar.gameObject, Random.Range(2f, 4f), 0.4f).setEase(LeanTweenType.punch);
                }
                healthProgressBar.progress = healthPercent;
            }
            
            if (OnHealthChanged != null) OnHealthChanged(this);
        }
    }
    
    public int defaultHealth {
        get { return _defaultHealth; }
    }
    
    /// <summary>
    /// Float ratio of current to default health; for example, 30 of 120 gives 0.25. A defaultHealth
    /// of 0 yields Infinity or NaN rather than an exception.
    /// </summary>
    public float healthPercent {
        get { return (float)health / (float)defaultHealth; }
    }
    
    public SpawnPoint spawnPoint {
        get { return _spawnPoint; }
        set { _spawnPoint = value; }
    }
    
    public bool hitTaken {
        get { return _hitTaken; }
        set { _hitTaken = value; }
    }
    
    public int hitsTaken {
        get { return _hitsTaken; }
    }
    
    private float _lastAttackTime = -1f;
    public float lastAttackTime {
        get {return _lastAttackTime;}
        set {_lastAttackTime = value;}
    }
    
    [HideInInspector]
    public float comboStartTime;
    public float resetComboTime = 2f;
    private bool slowTimeStarted = false;
    
    public int attackCycleCount {
        get { return _attackCycleCount; }
        set {
            if (value != _attackCycleCount) {
                _attackCycleCount = value;
            }
        }
    }
    
    public int airLaunchAttacks {
        get { return _airLaunchAttacks; }
        set { _airLaunchAttacks = value; }
    }
    
    public HitInfo lastHit {
        get { return _lastHit; }
    }
    
    public PhysicsActor targetObject {
        get { return _targetObject; }
        set { _targetObject = value; }
    }

    public int maxTargetComboLevel = 5;

    public Vector3 dirToTargetObject {
        get { return (targetObject != null) ? targetObject.collider.bounds.center - collider.bounds.center : Vector3.zero; }
    }
    
    public bool forceUnGrounded {
        get { return _forceUnGrounded; }
        set { _forceUnGrounded = value; }
    }
    
    public Collider currentFloor {
        get { return _currentFloor; }
    }
    
    protected float _lastGroundCheckTime = -1f;
    public float timeBetweenGroundCheck = 0.1f;
    
    public bool grounded {
        get { return _grounded; }
    }
    
    [System.NonSerialized]
    public List<Collider> ignoreFloorColls = new List<Collider>();
    
    protected Quaternion targetGroundRot = new Quaternion();
    public float groundRotCorrectSpeed = 8f;
    
    public Ability activeAbility {
        get { return _activeAbility; }
        set { _activeAbility = value; }
    }

    public string overlapLayerName = "EnemyOverlap";
    protected string deadOverlapLayerName = "EnemyNoUserColl";
    public bool doOverlapLayer = true;
    protected List<Ability> abilities = new List<Ability>();
    protected Dictionary<int, List<Ability>> abilityStateMap = new Dictionary<int, List<Ability>>();
    
    public int nextAbilStateMask {
        get { return _nextAbilStateMask; }
        set {
            _nextAbilStateMask = value;
            // Once the level is over by lives, any non-player character is forced back to idle
            // whatever state was requested.
            if (Level.instance.isGameoverByLive && !(this is Player))
                _nextAbilStateMask = (int)CharState.idle;
        }
    }
    public int abilIntentMask {
        get { return _abilIntentMask; }
    }
    public int abilValidMask {
        get { return _abilValidMask; }
    }
    public int abilIntentAndValidMask {
        get { return _abilIntentAndValidMask; }
    }
    
    public int maxAirDashes = 1;
    [HideInInspector]
    public int nearestIncoming = -1;
    /// <summary>
    /// Fixed pool of 32 warnings of incoming attacks. A slot counts as free once its time has
    /// passed; OnStart sets every time to -1 so all slots start free.
    /// </summary>
    public IncomingAttack[] incomingAttacks = new IncomingAttack[32];
    public int airDashes {
        get {return _airDashes;}
        set {_airDashes = value;}
    }
    
    public int maxJumps = 2;
    
    public bool isCarrying {
        get { return _isCarrying; }
        set { _isCarrying = value; }
    }
    
    public PhysicsActor carryActor {
        get { return _carryActor; }
        set { _carryActor = value; }
    }

    /// <summary>
    /// Does nothing beyond the base Awake.
    /// </summary>
    public override void Awake () {
        base.Awake();
    }

    /// <summary>
    /// Seconds between visibility toggles while the death fade blinks.
    /// </summary>
    protected static float blinkFreq = 0.05f;
    /// <summary>
    /// A value of -1 means no fade is running. Fade sets it to 0, and Update counts it up toward
    /// fadeDuration.
    /// </summary>
    protected float _fadeElapsed = -1f;
    protected float lastBlink = -1f;
    
    public override void OnStart () {
        // Cleared before base.OnStart runs, so base code sees the character as vulnerable.
        invincibility = false;
        base.OnStart();
        for (int i = 0; i < incomingAttacks.Length; i++)
		{
			incomingAttacks[i].time = -1f;
			incomingAttacks[i].attacker = null;
			incomingAttacks[i].ability = null;
		}
        overlapLayer = LayerMask.NameToLayer(overlapLayerName);
        deadOverlapLayer = LayerMask.NameToLayer(deadOverlapLayerName);
        _def_doOverlapLayer = doOverlapLayer;
        _hitsTaken = 0;
        forceGrounded = false;
        // Caches the ray length; see groundHeight.
        groundHeight = collider.bounds.extents.y + 0.05f;

        // Requires a child named "Animator" that carries a tk2dSpriteAnimator. Facing, animation
        // events and blinking all go through it.
        spriteAnimator = transform.Find("Animator").GetComponent<tk2dSpriteAnimator>();
        spriteAnimator.AnimationFrameChanged += ChangedFrameHandler;
        spriteAnimator.AnimationCompleted += AnimEndHandler;

        List<AbilityComponent> abilityComponents = new List<AbilityComponent>(GetComponents<AbilityComponent>());
        // Sorted by descending priority, so index 0 is tried first everywhere and the last entry
        // acts as the fallback ability in TriggerNextAbil.
        abilityComponents.Sort(SortAbil);
        foreach(AbilityComponent currentAbilComponent in abilityComponents) {
            Ability abil = currentAbilComponent.GetAbilObject(this, spriteAnimator);
            abilities.Add(abil);
            if (abil is Block)
                block = abil as Block;
            if (abil is Parry)
                parry = abil as Parry;
            // Abilities are keyed by their exact charStates value. Several abilities with the same
            // value share one list in priority order, which GetAbility reads from.
            if (!abilityStateMap.ContainsKey(abil.charStates))
                abilityStateMap.Add(abil.charStates, new List<Ability>());
            abilityStateMap[abil.charStates].Add(abil);
        }
        // The components only serve as factories. Once the Ability objects exist, the components
        // are destroyed in reverse order and the list is emptied.
        for (int i = abilityComponents.Count - 1; i >= 0; i--)
            Destroy(abilityComponents[i]);
        abilityComponents.Clear();

        rotLocked = true;

        if (healthProgressBar != null)
            healthProgressBar.OnStart();

        // Assigning through the property refreshes the progress bar and raises OnHealthChanged.
        health = defaultHealth;
        _grounded = false;
        
        deathFade = false;
        
        // Remembered so Spawn can reattach the character after carrying or platforms have
        // reparented it.
        origParent = transform.parent;
    }

    public virtual void Spawn () {
        lastBlink = -1f;
        _lastAttackTime = -1f;
        // Without a spawn point, Spawn logs an error and returns before anything is reset.
        if (spawnPoint == null) {
            Debug.LogError(ToString() + " is missing a spawn point, please assign one in the inspector!");
            return;
        }
        // The running ability is finished first, so its particles, time scale and animation are
        // restored before any state is wiped.
        if (activeAbility != null) FinishActiveAbil();
        _fadeElapsed = -1f;

        // The object is deactivated while it is reparented and moved, then reactivated at the
        // spawn point.
        gameObject.SetActive(false);
        transform.parent = origParent;
        transform.position = spawnPoint.transform.position;
        transform.rotation = Quaternion.identity;
        gameObject.SetActive(true);
        spriteAnimator.Sprite.CachedRenderer.enabled = true;
        Clear();
        ClearForces();
        ignoreFloorColls.Clear();
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
        locked = false;
        rotLocked = true;
        
        _previousStateMask = 0;
        _currentStateMask = 0;
        // Goes through the setter, so after a game over by lives a non-player gets idle instead of
        // 0.
        nextAbilStateMask = 0;
        foreach (Ability abil in abilities) abil.DoReset();
        hitTaken = false;
        health = defaultHealth;
        _hitsTaken = 0;
        numJumps = 0;
        _airLaunchAttacks = 0;
        _airDashes = 0;
        deathFade = false;
        forceGrounded = false;
        attackCycleCount = 0;
        isDead = false;
        invincibility = false;
        enemyInvincibility = false;
        isSpawningPutties = false;
        isHeld = false;
        _carryActor = null;
        _isCarrying = false;
        doOverlapLayer = _def_doOverlapLayer;
        _grounded = false;
        if (block != null) block.Reset();

        rigidbody.drag = 0f;

        if (OnSpawn != null) OnSpawn();
        
        // After each spawn, a game over from the player runs KillAllEnemies on this character.
        Player.instance.OnGameOver += new Player.GameOverEvent(KillAllEnemies);
    }

    public virtual void DeSpawn () {
        // Releases the carried actor so it does not stay jointed to an inactive object.
        if (isCarrying)
            RemoveCarry();
            
        gameObject.SetActive(false);
        
        if (OnDespawn != null) OnDespawn();
    }

    public override void Update () {
        if (Level.instance.paused)
            return;
        // Eases toward the slope rotation that GroundCheck chose, but only while grounded. In the
        // air the rotation is left as is.
        if (grounded && transform.rotation != targetGroundRot)
            transform.rotation = Quaternion.Lerp(transform.rotation, targetGroundRot, groundRotCorrectSpeed * Time.deltaTime);

        if (canBreakEnvironment && !hitTaken && !Masks.MaskContainsAny(currentStateMask, 
        CharState.dead | CharState.stun)) {
            canBreakEnvironment = false;
        }
        // The combo count resets once resetComboTime seconds (2 by default) pass after
        // comboStartTime, unless an attack is still in progress.
        if (Time.time - comboStartTime >= resetComboTime && attackCycleCount > 0 && !Masks.MaskContainsAny(currentStateMask, CharState.attack))
            attackCycleCount = 0;
        _abilIntentMask = 0;
        _abilValidMask = 0;
        _abilIntentAndValidMask = 0;
        
        // Rebuilds the masks each frame by walking the abilities from highest to lowest priority.
        for (int i = 0; i < abilities.Count; i++) {
            if (abilities[i].modifyAbility.modify) {
                // Health thresholds switch an ability on or off. For example, with healthForOn 50
                // and health 40, an ability that is off turns on. Both checks run in order, so one
                // switched off here can be switched back on in the same frame if its healthForOn
                // threshold is also met.
                if (abilities[i].on && abilities[i].modifyAbility.healthForOff > 0 && 
                    abilities[i].modifyAbility.healthForOff >= health)
                {
                    abilities[i].on = false;
                }
                if (!abilities[i].on && abilities[i].modifyAbility.healthForOn > 0 &&
                    abilities[i].modifyAbility.healthForOn >= health)
                {
                    abilities[i].on = true;
                }
            }
            
            if (abilities[i].on) {
                int currentAbilState = abilities[i].charStates;
                // Abilities whose state bits are already chosen by a higher-priority ability are
                // skipped, so that ability keeps those states.
                if (!Masks.MaskContainsAny(abilIntentAndValidMask, currentAbilState)) {
                    if (Masks.MaskContainsAny(currentAbilState, abilIntentAndValidMask))
                        continue;
                    
                    // Intent already found for the same state bits is reused instead of asking the
                    // ability again.
                    bool intent = Masks.MaskContainsAny(currentAbilState, abilIntentMask) || CheckAbilIntent(abilities[i]);
                    if (intent)
                        _abilIntentMask |= currentAbilState;
                        
                    bool valid;
                    // For the player, validity is tested only when intent exists. Other characters
                    // test validity regardless, so their valid mask can include states no one
                    // asked for.
                    if (this is Player) {
                        valid = intent ? Masks.MaskContainsAny(currentAbilState, abilValidMask) || CheckAbilIsValid(abilities[i]) : false;
                    } else {
                        valid = Masks.MaskContainsAny(currentAbilState, abilValidMask) || CheckAbilIsValid(abilities[i]);
                    }
                    if (valid)
                        _abilValidMask |= currentAbilState;

                    if (intent && valid)
                        _abilIntentAndValidMask |= currentAbilState;
                }
            }
        }
        
        if (activeAbility != null) {
            // A running ability keeps updating while it stays valid or while the death fade runs.
            // Otherwise it is finished here, and a replacement is picked later in the same Update.
            if (CheckAbilStillValid(activeAbility) || deathFade)
                UpdateActiveAbil();
            else FinishActiveAbil();
        }

        // The shield regenerates only while the character neither blocks nor intends to block.
        if (block != null && !Masks.MaskContainsAny(currentStateMask, CharState.block) 
            && !Masks.MaskContainsAny(abilIntentMask, CharState.block))
        {
            block.RegenShield();
        }

        switch (controlState) {
            case CharControlState.user:
                // Facing follows input only while idle or stunned and the level is not
                // special-paused. A key counts only after it has been held for 0.1 seconds.
                if (Masks.MaskContainsAny(currentStateMask, 
                        CharState.stun | CharState.idle) && !Level.instance.specialPaused)
                {
                    bool pressingLeft = Keys.KeyPressed(Keys.KeyEnum.moveLeft) && Keys.KeyDownPastTime(Keys.KeyEnum.moveLeft, 0.1f);
                    bool pressingRight = Keys.KeyPressed(Keys.KeyEnum.moveRight) && Keys.KeyDownPastTime(Keys.KeyEnum.moveRight, 0.1f);
                    // With both keys held, the larger down time for left picks right, and
                    // otherwise left.
                    if (pressingLeft && pressingRight)
                        facing = (KeyTimes.GetDownTime(Keys.KeyEnum.moveLeft) > KeyTimes.GetDownTime(Keys.KeyEnum.moveRight)) ? CharFacing.right : CharFacing.left;
                    else if (pressingLeft)
                        facing = CharFacing.left;
                    else if (pressingRight)
                        facing = CharFacing.right;
                }
                break;
            default: break;
        }

        // Dead characters never start a new ability here.
        if (activeAbility == null && !isDead)
            TriggerNextAbil();

        if (deathFade && !Level.instance.isGameoverByLive) {
            // While elapsed time is within fadeDuration, the renderer toggles every blinkFreq
            // seconds. A lastBlink below 0 forces the first toggle at once.
            if (_fadeElapsed <= fadeDuration) {
                if (lastBlink < 0f || Time.time - lastBlink >= blinkFreq) {
                    spriteAnimator.Sprite.CachedRenderer.enabled = !spriteAnimator.Sprite.CachedRenderer.enabled;
                    lastBlink = Time.time;
                }
            }
            else {
                // After the fade, the object goes back through its spawn point. It is despawned,
                // moved to the spawn point, and the spawn point respawns its objects.
                deathFade = false;
                _fadeElapsed = -1f;
                if (spawnPoint != null) {
                    spawnPoint.DeSpawnObject(gameObject);
                    transform.position = spawnPoint.transform.position;
                    spawnPoint.SpawnObjects();
                    if (TimerText.instance != null)
                        TimerText.instance.DoReset();
                }
            }
        
            _fadeElapsed += Time.deltaTime;
        }
    }
    
    /// <summary>
    /// Sets both the current and the default state without the logging that the property setter
    /// does.
    /// </summary>
    protected void SetControlState(CharControlState s) {
        _controlState = s;
        _defControlState = s;
    }

    /// <summary>
    /// Keeps the ignore list free of duplicates. Passing false removes the collider if it is
    /// present.
    /// </summary>
    public void IgnoreGroundCollider (Collider coll, bool val) {
        if (val) {
            if (!ignoreFloorColls.Contains(coll))
                ignoreFloorColls.Add(coll);
        }
        else if (ignoreFloorColls.Contains(coll))
            ignoreFloorColls.Remove(coll);
    }

    public virtual void GroundCheck () {
        // A forced unground overrides a forced ground. Neither path casts any rays.
        if (forceUnGrounded) {
            _grounded = false;
        }
        else if (forceGrounded) {
            _grounded = true;
            if (this is Player)
                (this as Player).comboCounter.airHitCount = 0;
        }
        else if (timeBetweenGroundCheck < 0f || _lastGroundCheckTime < 0f || Time.time - _lastGroundCheckTime >= timeBetweenGroundCheck) {
            _lastGroundCheckTime = Time.time;
            
            // Gathers candidates within half the collider width of the pivot, limited to
            // groundLayers.
            Collider[] colliders = Physics.OverlapSphere(transform.position, collider.bounds.extents.x, groundLayers);
            RaycastHit hit;
            Vector3 hitNormal = new Vector3();
            bool hitValidFloor = false;
            hitChar = false;

            Vector3 grav = transform.up * -1f;
            Vector3 center = collider.bounds.center;
            Vector3 half = new Vector3(collider.bounds.extents.x, 0f, 0f);
            for (int i = 0; i < colliders.Length; i++) {
                if (!colliders[i].isTrigger) {
                    if (colliders[i] == collider || ignoreFloorColls.Contains(colliders[i])) continue;
                    // For another character, the direction runs from its center toward the point
                    // on its bounds closest to this collider. A y of at least 0.75 means this
                    // character is above it; that sets hitChar but never counts as floor.
                    if (colliders[i].gameObject.tag == "Character") {
                        Vector3 dir = colliders[i].ClosestPointOnBounds(center) - colliders[i].bounds.center; 
                        dir.Normalize();
                        if (dir.y >= 0.75f) {
                            hitChar = true;
                        }
                    } else if (!hitValidFloor) {
                        // Three rays from the center and both side edges, each groundHeight long.
                        // A hit with a normal y above 0.5 (slopes under 60 degrees) counts, and
                        // the first such collider wins.
                        if ((colliders[i].Raycast(new Ray(center, grav), out hit, groundHeight) || 
                             colliders[i].Raycast(new Ray(center - half, grav), out hit, groundHeight) || 
                             colliders[i].Raycast(new Ray(center + half, grav), out hit, groundHeight)) && 
                            hit.normal.y > 0.5f) {
                            _currentFloor = colliders[i];
                            hitNormal = hit.normal;
                            hitValidFloor = true;
                            break;
                        }
                    }
                }
            }
            
            // If the nearby colliders gave no floor, a single downward ray through groundLayers is
            // tried. Here a character counts as floor only when this character is not above it.
            if (!hitValidFloor && Physics.Raycast(center, Vector3.down, out hit, groundHeight, groundLayers) &&
                hit.normal.y >= 0.5f && hit.collider != collider && !ignoreFloorColls.Contains(hit.collider) &&
                !hit.collider.isTrigger)
            {
                if (hit.collider.gameObject.tag == "Character") {
                    Vector3 dir = hit.collider.ClosestPointOnBounds(center) - hit.collider.bounds.center; 
                    dir.Normalize();
                    if (dir.y < 0.75f) {
                        _currentFloor = hit.collider;
                        hitNormal = hit.normal;
                        hitValidFloor = true;
                    }
                }
                else {
                    _currentFloor = hit.collider;
                    hitNormal = hit.normal;
                    hitValidFloor = true;
                }
            }
            
            if (hitValidFloor) {
                // The slope rotation and air counters change only on landing or when the surface
                // normal changes, and never while held. For example, the normal (-0.5, 0.866)
                // gives atan2 of 120 degrees minus 90, a z tilt of 30 degrees, while a flat normal
                // gives 0.
                if (!isHeld && (!grounded || hitNormal != _lastGroundNormal)) {
                    Actor currentFloorActor = currentFloor.GetComponent<Actor>();
                    if (currentFloorActor == null || currentFloorActor.doGroundingRotation) {
                        targetGroundRot = Quaternion.Euler(0f, 0f, Mathf.Atan2(hitNormal.y, hitNormal.x) * Mathf.Rad2Deg - 90f);
                    }
                    _lastGroundNormal = hitNormal;
                    _airLaunchAttacks = 0;
                    _airDashes = 0;
                }
                // Jumps are not reset while the jump state is active, so the take-off frame, still
                // touching ground, keeps its jump count.
                if (!Masks.MaskContainsAny(currentStateMask, CharState.jump))
                {
                    numJumps = 0;
                }
                _grounded = true;
                hitChar = false;
                if (this is Player)
                    (this as Player).comboCounter.airHitCount = 0;
            } else {
                _grounded = false;
                _currentFloor = null;
            }
        }
    }
    
    /// <summary>
    /// User control defers to the ability's own input check. Manual control allows only abilities
    /// that include idle or stun. Any other control state always reports intent.
    /// </summary>
    public virtual bool CheckAbilIntent (Ability abil) {
        int currentAbilState = abil.charStates;
        switch (controlState) {
            case CharControlState.user: return abil.CheckAbilIntent();
            case CharControlState.manual: return Masks.MaskContainsAny(currentAbilState, CharState.idle | CharState.stun);
            default: return true;
        }
    }
    
    public bool CheckAbilIsValid (Ability abil) {
        return abil.CheckAbilIsValid();
    }
    
    public bool CheckAbilStillValid (Ability abil) {
        return abil.CheckAbilIsStillValid();
    }
    
    public virtual void StartActiveAbil () {
        // Resets any punch tilt left on the health bar.
        if (healthProgressBar != null)
        {
            healthProgressBar.transform.localRotation = Quaternion.identity;
        }

        if (activeAbility != null) {
            if (GetFacingDir() == -1 && activeAbility.leftParticleEffect != null)
            {
                StartCoroutine(playParticleAnimation(activeAbility.particleDelay, activeAbility.leftParticleEffect));
            }

            if (GetFacingDir() == 1 && activeAbility.rightParticleEffect != null)
            {
                StartCoroutine(playParticleAnimation(activeAbility.particleDelay, activeAbility.rightParticleEffect));
            }

            // The state mask is set before the ability's Start, so Start sees its own states as
            // current.
            _currentStateMask = activeAbility.charStates;
            activeAbility.Start();
            activeAbility.PlaySound();
        }
    }
    
    public virtual void UpdateActiveAbil () {
        activeAbility.Update();
    }
    
    public virtual void FinishActiveAbil () {
        if (activeAbility != null) {
            // The animator is resumed before it is stopped, so a paused animator (for example
            // after a block) does not stay frozen.
            if (spriteAnimator.Paused)
            {
                spriteAnimator.Resume();
            }
            spriteAnimator.Stop();

            if (activeAbility.leftParticleEffect != null)
            {
                activeAbility.leftParticleEffect.Stop(true);
                activeAbility.leftParticleEffect.Clear(true);
            }
            if (activeAbility.rightParticleEffect != null)
            {
                activeAbility.rightParticleEffect.Stop(true);
                activeAbility.rightParticleEffect.Clear(true);
            }

            oldAbil = activeAbility;
            // Slow motion started by this ability is undone, unless the level is paused.
            if (slowTimeStarted && !Level.instance.paused)
            {
                Time.timeScale = 1f;
                slowTimeStarted = false;
            }
            // The ability reference and masks are cleared before Finish runs, so any code run from
            // Finish sees no active ability and this ability's states as the previous mask.
            activeAbility = null;
            _previousStateMask = currentStateMask;
            _currentStateMask = 0;
            oldAbil.Finish();
        }
    }
    
    /// <summary>
    /// Reacts to each animation frame: it updates auto-guard and, when the ability reports a
    /// positive value or slow motion is running, applies the ability's slow-motion window.
    /// </summary>
    public virtual void ChangedFrameHandler (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame) {
        if (activeAbility != null) {
            activeAbility.AdjustAutoGuard(frame);
            int value = activeAbility.ChangedFrameHandler(frame);
            if (value > 0 || slowTimeStarted)
            {
                // Checked again because the ability's frame handler may have finished it.
                if (activeAbility != null)
                {
                    // Slow motion covers the frame range from slowFrameStart up to but not
                    // including slowFrameEnd, and -1 disables either end. For example, with a
                    // start of 3, an end of 6 and a slowTime of 0.3, the time scale becomes 0.3 at
                    // frame 3 and 1 at frame 6.
                    if (activeAbility.slowFrameStart != -1 && frame >= activeAbility.slowFrameStart && !slowTimeStarted)
                    {
                        if (activeAbility.slowFrameEnd == -1 || frame < activeAbility.slowFrameEnd)
                        {
                            Time.timeScale = activeAbility.slowTime;
                            slowTimeStarted = true;
                        }
                    }

                    if (activeAbility.slowFrameEnd != -1 && frame >= activeAbility.slowFrameEnd && !Level.instance.paused)
                    {
                        Time.timeScale = 1f;
                        slowTimeStarted = false;
                    }
                }
            }
        }
    }
    
    public override void FixedUpdate () {
        base.FixedUpdate();
        // Grounding is refreshed before the ability's physics step, so the ability reads this
        // step's value.
        GroundCheck();
        
        if (activeAbility != null) activeAbility.FixedUpdate();
    }
    
    /// <summary>
    /// An ability ends when its clip completes, unless the character is dead. When the "Dead" clip
    /// ends after a game over by lives, the level is special-paused instead.
    /// </summary>
    public virtual void AnimEndHandler (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
        if (clip.name == "Dead" && Level.instance.isGameoverByLive) {
            Level.instance.SetSpecialPause(this, true);
        }
        else if (!Masks.MaskContainsAny(currentStateMask, CharState.dead)) {
            CheckSpecialPause();
            FinishActiveAbil();
        }
    }
    
    public void TriggerNextAbil () {
        // The first ability in priority order that is on and has both intent and validity wins.
        // Its hidden mask bits are not consulted here.
        for (int i = 0; i < abilities.Count; i++) {
            if (abilities[i].on && CheckAbilIntent(abilities[i]) && 
                CheckAbilIsValid(abilities[i])) {
                _activeAbility = abilities[i];
                StartActiveAbil();
                return;
            }
        }
        // When nothing qualifies, the hit flag clears and the lowest-priority ability starts as
        // the default. This requires at least one ability.
        hitTaken = false;
        
        _activeAbility = abilities[abilities.Count - 1];
        StartActiveAbil();
    }
    
    /// <summary>
    /// Forwards the modification to every ability, whether it is on or off.
    /// </summary>
    public void ModifyAbilities (AbilityModType modType, params object[] parameters) {
        foreach (Ability ability in abilities)
            ability.Modify(modType, parameters);
    }
    
    /// <summary>
    /// Higher priority sorts first. A null component compares as equal.
    /// </summary>
    private int SortAbil (AbilityComponent x, AbilityComponent y) {
        if (x == null || y == null) return 0;
        if (x.priority < y.priority) return 1;
        else if (x.priority > y.priority) return -1;
        return 0;
    }
    
    /// <summary>
    /// Returns the highest-priority ability registered under exactly this state value. It returns
    /// null when no exact key exists or the ability is not of type T.
    /// </summary>
    public T GetAbility <T>(CharState inState) where T : Ability {
        int state = (int)inState;
        if (!abilityStateMap.ContainsKey(state)) return null;
        return abilityStateMap[state][0] as T;
    }
    
    /// <summary>
    /// Drops the carried actor. It destroys the joint and restores the rotation lock, mass and
    /// gravity recorded for that actor. carryActor must be set.
    /// </summary>
    public void RemoveCarry ()
    {
        Destroy(carryJoint);
        carryJoint = null;
        carryActor.isHeld = false;
        carryActor.rotLocked = carryInitRotLocked;
        carryActor.rigidbody.mass = carryInitMass;
        carryActor.rigidbody.useGravity = true;
        _carryActor = null;
        _isCarrying = false;
    }

    protected virtual void CheckSpecialPause () {
        // In a game over by lives, a dialog pause or a completed task, the running ability is
        // finished unless the character is dead.
        if (Level.instance.isGameoverByLive || Level.dialogPaused || Level.instance.isTaskComplete) {
            if (!isDead) FinishActiveAbil();
        }
    }

    /// <summary>
    /// Unlike CheckSpecialPause, this ignores a game over by lives.
    /// </summary>
    public bool IsSpecialPause () {
        return (Level.instance.isTaskComplete || Level.dialogPaused);
    }

    /// <summary>
    /// The layer changes only while not overlapping. The return value reports whether it was
    /// applied.
    /// </summary>
    protected virtual bool SetCol (int newLayer) {
        if (!isOverlapping) gameObject.layer = newLayer;
        return !isOverlapping;
    }

    /// <summary>
    /// Stores the warning in the first slot whose time has passed. With all 32 slots pending, the
    /// warning is dropped.
    /// </summary>
    public virtual void AttackIncoming (Actor attacker, float timeUntilHit) {
        for (int i = 0; i < incomingAttacks.Length; i++)
		{
            if (Time.time > incomingAttacks[i].time) {
				incomingAttacks[i].attacker = attacker;
				incomingAttacks[i].ability = null;
				incomingAttacks[i].time = Time.time + timeUntilHit;
				break;
			}
		}
    }

    /// <summary>
    /// Returns the time until the soonest pending hit, or -1 if none, and stores its slot in
    /// nearestIncoming. Expired slots are freed along the way.
    /// </summary>
    public float FindNearestIncoming () {
        nearestIncoming = -1;
        float lowestTTH = -1f, currentTTH = -1f;
        // Only attackers within the length of this collider's bounds diagonal count. For example,
        // a size of (1, 2, 0) gives about 2.24.
        float distTo = (float)collider.bounds.size.magnitude;
        Vector3 myPos = transform.position;
        
        for (int i = 0; i < incomingAttacks.Length; i++) {
            if (incomingAttacks[i].attacker == null) continue;
            if (Time.time > incomingAttacks[i].time) {
                incomingAttacks[i].time = -1f;
                incomingAttacks[i].attacker = null;
                incomingAttacks[i].ability = null;
            } else if (incomingAttacks[i].time >= 0f) {
                currentTTH = incomingAttacks[i].time - Time.time;
                if (currentTTH >= 0f && Vector3.Distance(myPos, incomingAttacks[i].attacker.transform.position) <= distTo) {
                    if (nearestIncoming < 0 || currentTTH < lowestTTH) {
                        nearestIncoming = i;
                        lowestTTH = currentTTH;
                    }
                }
            }
        }
        
        return lowestTTH;
    }
    
    public void HandleHitActions(HitInfo info) {
        // A block that matches the hit's effects drains the shield by the full damage and pushes
        // the character back. Health still loses the chip fraction, truncated: 10 damage at 0.25
        // chip gives 2.
        if (activeAbility != null && Masks.MaskContainsAny(activeAbility.charStates, CharState.block)) {
            Block abilBlock = activeAbility as Block;
            if (abilBlock.shieldPower > 0f && Masks.MaskContainsAny(abilBlock.hitEffectMask, info.hitEffectMask)) {
                locked = false;
                AddForce(ForceMode.Impulse, info.forceVect * abilBlock.knockBackSpeed);
                abilBlock.shieldPower -= info.damage;
                health = Mathf.Clamp(health - (int)(info.damage * abilBlock.chipDamagePercent), 0, defaultHealth);
                spriteAnimator.Resume();
            }
        }
    }

    public void AdjustHitEffectMasks () {
        // A stun-immune character drops every effect of the last hit unless the hit includes
        // collision.
        if (lastHit != null && stunImmune && !Masks.MaskContainsAny(lastHit.hitEffectMask, HitEffect.collision))
            lastHit.hitEffectMask = (int)HitEffect.none;
    }
    
    public bool CheckForParry(HitInfo info) {
        Enemy enemy = info.attacker as Enemy;
        // Only non-boss enemies can be parried. The hit becomes parried, and the current ability
        // is swapped for the next one at once.
        if (enemy == null) return false;
        if (parry != null && CheckAbilIntent(parry) && CheckAbilIsValid(parry) && !enemy.isBoss)
        {
            _abilIntentAndValidMask |= parry.charStates;
            info.hitEffectMask = (int)HitEffect.parried;

            FinishActiveAbil();
            TriggerNextAbil();

            return true;
        }
        return false;
    }

    public bool IsBlockImmune (HitInfo info) {
        // Immunity needs a running ability in the parry or block state. Any active ability other
        // than a Block is immune in those states, while a Block must match the hit's effect bits.
        return (activeAbility != null && Masks.MaskContainsAny(currentStateMask, CharState.parry | CharState.block) &&
                (!(activeAbility is Block) || Masks.MaskContainsAny(block.hitEffectMask, info.hitEffectMask)));
    }
    
    public void ApplyForce(HitInfo info, bool autoGuard) {
        if (info.forceVect != Vector3.zero) {
            // Auto-guard ignores launch hits entirely and takes other forces at 10 percent
            // strength. For example, (10, 5, 0) becomes (1, 0.5, 0).
            if (!autoGuard || !Masks.MaskContainsAny(info.hitEffectMask, HitEffect.launch)) {
                if (autoGuard)
                    AddForce(ForceMode.Impulse, info.forceVect * 0.1f, info.hitPoint);
                else
                    AddForce(ForceMode.Impulse, info.forceVect, info.hitPoint);
            }
        }
    }

    public bool HaveAutoGuard () {
        return (activeAbility != null && activeAbility.autoGuard);
    }

    public void AdjustHitsTaken (HitInfo info) {
        if (!HaveAutoGuard() && !invincibility && !enemyInvincibility)
        {
            // A boss marks the hit while its count is at most 5. Above 6 it resets the count, sets
            // isBossParry and becomes enemy-invincible. At exactly 6, hitTaken is left as it was.
            if (!isBoss || (isBoss && hitsTaken <= 5)) hitTaken = true;
            else if (isBoss && hitsTaken > 6) { hitTaken = false; isBossParry = true; _hitsTaken = 0; enemyInvincibility = true; }
        } else {
            // Auto-guard or invincibility uses up one-shot invincibility and strips the force bits
            // from the hit.
            invincibility = false;
            info.hitEffectMask &= ~(int)HitEffect.forceMask;
        }
    }
    
    public void ForceStun () {
        // Marks the stun bit before picking the next ability.
        _abilIntentAndValidMask |= (int)CharState.stun;
        TriggerNextAbil();
    }
    
    public void FinishAbilityCheck (HitInfo info) {
        // The running ability is interrupted unless it parries, blocks or stuns, has auto-guard,
        // or the hit is block-immune.
        if (!Masks.MaskContainsAny(currentStateMask, CharState.parry | CharState.block | CharState.stun) 
        && !HaveAutoGuard() && !IsBlockImmune(info))
                FinishActiveAbil();
    }
    
    public virtual void ApplyDamage(HitInfo info) {
        // Clamps health to the range 0 to defaultHealth.
        health = Mathf.Clamp(health - info.damage, 0, defaultHealth);
    }
    
    public virtual void TakeHit(HitInfo info) {
        // Every hit is counted, including hits that are then parried or blocked.
        _lastHit = info;
        _hitsTaken++;
        
        AdjustHitEffectMasks();
        
        HandleHitActions(info);
        
        // A parried hit skips damage, force, ability interruption and the OnHitTaken event.
        bool isParried = CheckForParry(info);
        
        if(isParried == false)
        {
            // Block-immune hits skip damage and force, but still reach the interruption check and
            // the event.
            if(IsBlockImmune(info) == false)
            {
                    
                ApplyDamage(info);
                ApplyForce(info, HaveAutoGuard());
                AdjustHitsTaken(info);
                
                //combo counter
                if(this is Player)
                    (this as Player).comboCounter.lastHitTime -= 0.1f;
            }
                
            FinishAbilityCheck(info);
            
            if (OnHitTaken != null) OnHitTaken(ref info);     
        }      
    }
    
    public void AttackEvent (ref HitInfo hit) {
        // The player's combo counter records the hit before other listeners run.
        if (this is Player)
            (this as Player).comboCounter.AddHit(ref hit);
        if (OnAttack != null) OnAttack(ref hit);
    }
    
    public void AttackEvent () {
        if (OnAttack != null) {
            // Listeners receive a fresh, empty HitInfo.
            HitInfo hit = new HitInfo();
            OnAttack(ref hit);
        }
    }

    /// <summary>
    /// Reacts to game over only by finishing the running ability through the special-pause check.
    /// </summary>
    public void KillAllEnemies () {
        CheckSpecialPause();
    }
    
    /// <summary>
    /// After the delay, activates the effect object. An effect without CFX_AutoDestructShuriken
    /// plays in place; otherwise a copy is created and played, and set to be destroyed rather than
    /// deactivated.
    /// </summary>
    private System.Collections.IEnumerator playParticleAnimation (float delay, ParticleSystem prefab)
    {
        // Wait
        
        yield return new WaitForSeconds(delay);
        prefab.gameObject.SetActive(true);
        
        // Play (instantiate if needed)

        if (prefab.GetComponent<CFX_AutoDestructShuriken>() == null)
            prefab.Play(true);
            else {
            var particleEffect = Instantiate (prefab, prefab.transform.position, Quaternion.identity) as ParticleSystem;

            particleEffect.Play (true);
            particleEffect.GetComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = false;  
        }
    }

    /// <summary>
    /// Returns -1 when facing left and 1 when facing right, from the same scale sign that facing
    /// uses.
    /// </summary>
    public int GetFacingDir() {
        return (spriteAnimator.transform.localScale.x < 0) ? -1 : 1;
    }

    public enum DamageMeterType {
        small,
        medium,
        large
    }
    
    public bool CheckLOS (GameObject obj) {
        // Rays skip layers 14, 16 and 18.
        int lm = (1 << 14) | (1 << 16) | (1 << 18);
        lm = ~lm;
        RaycastHit hit = new RaycastHit();
        Vector3 eyePointWithFacing = GetWorldEyePointWithFacing();
        Vector3 dirToObj = obj.GetComponent<Collider>().bounds.center - eyePointWithFacing;
        // Nothing hit means clear. A hit on the target or on this character also counts as clear.
        if (Physics.Raycast(eyePointWithFacing, dirToObj.normalized, out hit, dirToObj.magnitude, lm))
        {
            if (hit.collider.gameObject != obj && hit.collider.gameObject != gameObject) {
                return false;
            }
        }
        return true;
    }
    
    public bool CheckLOS (Vector3 point) {
        int lm = (1 << 14) | (1 << 16) | (1 << 18);
        lm = ~lm;
        RaycastHit hit = new RaycastHit();
        Vector3 eyePointWithFacing = GetWorldEyePointWithFacing();
        Vector3 dirToObj = point - eyePointWithFacing;
        // Only a hit on this character is excused.
        if (Physics.Raycast(eyePointWithFacing, dirToObj.normalized, out hit, dirToObj.magnitude, lm))
        {
            if (hit.collider.gameObject != gameObject) {
                return false;
            }
        }
        return true;
    }
    
    /// <summary>
    /// Uses the caller's mask as given, and only a hit on the target itself counts as clear.
    /// </summary>
    public bool CheckLOS (GameObject obj, int lm) {
        RaycastHit hit = new RaycastHit();
        Vector3 eyePointWithFacing = GetWorldEyePointWithFacing();
        Vector3 dirToObj = obj.GetComponent<Collider>().bounds.center - eyePointWithFacing;
        if (Physics.Raycast(eyePointWithFacing, dirToObj.normalized, out hit, dirToObj.magnitude, lm))
        {
            if (hit.collider.gameObject != obj) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Mirrors the local eye offset by the root transform's x scale.
    /// </summary>
    public Vector3 GetEyePointWithFacing () {
        Vector3 epwf = eyePoint;
        epwf.x *= transform.localScale.x;
        return epwf;
    }
    
    public Vector3 GetWorldEyePointWithFacing () {
        return transform.localToWorldMatrix.MultiplyPoint3x4(GetEyePointWithFacing());
    }

    /// <summary>
    /// Starts only when no fade is running, so repeated calls do not restart the blink.
    /// </summary>
    public void Fade (float inFadeTime) {
        if (_fadeElapsed < 0f) {
            fadeDuration = inFadeTime;
            _fadeElapsed = 0f;
            deathFade = true;
        }
    }

    public virtual void OnDeath () {}

    /// <summary>
    /// Only clears enemyInvincibility after the delay; it never sets it.
    /// </summary>
    public void CoroutineInvincible(float time)
    {
        StartCoroutine(Invincible(time));
    }
    protected virtual System.Collections.IEnumerator Invincible(float time)
    {
        yield return new WaitForSeconds(time);
        enemyInvincibility = false;
    }
}
