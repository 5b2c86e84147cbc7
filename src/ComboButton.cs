/*
 * A hittable meter: each hit adds its damage to a clamped meter value that turns a needle.
 * Crossing meterFullValue in either direction swaps between full and not-full animations and
 * sounds. If no hit lands for timeToDecayStart seconds, Update eases the value down to the range
 * minimum along decayCurve over decayDuration. OnStart saves the starting settings, and DoReset
 * restores them and clears the hit history.
 */
using UnityEngine;
using System.Collections.Generic;

public delegate void ComboMeterEventDel(ComboButton cmbBut);

public class ComboButton : Actor, IDamageable, IResetable {

	[SerializeField]
	protected int _defaultHealth;
	protected int _health;
	protected HitInfo _lastHit;
	protected int _hitsTaken;


	#region IDamageable implementation

	public event HitEventDel OnHitTaken;
	public event HealthChangedEventDel OnHealthChanged;

	public int defaultHealth { 
		get { return _defaultHealth; }
	}

	public int health {
		get{ return _health; }
		set{
			_health = value;
			
			if(OnHealthChanged != null){
				OnHealthChanged(this);
			}
		}
	}

	public HitInfo lastHit { 
		get { return _lastHit; }
	}
	
	public int hitsTaken { 
		get { return _hitsTaken; }
	}
	
	#endregion

	[SerializeField]
	protected int _resetPriority;

