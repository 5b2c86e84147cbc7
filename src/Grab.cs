/*
 * Seizes a nearby physics actor and moves it into a held pose beside the attacker.
 * CheckAbilIsValid picks the victim from the attack's hits. At leadUpEndFrame, ChangedFrameHandler
 * checks that the victim still overlaps the first fist sphere, stores carry state on the attacker,
 * works out the target point and rotation, and starts the move timer. Update then interpolates the
 * victim's rotation and position over moveVictimDuration. Finish snaps the victim to the final
 * pose and joins it to the attacker with a FixedJoint.
 */
using UnityEngine;

public class Grab : Attack
{
	private bool requireStunnedVictim;

	private int leadUpEndFrame;

	private float moveVictimDuration;

	/// <summary>
	/// -1 means no move is running; ChangedFrameHandler sets it to 0 and Update advances it by
	/// frame time.
	/// </summary>
	private float moveElapsed;

	private AnimationCurve moveVictimCurve;

	private Vector3 grabPoint;

	private float grabRotationZ;

	private Quaternion grabRotation;

	protected PhysicsActor grabbedActor;

	private IDamageable damageableActor;

	private Vector3 worldGrabPoint;

	/// <summary>
	/// World point on the near edge of the victim's bounds at mid height; this edge point, not the
	/// victim's origin, is carried onto worldGrabPoint.
	/// </summary>
	private Vector3 initWorldPointOnVictim;

	/// <summary>
	/// Negated local-space position of initWorldPointOnVictim. Turned back to world with the
	/// victim's current matrix, it moves the origin so that the edge point lands on the
	/// interpolated target.
	/// </summary>
	private Vector3 diff;

	protected Quaternion grabbedInitRot;

	public Grab(GrabComponent component, Character attacker, tk2dSpriteAnimator animator)
		: base(component, attacker, animator)
	{
		_charStates = (int)CharState.grab;
		requireStunnedVictim = component.requireStunnedVictim;
		leadUpEndFrame = component.leadUpEndFrame;
		moveVictimDuration = component.moveVictimDuration;
		moveVictimCurve = component.moveVictimCurve;
		grabPoint = new Vector3(component.grabPoint.x, component.grabPoint.y, component.grabPoint.z);
		// The w component holds the extra z rotation, in degrees, given to the victim.
		grabRotationZ = component.grabPoint.w;
		moveElapsed = -1f;
	}

	public override void Start()
	{
		base.Start();
		moveElapsed = -1f;
		damageableActor = grabbedActor as IDamageable;
		if (attacker is Player)
		{
			// A player's grab uses up all special power; CheckPower gates it in CheckAbilIsValid.
			Player.instance.specialPower = 0f;
		}
	}

	public override void Update()
	{
		if (grabbedActor != null && moveElapsed >= 0f && moveElapsed <= moveVictimDuration)
		{
			// Example: with moveVictimDuration 0.5 and moveElapsed 0.25, progress is 0.5, so
			// rotation and x/z are halfway.
			float progress = moveElapsed / moveVictimDuration;
			grabbedActor.transform.rotation = Quaternion.Lerp(grabbedInitRot, grabRotation, progress);
			// The offset is recomputed from the victim's current rotation, so it follows the
			// rotation as that lerps.
			Vector3 offset = grabbedActor.transform.localToWorldMatrix.MultiplyVector(diff);
			// x and z move linearly, while y follows moveVictimCurve scaled to the height gap.
			// With the default EaseInOut curve, the lift starts and ends slowly.
			grabbedActor.transform.position = new Vector3(Mathf.Lerp(initWorldPointOnVictim.x, worldGrabPoint.x, progress) + offset.x, initWorldPointOnVictim.y + moveVictimCurve.Evaluate(progress) * (worldGrabPoint.y - initWorldPointOnVictim.y) + offset.y, Mathf.Lerp(initWorldPointOnVictim.z, worldGrabPoint.z, progress) + offset.z);
			// Time is added after positioning, so the last step can stop short of progress 1;
			// Finish sets the exact end pose.
			moveElapsed += Time.deltaTime;
		}
		// A victim that reaches zero health releases the carry and ends the ability.
		if (damageableActor != null && damageableActor.health <= 0)
		{
			attacker.RemoveCarry();
			attacker.FinishActiveAbil();
		}
	}

	public override void FixedUpdate()
	{
	}

	public override void Finish()
	{
		base.Finish();
		// carryActor is set only when the victim was in reach at leadUpEndFrame; otherwise nothing
		// is attached.
		if (attacker.carryActor != null)
		{
			grabbedActor.transform.rotation = grabRotation;
			grabbedActor.transform.position = worldGrabPoint + grabbedActor.transform.localToWorldMatrix.MultiplyVector(diff);
			moveElapsed = -1f;
			grabbedActor.ClearForces();
			grabbedActor.clearVelFirst = true;
			// The joint sits on the victim and connects to the attacker's rigidbody; it breaks
			// above 5000 force or torque.
			attacker.carryJoint = grabbedActor.gameObject.AddComponent<FixedJoint>();
			attacker.carryJoint.connectedBody = attacker.rigidbody;
			attacker.carryJoint.breakForce = 5000f;
			attacker.carryJoint.breakTorque = 5000f;
			// Releases the lock set in ChangedFrameHandler once the victim is attached.
			attacker.locked = false;
		}
	}

