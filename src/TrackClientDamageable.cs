using UnityEngine;

/// <summary>
/// Damagable TrackClient object.
/// </summary>
public class TrackClientDamageable : TrackClient, IDamageable {
	
	/// <summary>
	/// Health restored on start and on reset.
	/// </summary>
	[SerializeField]
	protected int _defaultHealth = 0;
    /// <summary>
    ///     The value to restore health to when the TrackClientDamageable is reset. Defaults set within the inspector.
    /// </summary>
	public int defaultHealth { get { return _defaultHealth; } }
	
	protected int _health;
    /// <summary>
    ///     The current health of the TrackClientDamageable. The setter fires of a <see cref="TrackClientDamageable.OnHealthChanged"/>
    /// </summary>
	public int health { 
		get { return _health; }
		// Every assignment raises OnHealthChanged, including the ones made on start and on reset.
		set { 
			_health = value;
			if (OnHealthChanged != null) {
				OnHealthChanged(this);
			}
		}
	}
	
    /// <summary>
    ///     Determines whether or not the Collider should take hits from collisions.
    /// </summary>
	public bool takeCollisionHits = false;
    /// <summary>
    ///     Represents the necessary force required to cause damage. Applies only when collision hits are enabled.
    /// </summary>
    public float[] forceRange = new float[2];
	
	protected HitInfo _lastHit;
	/// <summary>
    ///     A reference for the last HitInfo object that the TrackClientDamageable received.
	/// </summary>
	public HitInfo lastHit { get { return _lastHit; } }
	
	protected int _hitsTaken = 0;
    /// <summary>
    ///     The number of hits taken by the TrackClientDamageable.
	/// </summary>
	public int hitsTaken { get { return _hitsTaken; } }
	

    
	/// <summary>
    ///     Occurs when a valid hit has been taken.
	/// </summary>
	public event HitEventDel OnHitTaken;
	/// <summary>
    ///     Occurs when <see cref="TrackClientDamageable.health"/> has been changed.
	/// </summary>
	public event HealthChangedEventDel OnHealthChanged;
	
	/// <summary>
    ///     Establishes the current and default health on start.
	/// </summary>
	public override void OnStart() {
		base.OnStart ();
		
		health = defaultHealth;
	}
	
	/// <summary>
    ///     Lets the TrackClientDamageable register a HitInfo object and fires off <see cref="TrackClientDamageable.OnHitTaken"/> event.
	/// </summary>
	public void TakeHit(HitInfo info) {
		_hitsTaken++;
		_lastHit = info;
		// Health is not clamped, so it can drop below zero.
		health -= info.damage;
		
		if (OnHitTaken != null) {
			// Passed by reference, so handlers can change the info passed to later handlers.
			OnHitTaken(ref info);
		}
	}
	
	/// <summary>
	/// If hit taking via collision is enabled, this will create a HitInfo object from the collision.
	/// </summary>
	private void OnCollisionEnter(Collision col) {
		float force = col.relativeVelocity.magnitude;
		if (takeCollisionHits) {
			// Either bound can be switched off by making it negative; with the range [2, -1], any
			// impact speed of 2 or more counts as a hit.
			if ((forceRange[0] < 0 || force >= forceRange[0])
				&& (forceRange[1] < 0 || force <= forceRange[1])) {
				HitInfo info = new HitInfo();
				// The attacker is null when the other object has no Actor.
				info.attacker = col.gameObject.GetComponent<Actor>();
				info.victim = this;
				info.hitEffectMask = (int)(HitEffect.collision);
				TakeHit(info);
				
			}
		}
	}
			     
    /// <summary>
    ///     Handles resetting of the TrackClientDamageable.
    /// </summary>
	public override void DoReset() {
		// The base reset runs first, then the hit count and health are restored; health raises
		// OnHealthChanged.
		base.DoReset ();
		
		_hitsTaken = 0;
		_lastHit = null;
		
		// Setting health again raises OnHealthChanged once more, so listeners see the restored
		// value.
		health = defaultHealth;
	}
}
