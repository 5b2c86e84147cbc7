/*
 * Volume trigger that reacts to its own touch changes: it builds a HitInfo from hit_filter and
 * passes it to the instigating actor's TakeHit while that actor is active and still inside.
 */
using UnityEngine;

public class TriggerDamage : TriggerByVolume {
	
	public HitFilter hit_filter;
	
	void Start () {		
		
		OnTriggerTouchChange += HandleTouchChange;
		hit_filter.Init(1);
		
	}	
	
	void HandleTouchChange(Trigger t){
		if (!_actorInstigator.gameObject.activeInHierarchy)
		{
			return;
		}
		// This runs for both touch and untouch notifications. Because exit clears actorInVolume
		// before UnTouch, the instigator leaving deals no damage.
		if (isActive && actorInVolume)
		{
			Debug.Log("Doing damage to"+_actorInstigator.gameObject.name);
			// The instigator must implement IDamageable; the as cast yields null otherwise.
			IDamageable dmg2 = _actorInstigator as IDamageable;
			HitInfo hit = new HitInfo();
			hit.attacker = this;  // Trigger
			hit.victim = _actorInstigator;  // Target actor's Actor component
			hit.hitEffectMask = hit_filter.hitEffectMask;  // Effect
			hit.damage = hit_filter.damage;
			hit.forceMode = hit_filter.forceMode;
			hit.forceVect = hit_filter.forceVector;
			dmg2.TakeHit(hit);
		}
	}	
}
