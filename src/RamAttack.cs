/*
 * Charging attacks. Once the animation reaches an attack frame, the attacker is pushed forward
 * every physics step. On each later animation frame it looks for hits and applies them, ends early
 * when it hits a player, and is stunned when a blocking layer lies within one unit ahead;
 * maxRamTime also limits the ram. A special physics material is swapped onto the collider for the
 * duration, and ApplyHitTo turns one actor into a hit using the filter for its type.
 * RamAttackSupervisor repeats RamAttack member for member.
 */
using UnityEngine;
using System.Collections.Generic;

public class RamAttack : Attack {
	protected bool startRam; //< Flags cycle start when the ram attack should start
	/// <summary>
	/// Layer mask bits from the component; the forward raycast stuns only on these layers.
	/// </summary>
	protected int blockingLayers;
	protected float ramSpeed;
	protected float maxRamTime;
	protected PhysicMaterial physMaterial;
	protected List<int> effectFrames;
	protected string effectName;

	/// <summary>
	/// Hit count per victim type during one ram, reset to zero for every filtered type at Start.
	/// </summary>
	protected Dictionary<System.Type,int> hitCounts;
	
	public RamAttack( RamAttackComponent component, Character attacker, tk2dSpriteAnimator animator )
	: base( component, attacker, animator ){
		_charStates = (int)CharState.busy;
		
		blockingLayers = component.blockingLayers.value;
		ramSpeed = component.ramSpeed;
		maxRamTime = component.maxRamTime;
		physMaterial = component.physMaterial;
		effectFrames = component.effectFrames;
		effectName = component.effectName;
		
		hitCounts = new Dictionary<System.Type, int>();
		
		startRam = false;
	}
	
	public override void Start(){
		base.Start();
		ClearHitCounts();
		// The collider material is replaced for the ram and put back to physMaterialStandard in
		// Finish.
		attacker.collider.material = physMaterial;
	}
	
	public override void FixedUpdate(){
		if( startRam ){
			// An impulse of ramSpeed along the facing is added every physics step while ramming;
			// ramSpeed 2 facing left adds (-2,0,0) per step.
			attacker.AddForce( ForceMode.Impulse, GetRamSpeed( attacker.GetFacingDir() ) );
		}
	}
	
	public override void Finish(){
		base.Finish();
		
		startRam = false;
		// Velocity and queued forces are cleared so the accumulated ram impulse does not carry on
		// after the attack.
		attacker.clearVelFirst = true;
		attacker.ClearForces();
		attacker.collider.material = attacker.physMaterialStandard;
	}
	
	/// <summary>
	/// startRam latches on the first attack frame and stays on until Finish, so every later frame
	/// also searches for hits. Returns the number of hits found on this frame, 0 before the ram
	/// starts.
	/// </summary>
	public override int ChangedFrameHandler( int frame ){
		int hits = 0;
		
		if( attackFrames.Contains( frame ) ){
			startRam = true;
		}
		
		if( startRam ){
			// Now find the possible hits we can make
			CalcWorldFists( attacker.transform.localToWorldMatrix, attacker.GetFacingDir() );
			hits = FindHits();
			
			if( hits > 0 ){
				ApplyAttack();
				
				PlayStrikeSound();
				// special case for player vs enemies
				foreach( AttackHit hit in this.hits ){
					// Hitting a player ends the ram at once.
					if( hit.actor as Player ){
						attacker.FinishActiveAbil();
					}
				}
			}
			
			//Find whether colliding with anything
			Vector3 rayDir = ( attacker.facing == CharFacing.left )? Vector3.left : Vector3.right;
			// A blocking surface within 1 unit ahead of the collider centre stuns the attacker.
			if( Physics.Raycast( attacker.collider.bounds.center, rayDir, 1.0f, blockingLayers ) ){
				attacker.ForceStun();
			}
			
			// The effect fires only on listed effect frames during the ram, mirrored when facing
			// left.
			if( effectName != string.Empty && effectFrames.Contains( frame ) ){
				EffectManager.FireEffect( effectName, attacker.transform.position, Vector3.one, attacker.transform.rotation, attacker.GetFacingDir() < 0, false );
			}
		}
		
		return hits;
	}
	
