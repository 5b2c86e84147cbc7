/*
 * Measures the mass resting on a plate and lowers it by lengthening its spring joints. Rigidbodies
 * entering contact are registered once and their mass added to weight; any other contact event
 * removes them, and the weight setter recomputes each spring's distance range. DoReset puts
 * springs and weight back to their start state. SpringJointCopy holds a snapshot of a
 * SpringJoint's settings that can be written back.
 */
using UnityEngine;
using System.Collections.Generic;

public class PressurePlate : CollCounter, IResetable
{
    public event ResetEventDel OnReset;

    public List<ActorType> validActorTypes = new List<ActorType>();

    protected List<System.Type> validTypes = new List<System.Type>();

    public float maxDistance = 6.5f;
    public float initialDistance;
    public List<SpringJoint> springs = new List<SpringJoint>();
    /// <summary>
    /// Each spring's original maxDistance minus minDistance, kept so the width of its range stays
    /// fixed while the plate moves.
    /// </summary>
    protected float[] initSpringDeltas;

    public float maxWeight = 10;
    protected float _weight;
    public float weight
    {
        get { return _weight; }
        set 
        {
            _weight = value;
            if (modifySprings)
            {
                // Example: initialDistance 0, maxDistance 6.5, maxWeight 10 and 5 mass on the
                // plate give percWeight 0.5, minDistance 3.25 and, with a delta of 1, maxDistance
                // 4.25; weight above maxWeight is not capped, so 20 mass gives 13.
                float percWeight = value / maxWeight;
                for (int i = 0; i < springs.Count; ++i)
                {
                    springs[i].minDistance = Mathf.Max(initialDistance + percWeight * (maxDistance), 0);
                    springs[i].maxDistance = Mathf.Max(springs[i].minDistance + initSpringDeltas[i], 0);
                }
            }
        }
    }

    public bool modifySprings = true;
    protected bool _def_modifySprings;

    [SerializeField]
    protected int _resetPriority;
    public int resetPriority { get { return _resetPriority; } }


    private List<Rigidbody> bodies = new List<Rigidbody>();


    private Actor a;


    public override void OnStart()
    {
        base.OnStart();

        _def_modifySprings = modifySprings;

        foreach (ActorType type in validActorTypes)
        {
            validTypes.Add(Actor.actorTypeMap[type]);
        }

        initSpringDeltas = new float[springs.Count];
        for (int i = 0; i < springs.Count; ++i)
        {
            // A null spring is skipped with its delta left at 0.
            if (springs[i] == null)
            {
                Debug.LogError(ToString() + " has a null spring reference");
                continue;
            }

            initSpringDeltas[i] = springs[i].maxDistance - springs[i].minDistance;
            springs[i].minDistance = initialDistance;
            springs[i].maxDistance = initialDistance + initSpringDeltas[i];
        }

        OnContactEvent += new ContactEventDel(ContactHandler);
    }

    public void DoReset()
    {
        modifySprings = _def_modifySprings;

        for (int i = 0; i < springs.Count; ++i)
        {
            springs[i].minDistance = initialDistance;
            springs[i].maxDistance = initialDistance + initSpringDeltas[i];
        }

        bodies.Clear();
        // Done last; with modifySprings set, the setter rewrites the springs with percWeight 0,
        // giving the same values as the loop above.
        weight = 0;
    }

    public void RegisterBody(Rigidbody body)
    {
        // A body already registered is not weighed again.
        if (!bodies.Contains(body))
        {
            bodies.Add(body);
            weight += body.mass;
        }
    }

    public void UnRegisterBody(Rigidbody body)
    {
        if (bodies.Contains(body))
        {
            bodies.Remove(body);
            // The mass is read again at removal, so a body whose mass changed while on the plate
            // takes away a different amount than it added.
            weight -= body.mass;
        }
    }

    private void ContactHandler(ContactEventType type, GameObject other, Vector3 point, Vector3 normal)
    {
        Rigidbody body = other.GetComponent<Rigidbody>();

        if(body == null)
            return;

        if (type == ContactEventType.Enter)
        {
            RegisterBody(body);
        }
        else
        {
            UnRegisterBody(body);
        }
    }
}


/// <summary>
/// Being a struct, each assignment copies all fields, so a stored snapshot is not changed by later
/// edits to the joint.
/// </summary>
public struct SpringJointCopy
{
    Rigidbody connectedBody;
    Vector3 anchor;
    float spring;
    float damper;
    float minDistance;
    float maxDistance;

    float breakForce;
    float breakTorque;

    public void CopyFromClass(SpringJoint joint)
    {
        connectedBody = joint.connectedBody;
        anchor = joint.anchor;
        spring = joint.spring;
        damper = joint.damper;
        minDistance = joint.minDistance;
        maxDistance = joint.maxDistance;
        breakForce = joint.breakForce;
        breakTorque = joint.breakTorque;
    }

    public void CopyToClass(SpringJoint joint)
    {
        joint.connectedBody = connectedBody;
        joint.anchor = anchor;
        joint.spring = spring;
        joint.damper = damper;
        joint.minDistance = minDistance;
        joint.maxDistance = maxDistance;
        joint.breakForce = breakForce;
        joint.breakTorque = breakTorque;
    }
}
