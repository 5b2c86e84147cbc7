/*
 * Moves along a track and carries objects by parenting them to itself for the length of a move.
 * When a move is flagged to carry passengers, DoMovement boards the actors found in the passenger
 * area whose exact type is allowed. Reaching the last node or a reset unloads every passenger and
 * restores its parent, offset, gravity and character state. OnStart must run first, because it
 * fills the type list and records the defaults that DoReset restores.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps what RemovePassenger needs to put a passenger back.
/// </summary>
public class ElevatorPassenger
{
	public Transform transform;
	public Vector3 origLocalPos;
	public Transform origParent;
	public Character character;
	public bool physicsDeactivated;
}

public class Elevator : TrackClient
{
	public bool deActivatePhysics = true;
	public Vector3 passengerPos;
	protected Vector3 _def_passengerPos;
	protected bool _def_deActivatePhysics;

	public List<ActorType> validPassengerTypes = new List<ActorType>();
	/// <summary>
	/// Filled in OnStart from validPassengerTypes. It is compared with GetType, so subclasses of an
	/// allowed type do not match.
	/// </summary>
	protected List<System.Type> validPTypes = new List<System.Type>();

	public bool usePassengerArea;
	protected bool _def_usePassengerArea;
	public ActorArea passengerArea;
	protected ActorArea _def_passengerArea;

	protected List<ElevatorPassenger> passengers = new List<ElevatorPassenger>();

	protected TrackNodeMove currentMovement;
	protected bool movingPassengers = false;

	public override void OnStart()
	{
		base.OnStart();

		OnLastNodeReached += MoveEndHandler;

		_def_passengerPos = passengerPos;
		_def_deActivatePhysics = deActivatePhysics;
		_def_passengerArea = passengerArea;
		_def_usePassengerArea = usePassengerArea;

		foreach(ActorType at in validPassengerTypes)
		{
			validPTypes.Add(Actor.actorTypeMap[at]);
		}
	}

	/// <summary>
	/// origLocalPos is read after reparenting, so it is relative to the elevator. x is kept and y
	/// and z come from passengerPos; for example, a local position of (3, -2, 5) with passengerPos
	/// (0, 1, 0) becomes (3, 1, 0). Duplicate passengers are not checked here.
	/// </summary>
	public void AddPassenger(GameObject go)
	{
		ElevatorPassenger ep = new ElevatorPassenger();
		ep.character = go.GetComponent<Character>(); // ok if NULL
		ep.transform = go.transform;
		ep.origParent = go.transform.parent;
		ep.transform.parent = this.transform;
		ep.origLocalPos = ep.transform.localPosition;
		ep.transform.localPosition = new Vector3(ep.origLocalPos.x, passengerPos.y, passengerPos.z);

		Rigidbody rb = go.GetComponent<Rigidbody>();

		if(deActivatePhysics && rb != null)
		{
			// Gravity is turned off and velocities are zeroed; the body is not made kinematic.
			ep.physicsDeactivated = true;
			rb.useGravity = false;
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
		}

		// Special Character Handling
		if(ep.character != null)
		{
			// Locking the character must be made a conscience choice...
			// These are important to keep the Character from shifting into a state where
			// it will exit the Elevator and live in the level...
			ep.character.forceGrounded = true;
			ep.character.controlState = CharControlState.manual;
		}

		passengers.Add(ep);
	}

	/// <summary>
	/// Restores the boarding offset while still parented, so the passenger lands at that offset
	/// from the elevator's current position before being detached. A GameObject that is not aboard
	/// is ignored.
	/// </summary>
	public void RemovePassenger(GameObject go)
	{
		ElevatorPassenger ep = null;

		foreach(ElevatorPassenger p in passengers)
		{
			if(p.transform.gameObject == go)
			{
				ep = p;
				break;
			}
		}

		if(ep != null)
		{

			ep.transform.localPosition = ep.origLocalPos;
			ep.transform.parent = ep.origParent;

			if(ep.physicsDeactivated && ep.transform.GetComponent<Rigidbody>() != null)
				ep.transform.GetComponent<Rigidbody>().useGravity = true;

			if(ep.character != null)
			{
				ep.character.forceGrounded = false;
				ep.character.locked = false;
				ep.character.controlState = ep.character.defaultControlState;
			}

			passengers.Remove(ep);
			Debug.LogWarning(this + " removed passenger " + go);
		}
	}

	public void ClearPassengers()
	{
		// Iterates over a copy because RemovePassenger removes items from passengers.
		ElevatorPassenger[] eps = new ElevatorPassenger[passengers.Count];
		passengers.CopyTo(eps, 0);
		foreach(ElevatorPassenger ep in eps)
		{
			RemovePassenger(ep.transform.gameObject);
		}
	}

	public override void DoMovement(TrackNodeMove tnm)
	{
		base.DoMovement(tnm);

		currentMovement = tnm;

		// Boarded actors are added to passengers already aboard, and the Exists check skips those
		// already present.
		if(currentMovement.movePassengers)
		{
			movingPassengers = true;

			if(usePassengerArea)
			{
				if(passengerArea.actorsInArea.Count > 0)
				{
					foreach(Actor a in passengerArea.actorsInArea)
					{
						Debug.Log(this + " considering passenger " + a);
						if(a != this && validPTypes.Contains(a.GetType()) && !passengers.Exists(p => p.transform == a.transform))
							AddPassenger(a.gameObject);
					}
				}
			}

			Debug.LogWarning(this + " moving with " + passengers.Count + " passengers");
		}
		else
		{
			movingPassengers = false;
		}
	}

	/// <summary>
	/// Registered in OnStart; it unloads only when the finished move carried passengers.
	/// </summary>
	private void MoveEndHandler(TrackNode tn)
	{
		if(movingPassengers)
		{
			ClearPassengers();
			movingPassengers = false;
		}
	}

	public override void DoReset()
	{
		base.DoReset();

		ClearPassengers();
		movingPassengers = false;

		passengerPos = _def_passengerPos;
		deActivatePhysics = _def_deActivatePhysics;
		passengerArea = _def_passengerArea;
		usePassengerArea = _def_usePassengerArea;
	}

	public override void OnGizmosAll()
    {
        base.OnGizmosAll();
        Gizmos.color = Color.blue;
        // passengerPos is local to the elevator, so it is converted to world space before drawing.
        Gizmos.DrawWireSphere(transform.localToWorldMatrix.MultiplyPoint3x4(passengerPos), 0.1f);
    }
}