	public override bool CheckAbilIsValid(){
		return base.CheckAbilIsValid();
	}
	
	/// <summary>
	/// The ram continues until a stun is intended or maxRamTime seconds pass since startTime.
	/// </summary>
	public override bool CheckAbilIsStillValid(){
		return !Masks.MaskContainsAny( attacker.abilIntentAndValidMask, CharState.stun ) &&
					Time.time - startTime <= maxRamTime;
	}
	
	public void ClearHitCounts(){
		foreach( System.Type t in filterMap.Keys ){
			hitCounts[t] = 0;
		}
	}
	
	public Vector3 GetRamSpeed( int facingDir ){
		return new Vector3( facingDir * ramSpeed, 0, 0 );
	}
	
	/// <summary>
	/// Hits one actor using the HitFilter for its exact runtime type, and ignores types missing
	/// from filterMap. Damageable actors get a HitInfo; other physics actors only get a force at
	/// the point on their collider nearest the attacker's centre.
	/// </summary>
	public void ApplyHitTo( Actor a ){
			// only hit the actor if we can find it in our map
		if( filterMap.ContainsKey( a.GetType() ) ){
			Debug.Log( attacker + "'s ram is hitting " + a + " at " + Time.time );
			System.Type victimType = a.GetType();
			
			hitCounts[victimType]++;
			
			Vector3 color = attacker.collider.bounds.center;
			HitFilter hit = filterMap[victimType];
			
			Vector3 forceVect = hit.forceVector;
			// Filter force x is mirrored by facing and then normalized, so only its direction is
			// passed on: (3,4,0) facing left becomes (-0.6,0.8,0).
			forceVect.x *= attacker.GetFacingDir();
	
			PhysicsActor pa  = a as PhysicsActor;
			if( pa != null ){
				pa.clearVelFirst = true;
			}

			IDamageable ia = a as IDamageable;
			
			if( ia != null ){
				HitInfo hi = new HitInfo();
				hi.attackAbil = this;
				hi.attacker = attacker;
				hi.buildsCombo = hit.buildsCombo;
				hi.damage = hit.damage;
				hi.forceMode = hit.forceMode;
				hi.forceVect = forceVect.normalized;
				hi.hitEffectMask = hit.hitEffectMask;
				hi.hitPoint = a.GetComponent<Collider>().ClosestPointOnBounds( color );
				hi.jumpOffHit = false;
				hi.targetEffectMask = hit.hitOtherEffectMask;
				hi.time = Time.time;
				hi.victim = a;
				
				ia.TakeHit( hi );
			} else if( pa != null ){
				pa.AddForce( hit.forceMode, forceVect.normalized, pa.collider.ClosestPointOnBounds( color ) );
			}
			
			if( shakeCamOnHit ){
				Level.instance.camController.AddShake( shakeStrength, shakeTime );
			}
			
			PlayStrikeSound();
		}
	}
}

/// <summary>
/// Same fields and behaviour as RamAttack, built by RamAttackSupervisorComponent.
/// </summary>
public class RamAttackSupervisor : Attack {
	protected bool startRam; //< Flags cycle start when the ram attack should start
	protected int blockingLayers;
	protected float ramSpeed;
	protected float maxRamTime;
	protected PhysicMaterial physMaterial;
	protected List<int> effectFrames;
	protected string effectName;

	protected Dictionary<System.Type,int> hitCounts;
	
	public RamAttackSupervisor( RamAttackComponent component, Character attacker, tk2dSpriteAnimator animator )
	: base( component, attacker, animator ){
		_charStates = (int)CharState.busy;
		
		blockingLayers = component.blockingLayers.value;
		ramSpeed = component.ramSpeed;
		maxRamTime = component.maxRamTime;
		physMaterial = component.physMaterial;
		effectFrames = component.effectFrames;
		effectName = component.effectName;
		
		hitCounts = new Dictionary<System.Type, int>();
		
		startRam = false;
	}
	
	public override void Start(){
		base.Start();
		ClearHitCounts();
		attacker.collider.material = physMaterial;
	}
	
