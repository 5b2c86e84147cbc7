using UnityEngine;

/// <summary>
/// Physics body that queues impulses, forces and velocity changes and applies them once on the next
/// FixedUpdate.
/// </summary>
[RequireComponent (typeof(Rigidbody))]
public class PhysicsActor : Actor 
{
    //PUBLIC, SERIALIZED:
    public float						velocityCap 			= -1;		//Absolute max velocity allowed.
	public string						heldLayerName			= "None";	//The name of the layer to use when held (if "None", the default layer is used).
	public bool							canBeHeld;                          //Can the object be held by the player

    //PUBLIC:
	[System.NonSerialized]
	public new Rigidbody				rigidbody;							//Just to cut down on GetComponent calls.
	[System.NonSerialized]
	public new Collider					collider;							//Just to cut down on GetComponent calls.
	
	protected bool						_locked					= false;	//When locked, the object's position is frozen and no forces are applied.
	private bool						_rotLocked				= false;	//When locked, the object's rotation is frozen.
	protected bool						_clearVelFirst			= false;	//Option for setting this object's velocity to zero before any forces are applied. This way we can leave it to the object to decide whether to do this.
	protected int						_heldLayer				= 0;		//Stores the layer to set the object to when it is held (if can be held).
	protected int						_defaultLayer			= 0;		//Stores the layer to set the object to when it is not held.
	
	protected bool						_isOverlapping			= false;	//If the object is overlapping with one of the overlap filters.
	
	public virtual bool						isHeld					{	
		get { return _isHeld; }
		set {
			if (_isHeld != value){
				_isHeld = value;
				// The layer only changes on a real change of value, so repeated sets are cheap.
				gameObject.layer = (_isHeld) ? heldLayer : defaultLayer;
			}
		}
	}

	private bool						_isHeld					= false;	//If the object is being held (as of last frame).

	public bool locked{ get { return _locked; } set {
		if (locked != value) _locked = value;
		}
	}

	public bool rotLocked{ get { return _rotLocked; } set {
		_rotLocked = value;
	}
	}

	public bool clearVelFirst{ get { return _clearVelFirst; } set {
		_clearVelFirst = value;
	}
	}

	public int heldLayer{ get { return _heldLayer; } }
	public int defaultLayer{ get { return _defaultLayer; } }
	public bool isOverlapping { get { return _isOverlapping; } }

	public bool					defaultGravity			{ get { return _defaultGravity; } }
	public bool					defaultKinematic			{ get { return _defaultKinematic; } }
	
    //PROTECTED:
    protected bool				addImpulse				= false;	//Differs from instant forces in that it must be added first (for some reason).
    protected bool				usePoint_impulse		= false;
    protected bool				addForce				= false;
    protected bool				usePoint_force			= false;
    protected bool				addAccel				= false;
    protected bool				usePoint_accel			= false;

	protected Vector3			impulse_Force			= Vector3.zero;
	protected Vector3			impulse_Point			= Vector3.zero;
	protected Vector3			force_Force				= Vector3.zero;
	protected Vector3			force_Point				= Vector3.zero;
	protected Vector3			accel_Force				= Vector3.zero;
	protected Vector3			accel_Point				= Vector3.zero;
	
	protected bool _defaultGravity = false;
	protected bool _defaultKinematic = false;

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    public override void Awake(){
        base.Awake();

        rigidbody = GetComponent<Rigidbody>();
        collider = GetComponent<Collider>();
    }
	
	public void SetOverlapping(bool val){ _isOverlapping = val; }
	
    /// <summary>
    /// Start is called on the frame when a script is enabled just before
    /// any of the Update methods is called the first time.
    /// </summary>
	public override void OnStart(){
		base.OnStart();

		clearVelFirst = false;
		isHeld = false;
		
		// A layer of 0 counts as unset, so the object's own layer becomes the default.
		if (defaultLayer == 0){
			_defaultLayer = gameObject.layer;
		}
		
		if (heldLayerName != "None"){
			_heldLayer = LayerMask.NameToLayer(heldLayerName);
		} else {
			_heldLayer = defaultLayer;
		}
		
		_defaultGravity = rigidbody.useGravity;
		_defaultKinematic = rigidbody.isKinematic;
	}

