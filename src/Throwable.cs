/*
 * A pooled physics projectile. It becomes harmful after timeToActivateHit, damages the first
 * eligible Actor found by an OverlapSphere of hitRange, then deactivates and returns to the pool.
 * Collisions count bounces; passing maxBounces or maxActiveTime starts a blink fade lasting about
 * fadeTime, after which it deactivates. A hit from the Player reactivates it and may re-arm it.
 * BuildSprite must run before the renderer is used, and ReturnToPool needs a subscriber, since
 * SetActive(false) invokes it directly.
 */
using UnityEngine;

public class Throwable : PhysicsActor, IDamageable
{
    public bool spinObject = false;
    public bool showRangeGizmo = false;

    public float hitRange = 1;
    public int maxHealth = 50;
    public int damage;
    public int maxBounces;
    public float timeToActivateHit = 0.25f;
    public float maxActiveTime = 10;
    public float hitSpeed;
    public LayerMask hitLayer = 8448;
    public ParticleSystem hitEffect;
    public string hitEffectName = "default";
    public AudioClip hitSound;
    public float fadeTime = 1;
    protected float timeActivated = -1;
    protected float fadeElapsed = -1;
    protected float lastBlink = -1;
    /// <summary>
    /// Seconds between renderer toggles while fading, shared by every instance.
    /// </summary>
    protected static float blinkFreq = 0.1f;
    public delegate void Deactive(Throwable obj);
    public event HitEventDel OnHitTaken;
    public event HealthChangedEventDel OnHealthChanged;
    public event Deactive ReturnToPool;

    public TrailRenderer trailEffect;
    protected MeshRenderer meshRenderer;
    protected GameObject _target;
    public GameObject target
    {
        get
        {
            return _target;
        }
        set
        {
            _target = value;
        }
    }


    /// <summary>
    /// The actor that threw this object, which is never hit by it.
    /// </summary>
    protected Actor _thrower;
    public Actor thrower
    {
        get
        {
            return _thrower;
        }
        set
        {
            _thrower = value;
        }
    }

    protected int _health;

    public int defaultHealth { get { return maxHealth; } }

    public int health
    {
        get
        {
            return _health;
        }
        // Setting health to zero or below deactivates the object, which returns it to the pool.
        set
        {
            _health = value;
            if (health <= 0)
                SetActive(false);
        }
    }

    protected HitInfo _lastHit;
    public HitInfo lastHit { get { return _lastHit; } }
    protected int _hitsTaken = 0;
    public int hitsTaken { get { return _hitsTaken; } }

    protected int _hitsGiven = 0;
    public int hitsGiven { get { return _hitsGiven; } }

    /// <summary>
    /// +1 for right and -1 for left; it sets the spin direction and the sideways bounce impulse,
    /// and stays 0 until SetFacing runs.
    /// </summary>
    private int attackerFacing;

    protected int bounces = 0;

    protected IDamageable d;

    protected bool _applyHit;
    public bool applyHit
    {
        get
        {
            return _applyHit;
        }
        set
        {
            _applyHit = value;
        }
    }
    protected bool origBreakEnv = false;
    protected Vector3 closestP;
    protected Vector3 toClosestP;
    protected Collider[] hitColls;
    /// <summary>
    /// Caches the inspector value of canBreakEnvironment so that SetActive(true) can restore it
    /// after hits switch it off.
    /// </summary>
    public virtual void BuildSprite()
    {
        origBreakEnv = canBreakEnvironment;
        fadeElapsed = -1;
        _hitsTaken = 0;
        meshRenderer = GetComponent<MeshRenderer>();
    }

    public virtual void SetFacing(CharFacing facing)
    {
        attackerFacing = facing == CharFacing.Right ? 1 : -1;
    }

