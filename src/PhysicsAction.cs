/*
 * Pushes rigid bodies and toggles their kinematic and gravity flags. TakeAction only records a
 * request. The next FixedUpdate, while the action is active, applies the changes once inside the
 * physics step and then clears the request; DoReset drops a pending request.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhysicsAction : Action {
	public bool 				includeInstigator;
	public bool					modifyIsKinematic;
	public bool					isKinematic;
	public bool					modifyUseGravity;
	public bool					useGravity					= true;
	public bool					clearVelFirst;
	public bool 				useVector					= true;
	public ForceMode			forceMode;
	public Vector3				force;
	public bool 				usePoint;
	public Vector3				point;
	public bool					useAim;
	public float				aimMagnitude				= 1f;

	public List<Rigidbody>		affectedBodies				= new List<Rigidbody>();

	// Internal
	protected bool				takeAction;
	protected Vector3			actForce;
	protected Vector3			diff;

	public override void TakeAction(Trigger t)
	{
		base.TakeAction(t);
		
		takeAction			= true;
	}

	void FixedUpdate()
	{
		if (isActive && takeAction)
		{
			// This is the body on the action's own object; in the instigator branch the instigator
			// only supplies the direction.
			Rigidbody rb = GetComponent<Rigidbody>();

			// First instigator
			if(includeInstigator && instigator != null && rb != null)
			{
				if (modifyIsKinematic)
				rb.isKinematic = isKinematic;
				if (modifyUseGravity)
				rb.useGravity = useGravity;
				// Velocity is cleared after the kinematic flag is applied, and only for
				// non-kinematic bodies.
				if (clearVelFirst && !rb.isKinematic)
				{
					rb.velocity			= Vector3.zero;
					rb.angularVelocity	= Vector3.zero;
				}
				diff			= instigator.transform.position - transform.position;
				// This is the direction from the action to the target. A target at the same
				// position gives a zero vector, so any aimed force is zero.
				diff.Normalize();
				if (useVector && useAim)
				{
					// This is a component-wise product: force (10,0,0) with direction (0.6,0.8,0)
					// and aimMagnitude 1 gives (6,0,0). With neither flag set, no force is added.
					actForce	= Vector3.Scale(force, diff * aimMagnitude);
				}
				else if (useVector)
				{
					actForce	= force;
				}
				else if (useAim)
				{
					actForce	= diff * aimMagnitude;
				}

				if (useVector || useAim)
				{
					if(usePoint)
					{
						rb.AddForceAtPosition(actForce, point, forceMode);
					}
					else
					{
						rb.AddForce(actForce, forceMode);
					}
				}

				// Reset instigator
				instigator		= null;
			}

			foreach(Rigidbody go in affectedBodies)
			{
				if (modifyIsKinematic)
					go.isKinematic = isKinematic;
				if (modifyUseGravity)
					go.useGravity = useGravity;
				if (clearVelFirst && !go.isKinematic)
				{
					go.velocity				= Vector3.zero;
					go.angularVelocity		= Vector3.zero;
				}
				diff						= go.transform.position - transform.position;
				diff.Normalize();
				if (useVector && useAim)
				{
					actForce	= Vector3.Scale(force, diff * aimMagnitude);
				}
				else if (useVector)
				{
					actForce	= force;
				}
				else if (useAim)
				{
					actForce	= diff * aimMagnitude;
				}

				if (useVector || useAim)
				{
					if(usePoint)
					{
						go.AddForceAtPosition(actForce, point, forceMode);
					}
					else
					{
						go.AddForce(actForce, forceMode);
					}
				}
			}

			takeAction			= false;
		}
	}

	public override void DoReset()
	{
		base.DoReset();

		takeAction		= false;
	}

	public override void OnGizmos()
	{
		Gizmos.DrawIcon(transform.position, "PushIcon.png");
	}
}
