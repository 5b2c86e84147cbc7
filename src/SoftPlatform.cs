/*
 * Turns collision between this platform's collider and a trigger's instigator off or on. The
 * key-press trigger only turns collision off, when touching. The volume trigger has both handlers,
 * each acting on its own state: off while touching, back on at notTouching. Characters also have
 * the collider ignored for ground checks; a DeadReplacement only has physics collision changed.
 */
using UnityEngine;

public class SoftPlatform : MonoBehaviour 
{
    public Trigger triggerByKeyPress;
    public Trigger triggerByVolume;
    private Collider collider;
   
	// Use this for initialization
	protected virtual void Start () 
    {
        // Cached here, so subclasses must run this Start before either handler fires.
        collider = GetComponent<Collider>();
        if (triggerByKeyPress != null)
        {
            triggerByKeyPress.OnTriggerTouchChange += CollisionOffTriggerHandler;
        }

        if (triggerByVolume != null)
        {
            triggerByVolume.OnTriggerTouchChange += CollisionOffTriggerHandler;
            triggerByVolume.OnTriggerTouchChange += CollisionOnTriggerHandler;
        }
	}


    private void CollisionOffTriggerHandler(Trigger t)
    {
        if (t.state == TriggerState.touching)
        {
            Character c = t.instigator.GetComponent<Character>();
            if (c != null)
            {
                Physics.IgnoreCollision(c.collider, collider, true);
                c.IgnoreGroundCollider(collider, true);
            }
            else
            {
                // Instigators that have neither component are left unchanged.
                DeadReplacement d = t.instigator.GetComponent<DeadReplacement>();
                if (d != null)
                {
                    Physics.IgnoreCollision(d.collider, collider, true);
                }
            }
        }
    }

    private void CollisionOnTriggerHandler(Trigger t)
    {
        if (t.state == TriggerState.notTouching)
        {
            Character c = t.instigator.GetComponent<Character>();
            if (c != null)
            {
                Physics.IgnoreCollision(c.collider, collider, false);
                c.IgnoreGroundCollider(collider, false);
            }
            else
            {
                DeadReplacement d = t.instigator.GetComponent<DeadReplacement>();
                if (d != null)
                {
                    Physics.IgnoreCollision(d.collider, collider, false);
                }
            }
        }
    }
}
