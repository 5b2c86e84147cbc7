/*
 * Moves a soft platform along direction in FixedUpdate, pausing at each end and reversing, and
 * carries objects that touch it. Trigger links switch it on or off through dictionaries built in
 * Start. Reset restores the position, direction and activity captured in Start. Start calls
 * base.Start so the SoftPlatform collision toggling stays wired.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovingSoftPlatform : SoftPlatform 
{
    public bool isActive = true;
    public Vector3 direction = Vector3.right;
    public float distance = 5f;
    public float speed = 1f;
    public bool rewindOnComplete = true;
    public float pauseAtEnds = 0f;

    public List<TriggerLink> activatingTriggers = new List<TriggerLink>(); //activate while trigger is in certain state
    protected Dictionary<Trigger, TriggerLink> activatingTriggerMap = new Dictionary<Trigger, TriggerLink>();

    public List<TriggerLink> deActivatingTriggers = new List<TriggerLink>(); //deactivate while trigger is in certain state
    protected Dictionary<Trigger, TriggerLink> deActivatingTriggerMap = new Dictionary<Trigger, TriggerLink>();

    /// <summary>
    /// Snapshots taken in Start and restored by Reset.
    /// </summary>
    protected bool def_isActive = false;
    protected bool rewinding = false;
    protected Vector3 initialPosition;
    protected Vector3 initialDirection;
    /// <summary>
    /// Time the platform reached an end; -1 means it is not waiting.
    /// </summary>
    protected float endTime = -1;

	// Use this for initialization
	protected override void Start () 
    {
        base.Start();
        def_isActive = isActive;
        rewinding = false;
        initialPosition = transform.position;
        initialDirection = direction;
        endTime = -1;

        // A trigger listed twice makes Dictionary.Add throw here. Null links are skipped.
        foreach (TriggerLink t in activatingTriggers)
        {
            if (t != null)
            {
                activatingTriggerMap.Add(t.trigger, t);
                t.trigger.OnTriggerTouchChange += ActivatingTriggerHandler;
            }
        }


        foreach (TriggerLink t in deActivatingTriggers)
        {
            if (t != null)
            {
                deActivatingTriggerMap.Add(t.trigger, t);
                t.trigger.OnTriggerTouchChange += DeActivatingTriggerHandler;
            }
        }


	}
	
    /// <summary>
    /// Trace with distance 5, starting at 0 and moving right. The platform moves until just past 5,
    /// waits pauseAtEnds, and turns. It takes one unconditional rewinding step back in range, then
    /// travels through 0 until just past -5 and turns again. After the first leg it therefore
    /// swings roughly ±5 about the start, because distance is measured from initialPosition.
    /// </summary>
    void FixedUpdate()
    {
        if (isActive)
        {


            /* 
             * if we are not at the end OR if we are rewinding, then move.
            */
            if ((Vector3.Distance(transform.position, initialPosition) <= distance) || rewinding)
            {
                transform.position += direction * speed * Time.deltaTime;
            }
            else //we are done, move back.
            {
                // The first step past the end records the time. The platform stays put until
                // pauseAtEnds has passed.
                if (endTime < 0)
                {
                    endTime = Time.time;   
                }
                else if ((Time.time - endTime) >= pauseAtEnds)
                {
                    // With rewindOnComplete off, the platform stays at the end, since endTime
                    // stays set and no branch moves it.
                    if (rewindOnComplete)
                    {
                        // Rotating 180° about Z negates the x and y components and keeps z.
                        direction = Quaternion.AngleAxis(180, Vector3.forward) * direction; //rotate 180
                        rewinding = true;
                        endTime = -1;
                        return;
                    }                   
                }

            }

            // rewinding lasts only the single step needed to get back inside range.
            if (rewinding)
            {
                rewinding = false;
            }
        }
	}


    /// <summary>
    /// Handlers and dictionaries stay in place; only the motion state is restored.
    /// </summary>
    void Reset()
    {
        isActive = def_isActive;
        rewinding = false;
        direction = initialDirection;
        transform.position = initialPosition;
        endTime = -1;
    }

    /// <summary>
    /// Only ever sets isActive to true, so the platform stays on after the trigger leaves that
    /// state, until a deactivating trigger or Reset.
    /// </summary>
    void ActivatingTriggerHandler(Trigger t)
    {
        if(t.state == activatingTriggerMap[t].triggerState)
        {
            isActive = true;
        }
    }

    void DeActivatingTriggerHandler(Trigger t)
    {
        if (t.state == deActivatingTriggerMap[t].triggerState)
        {
            isActive = false;
        }
    }


    /// <summary>
    /// Parenting the colliding object makes it ride along with the platform.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        collision.transform.parent = transform;
    }

    void OnCollisionExit(Collision collision)
    {
        collision.transform.parent = null;
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawRay(transform.position, direction * distance);
    }
}