    /// <summary>
    /// Activation resets all per-throw state and restarts the hit timer. Deactivation stops the
    /// trail and hands the object back through ReturnToPool before disabling the GameObject.
    /// </summary>
    public virtual void SetActive(bool val)
    {
        if (val == true)
        {
            bounces = 0;
            fadeElapsed = -1;
            applyHit = false;
            _hitsGiven = 0;
            health = defaultHealth;
            canBreakEnvironment = origBreakEnv;
            timeActivated = Time.time;
            if (trailEffect != null)
                trailEffect.enabled = true;
            _hitsTaken = 0;
            if (meshRenderer != null)
                meshRenderer.enabled = true;
        }
        else
        {
            fadeElapsed = -1;
            if (trailEffect != null)
                trailEffect.enabled = false;
            ReturnToPool(this);
        }
        gameObject.SetActive(val);
    }

    protected virtual void CalcBounce()
    {
        // Reached either when a fade has started or when bounces hit maxBounces. In the second
        // case fadeElapsed counts up from -1, so with fadeTime 1 the blinking lasts about two
        // seconds.
        if (fadeElapsed >= 0 || bounces >= maxBounces)
        {
            if (fadeElapsed <= fadeTime)
            {
                if (lastBlink < 0 || Time.time - lastBlink >= blinkFreq)
                {
                    meshRenderer.enabled = !meshRenderer.enabled;
                    lastBlink = Time.time;
                }
                fadeElapsed += Time.deltaTime;
            }
            else
            {
                applyHit = false;
                SetActive(false);
            }
        }
    }

    public override void Update()
    {
        base.Update();
        // Arms the object once, after timeToActivateHit seconds, for example 0.25 s, while it has
        // hit nothing yet. The timeActivated > 0 check keeps a never-activated object unarmed.
        if (hitsGiven == 0 && timeActivated > 0 && Time.time - timeActivated >= timeToActivateHit)
        {
            applyHit = true;
        }
        if (Time.time - timeActivated > maxActiveTime && fadeElapsed < 0)
        {
            fadeElapsed = 0;
            lastBlink = -1;
        }
        CalcBounce();
        // Hits are checked only while no fade is running.
        if (applyHit == true && fadeElapsed < 0)
        {
            hitColls = Physics.OverlapSphere(transform.position, hitRange);
            if (hitColls != null)
            {
                foreach (Collider collider in hitColls)
                {
                    // The collider must be solid, its layer bit must be set in hitLayer (OR-ing
                    // the bit leaves the mask unchanged), and it must be active. The Player is
                    // skipped when the last hit on this object came from the Player.
                    if ((collider.isTrigger == false && hitLayer.value == (hitLayer.value | (1 << collider.gameObject.layer))) &&
    collider.gameObject.activeInHierarchy &&
    (hitsTaken <= 0 || !(lastHit.attacker is Player) || collider.gameObject != Player.instance.gameObject))
                    {
                        Actor actor = collider.GetComponent<Actor>();
                        if (actor != null && actor != this && thrower != actor)
                        {
                            closestP = actor.GetComponent<Collider>().ClosestPointOnBounds(transform.position);
                            toClosestP = closestP - transform.position;
                            d = actor as IDamageable;
                            HitInfo hit = new HitInfo();
                            hit.attacker = this;
                            hit.victim = actor;
                            // Players receive the blade effect and every other actor receives
                            // smash.
                            hit.hitEffectMask = (int)((actor is Player) ? HitEffect.blade : HitEffect.smash);
                            hit.hitPoint = closestP;
                            hit.forceMode = ForceMode.Impulse;
                            // The force pushes the victim along the line from this object to the
                            // nearest point of the victim's bounds, scaled by hitSpeed.
                            hit.forceVect = (toClosestP.normalized * hitSpeed);
                            hit.damage = damage;

                            d.TakeHit(hit);
                            _hitsGiven++;
                            // A hit landed after the Player batted this object is also reported to
                            // the Player.
                            if (hitsTaken > 0 && lastHit.attacker != null)
                            {
                                if (lastHit.attacker is Player)
                                {
                                    Player.instance.AttackEvent(ref hit);
                                }
                            }
                            // Only the first eligible actor gets hit; deactivation returns the
                            // object to the pool, and the loop stops after this hit.
                            SetActive(false);
                            clearVelFirst = true;
                            // The recoil is half of hitSpeed, aimed back away from the victim.
                            AddForce(ForceMode.Impulse, toClosestP.normalized * hitSpeed * -0.5f);
                            applyHit = false;
                            canBreakEnvironment = false;

                            if (hitEffect != null)
                            {
                                // The effect is turned to face the hit direction; for example, a
                                // direction of (0,1) gives a Z rotation of 90 degrees.
                                ParticleSystem obj = Instantiate(hitEffect, closestP, Quaternion.Euler(0, 0, Mathf.Atan2(toClosestP.normalized.y, toClosestP.normalized.x) * Mathf.Rad2Deg)) as ParticleSystem;
                                obj.GetComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = false;
                                obj.Play(true);
                            }
                            else if (hitEffectName != "default")
                            {
                                // "default" means no named effect is fired.
                                EffectManager.FireEffect(hitEffectName, closestP, Vector3.one, Quaternion.Euler(0, 0, Mathf.Atan2(toClosestP.normalized.y, toClosestP.normalized.x) * Mathf.Rad2Deg));
                            }
                            AudioManager.PlaySound(hitSound, transform.position);
                            break;
                        }
                    }
                }
            }
        }
    }
    public override void FixedUpdate()
    {
        base.FixedUpdate();
        // Spins at 2000 degrees per second in the thrower's facing direction, and stops while
        // fading.
        if (spinObject && fadeElapsed < 0)
            transform.Rotate(Vector3.forward, Time.deltaTime * attackerFacing * 2000, Space.Self);
    }
    protected override void OnCollisionEnter(Collision col)
    {
        base.OnCollisionEnter(col);
        // Once bounces exceed maxBounces, a contact starts the fade; before that, each contact
        // kicks the object up and forward.
        if (bounces > maxBounces)
        {
            fadeElapsed = 0;
            lastBlink = -1;
        }
        else
        {
            AddForce(ForceMode.Impulse, 2 * attackerFacing, 4, 0);
        }
    }

