/*
 * A physics body that stands in for a dead actor. It can be shown or hidden, knocked around by
 * hits, and after a hit it deals one filtered hit to the next damageable actor it strikes hard
 * enough. Init builds a map from actor type to filter and subscribes DoReset to the player's enemy
 * reset. SetActive moves it between a detached live state and its original parent. TakeHit arms
 * contact damage and OnCollisionEnter spends it.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeadReplacement : PhysicsActor, IDamageable, IResetable {
    //instance fields

    protected int _health = 100;
    [SerializeField]
    protected int _defaultHealth;

    protected HitInfo _lastHit;
    protected int _hitsTaken;

    [SerializeField]
    protected int _resetPriority;

    protected Transform initParent;
    public bool causeDamageOnContact;
    public List<HitFilter> filters = new List<HitFilter>();
    /// <summary>
    /// Keyed by exact runtime type. When two filters list the same type, the later filter in the
    /// list replaces the earlier one.
    /// </summary>
    protected Dictionary<System.Type, HitFilter> filterMap = new Dictionary<System.Type, HitFilter>();
    //properties
    public int defaultHealth {
        get {
            return _defaultHealth;
        }
    }

    public int health {
        get {
            return _health;
        }
        set {
            _health = value;
            if (OnHealthChanged != null)
                OnHealthChanged(this);
        }
    }

    public HitInfo lastHit {
        get {
            return _lastHit;
        }
    }
    public int hitsTaken {
        get {
            return _hitsTaken;
        }
    }

    public int resetPriority {
        get {
            return _resetPriority;
        }
    }

    //eventss
    public event HitEventDel OnHitTaken;
    public event HealthChangedEventDel OnHealthChanged;
    public event ResetEventDel OnReset;

    //methods
    public void Init() {
        initParent = transform.parent;
        //create map
        for (int i = 0; i < filters.Count; i++) {
            filters[i].Init(i);
            foreach (System.Type type in filters[i].actorTypeList) {
                //contains already?
                if (!filterMap.ContainsKey(type))
                    filterMap.Add(type, filters[i]);
                else filterMap[type] = filters[i];
            }
        }

        // Init must run before any collision, because OnCollisionEnter reads filterMap.
        Player.instance.resetEnemies += DoReset;
    }
    public override void Update() {
        base.Update();

        // Once the body stops overlapping, it drops from the held layer set in SetActive back to
        // its default layer.
        if (gameObject.layer != defaultLayer && !isOverlapping)
            gameObject.layer = defaultLayer;
    }
    public void SetActive(bool val) {
        gameObject.SetActive(val);
        if (val) {
            // Health is set through the property so OnHealthChanged fires on every activation.
            transform.parent = null; health = defaultHealth;
            gameObject.layer = heldLayer;
        }
        else
            transform.parent = initParent;
    }
    public void DoReset() {
        _hitsTaken = 0;
        causeDamageOnContact = false;
        // Resetting hides the body and re-parents it, and clears the counters that would let a
        // stale hit arm contact damage.
        SetActive(false);
        if (OnReset != null) 
            OnReset();
    }
    public void TakeHit(HitInfo info) {
        _hitsTaken++;
        _lastHit = info;
        // A zero hit point takes the overload without a point; otherwise the force acts at the point.
        if (info.hitPoint == Vector3.zero) {
            AddForce(info.forceMode, info.forceVect);
        }
        else
            AddForce(info.forceMode, info.forceVect, info.hitPoint);
        causeDamageOnContact = true;
        if (OnHitTaken != null)
            OnHitTaken(ref info);
    }

    protected override void OnCollisionEnter(Collision col) {
        // Skipping the last attacker's object keeps the body from hitting back whoever knocked it.
        if (causeDamageOnContact && hitsTaken > 0 && col.gameObject != lastHit.attacker.gameObject) {
            Actor actor = col.gameObject.GetComponent<Actor>();

            if (actor != null && actor is IDamageable) {
                System.Type type = actor.GetType();
                // GetType returns the exact class, so a subclass of a mapped actor type needs its
                // own filter entry.
                if (filterMap.ContainsKey(type) && filterMap[type].on) {
                    HitFilter filter = filterMap[type];
                    Vector3 normal = Vector3.zero;

                    //get normal
                    for (int i = 0; i < col.contacts.Length; i++) {
                        if (col.contacts[i].otherCollider.gameObject == col.gameObject) {
                            normal = col.contacts[i].normal;
                            break;
                        }
                    }

                    // A dot of -0.25 or less means the body is moving into the surface, at an
                    // angle of more than about 104 degrees from its normal. It must also be moving
                    // at 1 unit per second or faster.
                    if (Vector3.Dot(rigidbody.velocity.normalized, normal) <= -.25f) {
                        if (rigidbody.velocity.magnitude >= 1.0f) {
                            HitInfo info = new HitInfo();
                            filter.CopyToHitInfo(ref info);
                            info.attacker = this;
                            info.attackAbil = null;
                            info.victim = actor;
                            // The filter's sideways force is negated when the surface normal
                            // points toward +x. Clearing causeDamageOnContact afterwards limits
                            // each armed hit to one victim.
                            info.forceVect.x *= (normal.x > 0.0f ? -1.0f : 1.0f);
                            ((IDamageable)actor).TakeHit(info);
                            causeDamageOnContact = false;
                        }
                    }
                }
            }
        }
    }
}
