/*
 * Grab-and-slam special attack. It picks an airborne, holdable, living character from the attack's
 * hits and pulls it toward a grab point while the animation plays. It then joins the two bodies
 * and drives them downward until either touches something else. That first contact releases the
 * joint, applies the attack's hits and resumes the paused animation. CheckAbilIsValid must run
 * before Start, since Start works on the grabbedActor it selects; Finish restores gravity and hold
 * flags and clears grabbedActor.
 */
using UnityEngine;

public class PileDriverAttack : Attack{
	protected float smashDownForce;
	
	protected int grabFrame;
	protected Vector3 grabPoint;
	protected Quaternion grabRotation;	
	protected int victimLayer;
	
	public Character grabbedActor;
	protected Vector3 worldGrabPoint;
	/// <summary>
	/// Seconds from clip start to grabFrame; -1 until Start first computes it.
	/// </summary>
	protected float timeToGrab;
	/// <summary>
	/// True from grabFrame until the first contact releases the joint; it drives the downward force
	/// and the contact handling.
	/// </summary>
	protected bool grabbed;
	protected Vector3 grabbedInitPos;
	protected Quaternion grabbedInitRot;
	protected FixedJoint joint;
	
	public PileDriverAttack( PileDriverAttackComponent component, Character attacker, tk2dSpriteAnimator animator ) 
	: base( component, attacker, animator ){
		_charStates = (int)CharState.special;
		smashDownForce = component.smashDownForce;
		grabFrame = component.grabFrame;
		grabPoint = component.grabPoint;
		// grabAngle is in degrees about the z axis and becomes the victim's target rotation.
		grabRotation = Quaternion.Euler( 0, 0, component.grabAngle );
		victimLayer = LayerMask.NameToLayer( component.victimLayer );
		
		timeToGrab = -1;
	}
	
	public override void Start(){
		base.Start();
		
		grabbedActor.rigidbody.useGravity = false;
		
		grabbedInitPos = grabbedActor.transform.position;
		grabbedInitRot = grabbedActor.transform.rotation;
		
		grabbedActor.isHeld = true;
		grabbedActor.gameObject.layer = victimLayer;
		grabbedActor.rotLocked = true;
		grabbedActor.canBreakEnvironment = true;
		grabbed = false;
		attacker.locked = true;
		attacker.clearVelFirst = true;
		attacker.ClearForces();
		attacker.canBreakEnvironment = true;

		//Assert facing dir to the target.
		Vector3 victimFacingDir = grabbedActor.collider.bounds.center - attacker.collider.bounds.center;
		// Facing is turned toward the victim's collider centre only when it points away.
		if( victimFacingDir.x > 0 && attacker.facing == CharFacing.left ){
			attacker.facing = CharFacing.right;
		}else if( victimFacingDir.x < 0 && attacker.facing == CharFacing.right ){
			attacker.facing = CharFacing.left;
		}

		// The grab point is computed once at Start in the attacker's local space, mirrored by
		// facing, then moved to world space; it does not follow the attacker during the pull.
		worldGrabPoint = attacker.transform.localToWorldMatrix.MultiplyPoint3x4(GetGrabPoint(attacker.GetFacingDir()));
		
		// Both bodies report to the same handler, so whichever touches another object first ends
		// the slam.
		grabbedActor.OnContactEvent += GrabbedContactHandler;
		attacker.OnContactEvent += GrabbedContactHandler;
		
		if( timeToGrab < 0 ){
			// Example: grabFrame 6 in a 12 fps clip gives 0.5 s. Computed only on the first Start
			// and reused after.
			timeToGrab = 1.0f / animator.ClipFps * grabFrame;
		}
		
		// Using the pile driver spends all of the player's special power.
		Player.instance.specialPower = 0;
	}
	
	public override void Update(){
		
		
		// Before the grab, t is elapsed clip time over timeToGrab, and Lerp clamps t to 1. With
		// 0.5 s to grab, the victim is halfway at 0.25 s and stays at the grab pose from then on.
		if( !grabbed && !applied ){
			float t = animator.ClipTimeSeconds / timeToGrab;
			grabbedActor.transform.position = Vector3.Lerp( grabbedInitPos, worldGrabPoint, t );
			grabbedActor.transform.rotation = Quaternion.Lerp( grabbedInitRot, grabRotation, t );
		}
	}
	
