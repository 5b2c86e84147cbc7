using System;
using UnityEngine;

public class PhysicsButtonDamageable : PhysicsButton, IDamageable {

    //PUBLIC, SERIALIZED:

    //The button's max health:
    [SerializeField]
    protected int _defaultHealth = 100;
	public int defaultHealth { get { return _defaultHealth; } }

    //PROTECTED:
	protected int				_health;								//The button's current health.
	public int health { get { return _health; } set{ _health = value; } }

	protected HitInfo			_lastHit					= null;		//The HitInfo object associated with the last successful hit on the button.
	public HitInfo lastHit { get { return _lastHit; } }

	protected int				_hitsTaken					= 0;		//The number of successful hits the button has taken in total.
	public int hitsTaken { get { return _hitsTaken; } }

    //EVENTS:

    public event HitEventDel OnHitTaken;
    public event HealthChangedEventDel OnHealthChanged;

	public override void OnStart(){
		base.OnStart();
		health = defaultHealth;
	}

	public override void DoReset(){
		base.DoReset();
		health = defaultHealth;
		_hitsTaken = 0;
		_lastHit = null;
	}

	public void TakeHit(HitInfo info){
		_hitsTaken++;
		_lastHit = info;
		if (info.attacker != null){
			Type attackType = info.attacker.GetType();
			if (filterMap.ContainsKey(attackType)){
				HitFilter filter = filterMap[attackType];
				if (incrementedPress){	//Then we want to either set our health directly, or add to the sprite index manually, along with updating the y position:
					// Integer division: with 10 frames and 3 presses each hit advances 3 frames,
					// reaching the last frame on the third.
					int frSub = (numFrames - 1) / numOfPresses;
					spriteAnimator.SetFrame(spriteAnimator.CurrentFrame + frSub);

					//Instantly destroy the button if our final frame has been reached:
					if (spriteAnimator.CurrentFrame == numFrames - 1){
						health = 0;
					}

					// Each hit moves the collider a fraction of the remaining distance toward
					// destCollCenter, so it approaches it without overshooting.
					bColl.center = Vector3.Lerp(bColl.center, destCollCenter, 0.29f / numOfPresses);
				}
				//If our info.hitEffectMask contains any of the conditions we want to produce our hitEffect, produce it:
				if (Masks.MaskContainsAny(info.hitEffectMask, filter.hitEffectMask)){
					Touch();
					AudioManager.PlaySound(pressSound, transform.position);
				}
			}
		}
		
		// Every hit counts and is reported, even from an attacker that no filter accepts.
		if (OnHitTaken != null) OnHitTaken(ref info);
	}
}