	/// <summary>
	/// meterRange holds the minimum and maximum, and every value assigned to meterValue is clamped
	/// into it.
	/// </summary>
	public float[] meterRange = new float[]{0,1.0f};
	protected float[] _def_meterRange = new float[2];
	public float meterFullValue;
	protected float _def_meterFullValue;
	public float timeToDecayStart = 5.0f;
	protected float _def_timeToDecayStart;
	public float decayDuration = 10.0f;
	protected float _def_decayDuration;
	/// <summary>
	/// Decay multiplier over normalized time, going from 1 (the value at decay start) to 0 (the
	/// range minimum).
	/// </summary>
	public AnimationCurve decayCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);

	public Rigidbody wheelObject;
	public Vector3 wheelTorqueAxis;
	public float wheelDamageToTorque;

	public Transform meterNeedleObject;
	public AudioClip meterFullSound;
	public AudioClip meterNotFullSound;
	public float meterFullSoundVolume = 1.0f;
	public float meterNotFullSoundVolume = 1.0f;
	public float[] meterNeedleRotationRange = new float[]{0,180.0f};
	public Vector3 meterNeedleRotationAxis;
	public List<tk2dSpriteAnimator> meterNotFullAnimators = new List<tk2dSpriteAnimator>();
	public List<tk2dSpriteAnimator> meterFullAnimators = new List<tk2dSpriteAnimator>();

	protected float _meterValue;
	protected float _def_meterValue;
	protected float _lastMeterValue;
	protected float decayStartValue;

	/// <summary>
	/// -1 means no decay is running.
	/// </summary>
	protected float decayStartTime = -1;

	#region IResettable implementation

	public event ResetEventDel OnReset;



	public int resetPriority {
		get {
			return _resetPriority;
		}
	}
	#endregion

	public event ComboMeterEventDel OnMeterValueChange;

	public float meterValue {
		get { return _meterValue; }
		set {
			// The previous value is kept so the crossing checks below fire only on the assignment
			// that passes meterFullValue.
			_lastMeterValue = _meterValue;
			_meterValue = Mathf.Clamp(value, meterRange[0], meterRange[1]);

			// Value as a fraction of the range width. For example, with a range of 0 to 1, a value
			// of 0.5 and a needle range of 0 to 180, the needle turns 90 degrees about
			// meterNeedleRotationAxis.
			float valueRatio = _meterValue/(meterRange[1] - meterRange[0]);

			if(meterNeedleObject != null){
				meterNeedleObject.rotation = Quaternion.Euler(meterNeedleRotationAxis * (meterNeedleRotationRange[0] + (meterNeedleRotationRange[1] - meterNeedleRotationRange[0])*valueRatio));
			}

			// Dropping from at-or-above full to below it restarts the not-full animators, resets
			// the full ones to frame 0 and plays the not-full sound. The next block does the
			// reverse.
			if(_meterValue < meterFullValue && _lastMeterValue >= meterFullValue){
				foreach(tk2dSpriteAnimator anim in meterNotFullAnimators){
					anim.Play();
				}
				foreach(tk2dSpriteAnimator anim in meterFullAnimators){
					anim.Stop();
					anim.SetFrame(0);
				}
				AudioManager.PlaySound(meterNotFullSound, meterNotFullSoundVolume, transform.position);
			}
			if(_meterValue >= meterFullValue && _lastMeterValue < meterFullValue){
				foreach(tk2dSpriteAnimator anim in meterFullAnimators){
					anim.Play();
				}
				foreach(tk2dSpriteAnimator anim in meterNotFullAnimators){
					anim.Stop();
					anim.SetFrame(0);
				}
				AudioManager.PlaySound(meterFullSound, meterFullSoundVolume, transform.position);
			}

			// Raised on every assignment, even when the clamped value did not change.
			if(OnMeterValueChange != null){
				OnMeterValueChange(this);
			}
		}
	}

	public override void OnStart ()
	{
		base.OnStart ();

		_def_meterRange[0] = meterRange[0];
		_def_meterRange[1] = meterRange[1];
		_def_timeToDecayStart = timeToDecayStart;
		_def_decayDuration = decayDuration;
		// Defaults are captured before the reassignment below, which reapplies the clamp, needle
		// and crossing checks to the starting value.
		_def_meterValue = meterValue;
		_def_meterFullValue = meterFullValue;

		meterValue = _meterValue;

		// The meter starts in the not-full animation state whatever its starting value.
		foreach(tk2dSpriteAnimator anim in meterNotFullAnimators){
			anim.Play();
		}
		foreach(tk2dSpriteAnimator anim in meterFullAnimators){
			anim.Stop();
		}
	}

	public override void Update ()
	{
		base.Update ();

		// A negative timeToDecayStart disables decay. Otherwise decay needs at least one hit, a
		// quiet period since lastHit.time, and a value above the minimum.
		if(timeToDecayStart >= 0){
			if(hitsTaken > 0 && decayStartTime < 0 && Time.time - lastHit.time >= timeToDecayStart && meterValue > meterRange[0]){
				Debug.Log("starting decay");
				decayStartTime = Time.time;
				decayStartValue = meterValue;
			}
		}

		if(decayStartTime >= 0){
			float elapsed = Time.time - decayStartTime;

			if(elapsed <= decayDuration && meterValue > meterRange[0]){
				// Eases down from the value at decay start. For example, with a range of 0 to 1, a
				// start value of 0.8 and a curve value of 0.5, the result is 0.4.
				meterValue = meterRange[0] + (decayStartValue - meterRange[0])*decayCurve.Evaluate(elapsed/decayDuration);
			}
			else{
				// When decayDuration runs out, or the value already sits at the minimum, the value
				// snaps to the minimum and decay stops.
				Debug.Log("decay ended");
				meterValue = meterRange[0];
				decayStartTime = -1;
			}
		}
	}

	#region IDamageable implementation

	public void TakeHit (HitInfo info)
	{
		_lastHit = info;
		_hitsTaken++;

		// Damage adds to the meter and cancels any running decay. Because lastHit now holds this
		// hit, the decay countdown restarts from this hit's time.
		meterValue = meterValue + info.damage;

		decayStartTime = -1f;

		//just extra stuff that can be done
		if(wheelObject != null){
			// The optional wheel gets an impulse torque proportional to the damage.
			wheelObject.AddTorque(wheelTorqueAxis * info.damage * wheelDamageToTorque, ForceMode.Impulse);
		}

		if(OnHitTaken != null){
			OnHitTaken(ref info);
		}
	}

	#endregion

	#region IResetable implementation

	public void DoReset ()
	{
		meterRange[0] = _def_meterRange[0];
		meterRange[1] = _def_meterRange[1];
		timeToDecayStart = _def_timeToDecayStart;
		decayDuration = _def_decayDuration;
		meterFullValue = _def_meterFullValue;
		// Restoring the value through the setter reruns the needle, the crossing animations and
		// the change event.
		meterValue = _def_meterValue;

		_hitsTaken = 0;
		_lastHit = null;
		decayStartTime = -1;

		if(OnReset != null){
			OnReset();
		}
	}

	#endregion
}