	public override void FixedUpdate(){
		// While joined, the attacker is accelerated downward each physics step, and the victim
		// follows through the FixedJoint.
		if( grabbed ){
			attacker.AddForce( ForceMode.Acceleration, Vector3.down * smashDownForce );
		}
	}
	
	public override void Finish(){
		base.Finish();
		
		grabbedActor.rigidbody.useGravity = true;
		grabbedActor.isHeld = false;
		attacker.rigidbody.useGravity = true;
		
		grabbedActor.rigidbody.useGravity = true;
		grabbedActor.isHeld = false;
		attacker.canBreakEnvironment = false;
		grabbed = false;
		
		if( joint != null ){
			GameObject.Destroy( joint );
		}
		
		grabbedActor = null;
	}
	
	/// <summary>
	/// At grabFrame the animation pauses until contact. Both characters are unlocked so physics can
	/// move them, and the victim is snapped to the grab pose and fixed to the attacker's rigidbody.
	/// Returns 1 on every frame.
	/// </summary>
	public override int ChangedFrameHandler( int frame ){
		if( !grabbed && frame == grabFrame ){
			animator.Pause();
			
			attacker.locked = false;
			grabbedActor.locked = false;
			
			grabbed = true;
			grabbedActor.transform.rotation = grabRotation;
			grabbedActor.transform.position = worldGrabPoint;
			
			joint = grabbedActor.gameObject.AddComponent<FixedJoint>();
			joint.connectedBody = attacker.rigidbody;
		}
		
		return 1;
	}
	
	public override bool CheckAbilIntent(){
		return Keys.KeyPressed( Keys.KeyEnum.specialMove );
	}
	
	/// <summary>
	/// Goes on only if the base attack is valid and CheckPower passes; then picks a victim from
	/// hits.
	/// </summary>
	public override bool CheckAbilIsValid(){
		bool valid = base.CheckAbilIsValid();
		
		if( valid && CheckPower() ){
			
			
			
			
			grabbedActor = null;
			Character victim = null;
			// Each qualifying hit overwrites victim, so the last matching character in hits is
			// chosen.
			foreach( AttackHit hit in hits ){
				
				// Only characters can be smacked with a pile driver.
				if( hit.actor as Character ){
					Character t = hit.actor as Character;
					
					// Only characters who can be held can be hit with a pile driver.
					if( t.canBeHeld && 
							!t.grounded && 
							t.health > 0){
						victim = t;
					}
				}
			}
			
			// victim here is the chosen target, or null when none was found.
			if( victim as Enemy ){
				var enemy = victim as Enemy;
				
				// Bosses can never be pile-driven.
				if( enemy.isBoss ){
					return false;
				}
				
				if( enemy.grounded ){
					return false;
				}
			}
			
			if( victim != null ){
				grabbedActor = victim;
			}
			
			// Succeeds only when a victim was chosen, and leaves it in grabbedActor for Start.
			return valid && grabbedActor != null;
		}
		
		return false;
	}
	
	/// <summary>
	/// Contact with anything other than the grabbed character ends the slam. The joint goes and
	/// gravity returns, then hits are searched from the attacker's current pose and applied and the
	/// animation resumes. The handler then unsubscribes itself from both characters.
	/// </summary>
	public void GrabbedContactHandler( ContactEventType type, GameObject other, Vector3 point, Vector3 normal){
		if( grabbed && other != grabbedActor.gameObject ){
							
			GameObject.Destroy( joint );
			attacker.rigidbody.useGravity = true;
			grabbedActor.rigidbody.useGravity = true;
			
			grabbedActor.isHeld = false;

			// Now find the possible hits we can make
			CalcWorldFists( attacker.transform.localToWorldMatrix, attacker.GetFacingDir() );
			FindHits( true );
			ApplyAttack();
			
			attacker.canBreakEnvironment = false;
			animator.Resume();
			grabbed = false;
			
			grabbedActor.OnContactEvent -= GrabbedContactHandler;
			attacker.OnContactEvent -= GrabbedContactHandler;
		}
	}
	
	/// <summary>
	/// Local grab point with x mirrored by facing and y lowered by half the victim's collider
	/// height. Example: grabPoint (1,3,0), facing -1 and height 2 give (-1,2,0).
	/// </summary>
	public Vector3 GetGrabPoint( int facingDir ){
		return new Vector3( grabPoint.x * facingDir,
							grabPoint.y - grabbedActor.collider.bounds.size.y * 0.5f, 
							grabPoint.z );
	}
}