	public override void FixedUpdate(){
		if( startRam ){
			attacker.AddForce( ForceMode.Impulse, GetRamSpeed( attacker.GetFacingDir() ) );
		}
	}
	
	public override void Finish(){
		base.Finish();
		
		startRam = false;
		attacker.clearVelFirst = true;
		attacker.ClearForces();
		attacker.collider.material = attacker.physMaterialStandard;
	}
	
	/// <summary>
	/// Frame handling matches RamAttack and returns this frame's hit count.
	/// </summary>
	public override int ChangedFrameHandler( int frame ){
		int hits = 0;
		
		if( attackFrames.Contains( frame ) ){
			startRam = true;
		}
		
		if( startRam ){
			// Now find the possible hits we can make
			CalcWorldFists( attacker.transform.localToWorldMatrix, attacker.GetFacingDir() );
			hits = FindHits();
			
			if( hits > 0 ){
				ApplyAttack();
				
				PlayStrikeSound();
				// special case for player vs enemies
				foreach( AttackHit hit in this.hits ){
					if( hit.actor as Player ){
						attacker.FinishActiveAbil();
					}
				}
			}
			
			//Find whether colliding with anything
			Vector3 rayDir = ( attacker.facing == CharFacing.left )? Vector3.left : Vector3.right;
			if( Physics.Raycast( attacker.collider.bounds.center, rayDir, 1.0f, blockingLayers ) ){
				attacker.ForceStun();
			}
			
			if( effectName != string.Empty && effectFrames.Contains( frame ) ){
				EffectManager.FireEffect( effectName, attacker.transform.position, Vector3.one, attacker.transform.rotation, attacker.GetFacingDir() < 0, false );
			}
		}
		
		return hits;
	}
	
	public override bool CheckAbilIsValid(){
		return base.CheckAbilIsValid();
	}
	
	public override bool CheckAbilIsStillValid(){
		return !Masks.MaskContainsAny( attacker.abilIntentAndValidMask, CharState.stun ) &&
					Time.time - startTime <= maxRamTime;
	}
	
	public void ClearHitCounts(){
		foreach( System.Type t in filterMap.Keys ){
			hitCounts[t] = 0;
		}
	}
	
	public Vector3 GetRamSpeed( int facingDir ){
		return new Vector3( facingDir * ramSpeed, 0, 0 );
	}
	
	public void ApplyHitTo( Actor a ){
			// only hit the actor if we can find it in our map
		if( filterMap.ContainsKey( a.GetType() ) ){
			Debug.Log( attacker + "'s ram is hitting " + a + " at " + Time.time );
			System.Type victimType = a.GetType();
			
			hitCounts[victimType]++;
			
			Vector3 color = attacker.collider.bounds.center;
			HitFilter hit = filterMap[victimType];
			
			Vector3 forceVect = hit.forceVector;
			forceVect.x *= attacker.GetFacingDir();
	
			PhysicsActor pa  = a as PhysicsActor;
			if( pa != null ){
				pa.clearVelFirst = true;
			}

			IDamageable ia = a as IDamageable;
			
			if( ia != null ){
				HitInfo hi = new HitInfo();
				hi.attackAbil = this;
				hi.attacker = attacker;
				hi.buildsCombo = hit.buildsCombo;
				hi.damage = hit.damage;
				hi.forceMode = hit.forceMode;
				hi.forceVect = forceVect.normalized;
				hi.hitEffectMask = hit.hitEffectMask;
				hi.hitPoint = a.GetComponent<Collider>().ClosestPointOnBounds( color );
				hi.jumpOffHit = false;
				hi.targetEffectMask = hit.hitOtherEffectMask;
				hi.time = Time.time;
				hi.victim = a;
				
				ia.TakeHit( hi );
			} else if( pa != null ){
				pa.AddForce( hit.forceMode, forceVect.normalized, pa.collider.ClosestPointOnBounds( color ) );
			}
			
			if( shakeCamOnHit ){
				Level.instance.camController.AddShake( shakeStrength, shakeTime );
			}
			
			PlayStrikeSound();
		}
	}
}
