/*
 * A door actor that slides by slideVector between initPos and destPos over duration seconds. Its
 * DoorState advances in Update. Opening and closing triggers start a slide, either on any one
 * trigger or, with requireAllTriggers, after every listed trigger. A positive resetTime closes the
 * door automatically after it has stayed open that long. Player.resetEnemies calls StruggleDeath
 * to snap it shut.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SlidingDoor : Actor, IResetable
{

    /// <summary>
    /// When true, every listed opening (or closing) trigger must reach its state before the door
    /// acts.
    /// </summary>
    public bool requireAllTriggers = false;

    public List<TriggerLink> openingTriggers = new List<TriggerLink>();
    public List<TriggerLink> closingTriggers = new List<TriggerLink>();

    private Dictionary<Trigger, TriggerLink> openingTriggerLinkMap = new Dictionary<Trigger, TriggerLink>();
    private Dictionary<Trigger, TriggerLink> closingTriggerLinkMap = new Dictionary<Trigger, TriggerLink>();

    public float duration = 1;
    /// <summary>
    /// Seconds the door stays open before closing itself; values of 0 or below disable this.
    /// </summary>
    public float resetTime = -1;
    private float openTime = -1;

    public Vector3 slideVector = Vector3.zero;
    private Vector3 initPos = Vector3.zero;
    private Vector3 destPos = Vector3.zero;

    private DoorState state;
    /// <summary>
    /// Progress in seconds from closed, shared by both directions.
    /// </summary>
    private float elapsed = 0;

    /// <summary>
    /// Distinct triggers seen since the last activation; a repeat of one trigger counts once.
    /// </summary>
    private HashSet<Trigger> openedBy = new HashSet<Trigger>();
    private HashSet<Trigger> closedBy = new HashSet<Trigger>();

    [SerializeField]
     private AudioClip openSound;

    [SerializeField]
    private AudioClip closeSound;

    public event ResetEventDel OnReset;

    public int resetPriority
    {
        get { return 10; }
    }

	// Use this for initialization

    public override void OnStart()
    {
        base.OnStart();
        //instead of scattering calls to our OnStruggleDeath function
        //we just add it to delegate in player.
        Player.instance.resetEnemies += this.StruggleDeath;
        foreach (TriggerLink t in openingTriggers)
        {
            // Links without a trigger are logged and skipped.
            if (t.trigger == null)
            {
                Debug.LogError(this + " has null trigger.");
                continue;
            }
            openingTriggerLinkMap.Add(t.trigger, t);
            t.trigger.OnTriggerTouchChange += OpenTriggerEventHandler;
        }

        foreach (TriggerLink t in closingTriggers)
        {
            if (t.trigger == null)
            {
                Debug.LogError(this + " has null trigger.");
                continue;
            }
            closingTriggerLinkMap.Add(t.trigger, t);
            t.trigger.OnTriggerTouchChange += CloseTriggerEventHandler;
        }


        if (duration <= 0)
        {
            Debug.LogError(this + "duration can not be <= 0)");
        }

        state = DoorState.closed;
        initPos = transform.position;
        destPos = transform.position + slideVector;


    }

    public override void Update()
    {
        switch (state)
        {
            case DoorState.open:
                // Example: resetTime 3 starts closing 3 seconds after the door reached open.
                if (resetTime > 0 && ((openTime + resetTime) <= Time.time))
                {
                    state = DoorState.closing;
                }
                break;
            case DoorState.opening:
                // Vector3.Lerp clamps t to 0..1, so once elapsed reaches duration the door lands
                // exactly on destPos, and the next frame switches to open. With duration 1 at 60
                // fps that takes about 61 frames.
                if (transform.position != destPos)
                {
                    transform.position = Vector3.Lerp(initPos, destPos, elapsed / duration);
                    elapsed += Time.deltaTime;
                }
                else
                {
                    state = DoorState.open;
                    openTime = Time.time;
                }
                break;
            case DoorState.closing:
                if (transform.position != initPos)
                {
                    // elapsed runs back down. It is not reset on reversal, so closing mid-opening
                    // continues from the current spot.
                    transform.position = Vector3.Lerp(initPos, destPos, elapsed / duration);
                    elapsed -= Time.deltaTime;
                }
                else
                {
                    state = DoorState.closed;
                }
                break;
            case DoorState.closed:
                // While closed, the endpoints follow the current position, so a door moved while
                // closed slides from its new spot.
                initPos = transform.position;
                destPos = transform.position + slideVector;
                break;
        }
    }


    public void OpenTriggerEventHandler(Trigger t)
    {

        if (t.state == openingTriggerLinkMap[t].triggerState)
        {
            // Counts the different opening triggers fired since the door last opened.
            openedBy.Add(t);
            // Example: with three opening triggers and requireAllTriggers on, three distinct
            // triggers must fire, in any order. The set is then cleared, even when the door is
            // already open.
            if (!requireAllTriggers || openedBy.Count >= openingTriggers.Count)
            {
                openedBy.Clear();
                if (state != DoorState.open && state != DoorState.opening)
                {
                    state = DoorState.opening;
                    AudioManager.PlaySound(openSound, this.transform);
                }
            }
        }
    }

    public void CloseTriggerEventHandler(Trigger t)
    {
        if (t.state == closingTriggerLinkMap[t].triggerState)
        {
            closedBy.Add(t);
            if (!requireAllTriggers || closedBy.Count >= closingTriggers.Count)
            {
                closedBy.Clear();
                if (state != DoorState.closed && state != DoorState.closing)
                {
                    state = DoorState.closing;
                    AudioManager.PlaySound(closeSound, this.transform); 
                }
            }
        }
    }

    /// <summary>
    /// Snaps the door to initPos, closed, and restarts progress from zero.
    /// </summary>
    public void StruggleDeath()
    {
        state = DoorState.closed;
        transform.position = initPos;
        elapsed = 0;
    }

    public override void OnGizmosAll()
    {
        base.OnGizmosAll();

        Gizmos.color = Color.red;
        // Shows the slide path in the editor.
        Gizmos.DrawLine(transform.position, transform.position + slideVector);
    }

    public void DoReset()
    {
    }
}