    protected override void OnCollisionExit(Collision col)
    {
        base.OnCollisionExit(col);
        // The count stops at maxBounces + 1. With maxBounces 2, three exits reach 3, and the next
        // contact starts the fade.
        if (bounces <= maxBounces)
            bounces++;
    }

    /// <summary>
    /// A player hit reactivates the object first, then resets the bounces and restarts the hit
    /// timer; only smash hits re-arm it as a weapon.
    /// </summary>
    public virtual void TakeHit(HitInfo info)
    {
        if (info.attacker is Player)
            SetActive(true);
        _hitsTaken++;
        // Runs after a Player-triggered reactivation has restored full health, so only damage from
        // this hit counts. Reaching zero deactivates the object through the health setter.
        health -= info.damage;
        AddForce(info.forceMode, info.forceVect);
        if (info.attacker is Player)
        {
            timeActivated = Time.time;
            canBreakEnvironment = false;
            // buildsCombo is set before AttackEvent so that the event receives it.
            info.buildsCombo = Masks.MaskContainsAny(info.hitEffectMask, HitEffect.smash);
            bounces = 0;
            Player.instance.AttackEvent(ref info);
            applyHit = Masks.MaskContainsAny(info.hitEffectMask, HitEffect.smash);
        }
        else
            bounces++;
        // Stored last, so the target filter in Update sees the latest attacker.
        _lastHit = info;
    }

    public override void OnGizmosAll()
    {
        base.OnGizmosAll();
        if (showRangeGizmo)
        {
            Gizmos.color = Color.red;
            // Draws the same radius that Update uses for its OverlapSphere.
            Gizmos.DrawWireSphere(transform.position, hitRange);
        }
    }
}