    /// <summary>
    /// FixedUpdate is called every fixed framerate frame, if the Actor actor
    /// is enabled.
    /// </summary>
    public override void FixedUpdate(){
        base.FixedUpdate();

        // Clearing velocity happens before queued forces, so a force queued in the same step still
        // acts.
        if ( clearVelFirst ){
            if (!rigidbody.isKinematic){
                rigidbody.velocity = Vector3.zero;
                rigidbody.angularVelocity = Vector3.zero;
            }
            clearVelFirst = false;
		}
		
		if ( rotLocked ){
			if (!rigidbody.isKinematic){
                rigidbody.angularVelocity = Vector3.zero;
            }
			// Rotation freeze is set but never removed here; turning rotLocked off leaves the
			// constraint on.
			rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
		}
		
        if ( locked ){
			ClearForces();					//If locked, we want to make sure that no forces get applied on the next frame, so we call this method.
			rigidbody.constraints = rigidbody.constraints | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
        } else {
			// Z position is always frozen, keeping bodies on the 2D plane.
			rigidbody.constraints = (rigidbody.constraints & ~(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY)) | RigidbodyConstraints.FreezePositionZ;
			
            //Add type-specific forces where and how EXACTLY they are specified:
            if ( addImpulse ){	//Add a little “oomph!” to things... neat.
                if (usePoint_impulse){
                    rigidbody.AddForceAtPosition(impulse_Force, impulse_Point, ForceMode.Impulse);
                    usePoint_impulse = false;
                } else {
                    rigidbody.AddForce(impulse_Force, ForceMode.Impulse);
                }
                addImpulse = false;
                // Queued amounts reset after use, so each AddForce call applies once.
                impulse_Force.x = impulse_Force.y = impulse_Force.z = 0;
            }
            if ( addForce ){		//For more forceful shenanigans.
                if (usePoint_force){
                    rigidbody.AddForceAtPosition(force_Force, force_Point, ForceMode.Force);
                    usePoint_force = false;
                } else {
                    rigidbody.AddForce(force_Force, ForceMode.Force);
                }
                addForce = false;
                force_Force.x = force_Force.y = force_Force.z = 0;
            }
            if ( addAccel ){		//Like Impulse, but applies as an instant change in velocity... better than impulse for ragdoll controls.
                if (usePoint_accel){
                    rigidbody.AddForceAtPosition(accel_Force, accel_Point, ForceMode.VelocityChange);
                    usePoint_accel = false;
                } else {
                    rigidbody.AddForce(accel_Force, ForceMode.VelocityChange);
                }
                addAccel = false;
                accel_Force.x = accel_Force.y = accel_Force.z = 0;
            }
        }

        //Apply velocity cap as needed:
        if (velocityCap >= 0){
            // A negative cap disables the limit; e.g. velocity (6, 8, 0) with cap 5 becomes (3, 4,
            // 0).
            if ( rigidbody.velocity.magnitude > velocityCap ){
                rigidbody.velocity = rigidbody.velocity.normalized * velocityCap;
            }
        }
    }

    /// <summary>
    /// Adds the force with the speific forcemode at the target scalars.
    /// </summary>
    /// <param name="fm">Fm.</param>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    /// <param name="z">The z coordinate.</param>
    public void AddForce(ForceMode fm, float x, float y, float z){
        // Calls in the same step add up; ForceMode.Acceleration is not handled and is ignored.
        switch (fm){
            case ForceMode.Impulse:
                impulse_Force.x += x;
                impulse_Force.y += y;
                impulse_Force.z += z;
                addImpulse = true;
                break;
            case ForceMode.Force:
                force_Force.x += x;
                force_Force.y += y;
                force_Force.z += z;
                addForce = true;
                break;
            case ForceMode.VelocityChange:
                accel_Force.x += x;
                accel_Force.y += y;
                accel_Force.z += z;
                addAccel = true;
                break;
        }
    }

    /// <summary>
    /// Adds the force with the specific forcemode and vector.
    /// </summary>
    /// <param name="fm">Fm.</param>
    /// <param name="f">The target force vector.</param>
    public void AddForce(ForceMode fm, Vector3 f){
        switch (fm){
            case ForceMode.Impulse:
                impulse_Force += f;
                addImpulse = true;
                break;
            case ForceMode.Force:
                force_Force += f;
                addForce = true;
                break;
            case ForceMode.VelocityChange:
                accel_Force += f;
                addAccel = true;
                break;
        }
    }

    /// <summary>
    /// Adds the force with the specific forcemode, vector, and position.
    /// </summary>
    /// <param name="fm">Fm.</param>
    /// <param name="f">The target force vector.</param>
    /// <param name="p">The target position.</param>
    public void AddForce(ForceMode fm, Vector3 f, Vector3 p){
        // Forces sum, but the point is the last one given for that mode.
        switch (fm){
            case ForceMode.Impulse:
                impulse_Force += f;
                addImpulse = true;
                impulse_Point = p;
                usePoint_impulse = true;
                break;
            case ForceMode.Force:
                force_Force += f;
                addForce = true;
                force_Point = p;
                usePoint_force = true;
                break;
            case ForceMode.VelocityChange:
                accel_Force += f;
                addAccel = true;
                accel_Point = p;
                usePoint_accel = true;
                break;
        }
    }

    /// <summary>
    /// Sets all applied forces to zero.
    /// </summary>
    public void ClearForces(){
        addImpulse = addForce = addAccel = usePoint_impulse = usePoint_force = usePoint_accel = false;
        accel_Force.x = accel_Force.y = accel_Force.z = 0;
        accel_Point.x = accel_Point.y = accel_Point.z = 0;
        impulse_Force.x = impulse_Force.y = impulse_Force.z = 0;
        impulse_Point.x = impulse_Point.y = impulse_Point.z = 0;
        force_Force.x = force_Force.y = force_Force.z = 0;
        force_Point.x = force_Point.y = force_Point.z = 0;
    }


    protected virtual void OnCollisionEnter(Collision col) {}
	protected virtual void OnCollisionStay(Collision col) {}
    protected virtual void OnCollisionExit(Collision col) {}
	protected virtual void OnTriggerEnter(Collider col) {}
    protected virtual void OnTriggerExit(Collider col) {}
}
