/*
 * Per-frame behaviour of a thrown boss hammer: it arms its hit after a delay, spins toward its
 * target, and checks a sphere around itself for damageable actors. A landed hit damages the first
 * valid actor, kicks the hammer back upward and deactivates it after half a second. If the player
 * had struck the hammer first, the hit is also reported as the player's attack. Once enough
 * bounces are counted it plays a death particle and blinks out before deactivating.
 */
using UnityEngine;
using System.Collections;

public class BossPHammer : Throwable {

	/// <summary>
	/// Guards the death particle so it plays once, on the first frame that bounces reaches
	/// maxBounces.
	/// </summary>
	private bool destroyed = false;
	public ParticleSystem deathPart;
	public float hammerRotZ = 270.0f;
	public override void Update ()
	{
		// Only the first hit is delayed: once hitsGiven is above zero, this never re-arms
		// applyHit.
		if(hitsGiven == 0 && timeActivated > 0 && Time.time - timeActivated >= timeToActivateHit){
			applyHit = true;
		}
		
		// Setting fadeElapsed to 0 begins the blink-out, but the blinking itself only runs once
		// bounces exceeds maxBounces.
		if(Time.time - timeActivated > maxActiveTime && fadeElapsed < 0){ //no hit registered! just vanish!
			fadeElapsed = 0;
			lastBlink = -1;
		}
		if(bounces >= maxBounces && !destroyed){
			destroyed = true;
			deathPart.Play();

		}
		if(fadeElapsed >= 0 && bounces > maxBounces)
		{	
			if(fadeElapsed <= fadeTime){
				// A lastBlink of -1 forces a toggle on the first fading frame; after that, the
				// renderer flips every blinkFreq seconds.
				if(lastBlink < 0 || Time.time - lastBlink >= blinkFreq){
					meshRenderer.enabled = !meshRenderer.enabled;
					lastBlink = Time.time;
				}
				fadeElapsed += Time.deltaTime;
			}
			else{
				applyHit = false;
				SetActive(false);
			}
		}
		else{
			// The sign of the horizontal offset to the target picks the spin direction, so each
			// frame the hammer rotates by hammerRotZ one way or the other.
			if(target.transform.position.x - this.transform.position.x > 0.0f){
				Quaternion newRotation =  Quaternion.Euler(new Vector3 (0f,0f,hammerRotZ));

				rigidbody.MoveRotation( rigidbody.rotation * newRotation );
			}
			else{

				Quaternion newRotation = Quaternion.Euler (new Vector3 (0f, 0f, hammerRotZ*(-1f)));
				rigidbody.MoveRotation( rigidbody.rotation *newRotation );
			}
		}	
	
		if(applyHit && fadeElapsed < 0){
			hitColls = Physics.OverlapSphere (transform.position, hitRange);
			if (hitColls != null) {
				foreach (Collider c in hitColls) {
					// Skips triggers and any collider whose layer bit is not already in hitLayer;
					// ORing the bit in leaves the mask unchanged only when it was present.
					if (c.isTrigger || (hitLayer.value | 1 << c.gameObject.layer) != hitLayer.value)
						continue;
					if (c.gameObject.activeInHierarchy) {
						if (!(hitsTaken > 0 && lastHit.attacker is Player && c.gameObject == Player.instance.gameObject)) { //don't hit player after he's hit it once
							Actor actor = c.GetComponent<Actor> ();
							if (actor != null && actor != this && actor is IDamageable) {
								closestP = actor.GetComponent<Collider> ().ClosestPointOnBounds (transform.position);
								toClosestP = closestP - transform.position;
								d = actor as IDamageable;
								HitInfo hit = new HitInfo ();
								hit.attacker = this;
								hit.victim = actor;
								hit.hitEffectMask = actor is Player ? (int)HitEffect.damage : (int)HitEffect.enemyDamage;
								hit.hitPoint = closestP;
								hit.forceMode = ForceMode.Impulse;
								hit.forceVect = toClosestP.normalized * hitSpeed;
								hit.damage = damage;
								d.TakeHit (hit);
								_hitsGiven += 1;
								// A hammer the player has already hit passes this damage on as a
								// player attack, so the player's attack handling sees it too.
								if (hitsTaken > 0 && lastHit.attacker != null && lastHit.attacker is Player) {
									Player.instance.AttackEvent (ref hit);
								}
								StartCoroutine (waitToSetUnactive()); //so it doesn't try hitting drake while it's going away
								//so that hammer looks more "on hit" and not just bounce off hammer..
								clearVelFirst = true;
								// The rebound is half hitSpeed pointing away from the victim, with
								// its vertical part forced upward and doubled. For example, a hit
								// straight down at hitSpeed 10 gives a y of 10.
								Vector3 hitV = toClosestP.normalized * hitSpeed*-0.5f;
								if(hitV.y < 0){
									hitV.y *= -1;
								}
								hitV.y*=2;
								AddForce (ForceMode.Impulse, hitV);
								
								// Adds minus twice the current spin as a velocity change, which
								// leaves the hammer spinning the other way at the same rate.
								rigidbody.AddTorque(0f,0f,rigidbody.angularVelocity.z*-2f,ForceMode.VelocityChange);
								applyHit = false;
								canBreakEnvironment = false;
								if (hitEffect != null) {
									hitEffect.Play ();
								} else if (hitEffectName != "default") {
									EffectManager.FireEffect (hitEffectName, closestP, Vector3.one, Quaternion.Euler (0, 0, Mathf.Atan2 (toClosestP.normalized.y, toClosestP.normalized.x) * Mathf.Rad2Deg));
								}
								AudioManager.PlaySound (hitSound, transform.position);
								// Only one actor is hit per check.
								break;
							}
						}
					}
				}
			}
		}
	}

	private IEnumerator waitToSetUnactive(){
		// The collider acts as a trigger for half a second, then the hammer deactivates.
		collider.isTrigger = true;
		yield return new WaitForSeconds(0.5f);
		collider.isTrigger = false;
		SetActive (false);
	}
}
