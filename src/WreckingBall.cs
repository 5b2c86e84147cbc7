/*
 * Makes a hazard ball that hangs from a joint, can be knocked loose by break-off triggers and is
 * reattached on each spawn. OnStart records whether a joint exists and which body a FixedJoint
 * holds, then subscribes to the triggers; a trigger reaching the touch state calls BreakOff.
 * ApplyHitTo limits when the ball deals damage, using speed and direction while attached and
 * stricter conditions once loose.
 */
using UnityEngine;

public class WreckingBall : PhysicsHazard
{
    public Trigger[] breakOffTriggers;

    protected SpringJointCopy springJointCopy;
    protected bool _jointBroken;
    public bool jointBroken { get { return _jointBroken; } }
    public float afterPunchDamageTime = 0.5f;

    protected FixedJoint fixedJoint;
    protected Rigidbody fixedJointOther;
    protected bool hasJoint;

    public override void OnStart()
    {
        base.OnStart();

        fixedJoint = GetComponent<FixedJoint>();
        if (fixedJoint != null)
        {
            fixedJointOther = fixedJoint.connectedBody;
            hasJoint = true;

            _jointBroken = false;
        }
        else
        {
            // Any other joint type still counts as attached; with no joint at all the ball starts
            // loose, and Spawn keeps it that way.
            Joint joint = GetComponent<Joint>();
            if (joint == null)
            {
                _jointBroken = true;
                hasJoint = false;
            }
            else
            {
                _jointBroken = false;
                hasJoint = true;
            }
        }

        if (breakOffTriggers != null)
        {
            foreach (Trigger t in breakOffTriggers)
            {
                if (t == null)
                {
                    Debug.LogError(ToString() + " has a null break off trigger");
                    continue;
                }

                t.OnTriggerTouchChange += new TriggerEventDel(BreakOffTriggerHandler);
            }
        }
    }

    public void BreakOff()
    {
        if (hasJoint)
        {
            _jointBroken = true;
            Destroy(fixedJoint);
            // Detaching from the parent lets the ball move on its own; the base Spawn restores the
            // parent.
            transform.parent = null;
        }
    }

    public override void Spawn()
    {
        base.Spawn();

        if (hasJoint && jointBroken)
        {
            gameObject.SetActive(false);

            // A joint of another kind was never removed by BreakOff, so it is kept as it is.
            Joint current = GetComponent<Joint>();
            if (current == null || current is FixedJoint)
            {
                FixedJoint restore = gameObject.AddComponent<FixedJoint>();
                restore.connectedBody = fixedJointOther;
                fixedJoint = restore;
            }

            gameObject.SetActive(true);

            _jointBroken = false;
        }
        else if(!hasJoint)
        {
            _jointBroken = true;
        }
    }

    public override bool ApplyHitTo(Actor a, HitFilter hf, Vector3 contactNormal, Vector3 contactPoint)
    {
        if (jointBroken)
        {
            // Loose, the ball hurts only when the contact normal's y is above 0.5, within
            // afterPunchDamageTime of the last hit it took, or when the victim is a Breakable.
            if (contactNormal.y > 0.5f ||
                ( hitsTaken > 0 && 
                Time.time - lastHit.time <= afterPunchDamageTime) ||
                a is Breakable)
            {
                return base.ApplyHitTo(a, hf, contactNormal, contactPoint);
            }
        }
        else
        {
            // The filter's forceVector.x doubles as a minimum speed. Example: threshold 3, speed 4
            // and a dot of -0.6 between velocity direction and normal deal a hit, while speed 2
            // does not; a threshold of 0 or less skips both the direction and the speed limits.
            float normalForceMag = hf.forceVector.x;
            if (normalForceMag <= 0 || Vector3.Dot(   GetComponent<Rigidbody>().velocity.normalized, contactNormal) <= -0.25f)
            {
                if (GetComponent<Rigidbody>().velocity.magnitude >= normalForceMag)
                {
                    return base.ApplyHitTo(a, hf, contactNormal, contactPoint);
                }
            }
            
        }

        return false;
    }

    private void BreakOffTriggerHandler(Trigger t)
    {
        if(t.state == TriggerState.touch)
            BreakOff();
    }
}