	public override int ChangedFrameHandler(int frame)
	{
		if (grabbedActor != null && frame == leadUpEndFrame)
		{
			CalcWorldFists(attacker.transform.localToWorldMatrix, attacker.GetFacingDir());
			// Reach test: a sphere at the first fist's world position, with radius taken from that
			// fist's w.
			Collider[] overlaps = Physics.OverlapSphere(worldFists[0], fists[0].w);
			bool victimInReach = false;
			foreach (Collider collider in overlaps)
			{
				if (collider.gameObject == grabbedActor.gameObject)
				{
					victimInReach = true;
				}
			}
			if (!victimInReach)
			{
				// Out of reach: moveElapsed stays -1, so Update moves nothing and Finish attaches
				// nothing.
				return 0;
			}
			attacker.carryInitMass = grabbedActor.rigidbody.mass;
			// The original mass is stored on the attacker before the victim's mass drops to 0.1.
			grabbedActor.rigidbody.mass = 0.1f;
			grabbedActor.ClearForces();
			grabbedActor.clearVelFirst = true;
			grabbedInitRot = grabbedActor.transform.rotation;
			grabbedActor.isHeld = true;
			attacker.clearVelFirst = true;
			attacker.ClearForces();
			// If the attacker is a child of the victim's transform, it is detached before the
			// victim starts moving.
			if (attacker.transform.parent == grabbedActor.transform)
			{
				attacker.transform.parent = attacker.origParent;
			}
			// The grab point is mirrored by facing, so x 0.5 becomes -0.5 when facing left.
			Vector3 position = new Vector3(grabPoint.x * (float)attacker.GetFacingDir(), grabPoint.y, grabPoint.z);
			worldGrabPoint = attacker.transform.localToWorldMatrix.MultiplyPoint3x4(position);
			// The target rotation is relative to the victim's current z. Example: with
			// grabRotationZ 30 and facing left, the target is the current z minus 30.
			grabRotation = Quaternion.Euler(0f, 0f, grabbedActor.transform.rotation.eulerAngles.z + ((attacker.GetFacingDir() > 0) ? grabRotationZ : (0f - grabRotationZ)));
			// Uses the victim's side nearest the attacker: min x when facing right, max x when
			// facing left.
			if (attacker.GetFacingDir() > 0)
			{
				initWorldPointOnVictim.x = grabbedActor.collider.bounds.min.x;
			}
			else
			{
				initWorldPointOnVictim.x = grabbedActor.collider.bounds.max.x;
			}
			initWorldPointOnVictim.y = grabbedActor.collider.bounds.center.y;
			initWorldPointOnVictim.z = grabbedActor.transform.position.z;
			diff = grabbedActor.transform.worldToLocalMatrix.MultiplyPoint3x4(initWorldPointOnVictim) * -1f;
			attacker.locked = true;
			attacker.isCarrying = true;
			attacker.carryActor = grabbedActor;
			attacker.carryInitRotLocked = grabbedActor.rotLocked;
			grabbedActor.rotLocked = false;
			moveElapsed = 0f;
		}
		return 0;
	}

	public override bool CheckAbilIntent()
	{
		// Holding the move key toward the facing side and pressing special move this frame. Any
		// facing value other than -1 counts as right.
		return ((attacker.GetFacingDir() != -1) ? Keys.KeyPressed(Keys.KeyEnum.moveRight) : Keys.KeyPressed(Keys.KeyEnum.moveLeft)) && Keys.KeyDown(Keys.KeyEnum.specialMove);
	}

	public override bool CheckAbilIsValid()
	{
		if (base.CheckAbilIsValid() && (attacker is Enemy || CheckPower()))
		{
			// closestHit is preferred. Otherwise the loop keeps the last PhysicsActor in hits.
			grabbedActor = null;
			if (closestHit != null && closestHit.actor is PhysicsActor)
			{
				grabbedActor = (closestHit.actor as PhysicsActor);
			}
			else
			{
				foreach (AttackHit hit in hits)
				{
					if (hit.actor is PhysicsActor)
					{
						grabbedActor = (hit.actor as PhysicsActor);
					}
				}
			}
			if (grabbedActor == null)
			{
				return false;
			}
			Character character = grabbedActor as Character;
			// Only characters must be stunned, and only when requireStunnedVictim is set; other
			// actors pass.
			bool stunOk = ((!requireStunnedVictim || !(character != null)) ? true : Masks.MaskContainsAny(character.currentStateMask, CharState.stun));
			bool groundedOk = (character == null) || character.grounded;
			bool notKinematic = !grabbedActor.rigidbody.isKinematic;
			// The attacker must not have taken a hit. The victim must not be the attacker's
			// current floor, must be holdable and not already held, and must have a non-kinematic
			// body.
			return !attacker.hitTaken && grabbedActor != null && grabbedActor.canBeHeld && !grabbedActor.isHeld && grabbedActor.collider != attacker.currentFloor && groundedOk && stunOk && notKinematic;
		}
		return false;
	}

	public override bool CheckAbilIsStillValid()
	{
		// damageableActor is set in Start. Non-damageable victims end only when the attacker
		// intends the dead state.
		if (damageableActor != null)
		{
			bool bothAlive = damageableActor.health > 0 && attacker.health > 0;
			// If either side has died, the carry is released before the ability reports invalid.
			if (attacker.isCarrying && !bothAlive)
			{
				attacker.RemoveCarry();
			}
			return bothAlive;
		}
		return !Masks.MaskContainsAny(attacker.abilIntentAndValidMask, CharState.dead);
	}
}
