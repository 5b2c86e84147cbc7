/*
 * Provides a reusable trigger that steps through notTouching, touch and touching and reports each
 * step through OnTriggerTouchChange. Touch enters touch, Update moves it on to touching on a later
 * frame and then raises OnTriggerTouching every frame, and UnTouch or resetTime returns it to
 * notTouching. Other triggers wired in OnStart can switch isActive or reset it when they are
 * touched. TriggerLink pairs a trigger with a state for the inspector.
 */
using UnityEngine;

//
// This class is used to take advantage of the Unity GUI inspector
// since we can't place instances where delegates would be.
// we need something with [System.Serializable] set so its ok to
// embed instances of this.
//
[System.Serializable]
public class TriggerLink
{
    public Trigger trigger;
    public TriggerState triggerState;
}

/// <summary>
/// Utility trigger class.
/// </summary>
public class Trigger : Actor, IResetable
{
    public event TriggerEventDel OnTriggerTouchChange;
    public event TriggerEventDel OnTriggerTouching;
    public event ResetEventDel OnReset;

    public Trigger[] activatingTriggers;
    public Trigger[] deActivatingTriggers;
    public Trigger[] resetTriggers;
    /// <summary>
    /// A negative value means no limit.
    /// </summary>
    public int maxTriggerCount = -1;
    /// <summary>
    /// A negative value lets every Touch through.
    /// </summary>
    public float minTimeBetweenTrigger = -1;
    /// <summary>
    /// Seconds after the last accepted Touch at which Update calls UnTouch; a negative value turns
    /// this off.
    /// </summary>
    public float resetTime = -1;
    public Vector3 dirMod = Vector3.one;

    [SerializeField]
    protected bool _isActive = true;

    /// <summary>
    /// Captured in OnStart and restored by DoReset.
    /// </summary>
    protected bool _def_isActive = false;
    public bool debugTriggerEvents;

    [SerializeField]
    protected int _resetPriority;

    protected TriggerState _state;
    protected TriggerState _prevState;
    protected int _triggerCount;
    protected float _triggerTime;
    protected GameObject _instigator;

    public bool triggerTouched;

    public bool isActive
    {
        get { return _isActive; }
        set
        {
            // OnActiveChange runs only on a real change.
            if (isActive != value)
            {
                _isActive = value;
                OnActiveChange();
            }
        }
    }

    public int resetPriority
    {
        get
        {
            return _resetPriority;
        }

    }

    public TriggerState state
    {
        get { return _state; }
    }

    public TriggerState prevState
    {
        get { return _prevState; }
    }

    public int triggerCount
    {
        get { return _triggerCount; }
    }

    public float triggerTime
    {
        get { return _triggerTime; }
    }

    public GameObject instigator
    {
        get { return _instigator; }
    }

    public override void OnStart()
    {
        _state = TriggerState.notTouching;
        _prevState = TriggerState.notTouching;
        _triggerCount = 0;
        // -1 marks a trigger that was never touched, which Touch accepts whatever
        // minTimeBetweenTrigger is.
        _triggerTime = -1;

        isActive = _isActive;
        _def_isActive = isActive;

        if (activatingTriggers != null)
        {
            foreach (Trigger t in activatingTriggers)
            {
                if (t == null)
                {
                    
                    Debug.LogError(this.ToString() + " has a null activating trigger");
                    Debug.Log(gameObject.name);
                }
                else
                {
                    // Only the touch step of a linked trigger counts; see the handlers below.
                    t.OnTriggerTouchChange += ActivatingTriggerHandler;
                }
            }
        }
        if (deActivatingTriggers != null)
        {
            foreach (Trigger t in deActivatingTriggers)
            {
                if (t == null)
                {
                    Debug.LogError(this.ToString() + " has a null de-activating trigger");
                }
                else
                {
                    t.OnTriggerTouchChange += DeActivatingTriggerHandler;
                }
            }
        }
        if (resetTriggers != null)
        {
            foreach (Trigger t in resetTriggers)
            {
                if (t == null)
                {
                    Debug.LogError(this.ToString() + " has a null reset trigger");
                }
                else
                {
                    t.OnTriggerTouchChange += ResetTriggerHandler;
                }
            }
        }

        if (debugTriggerEvents)
        {
            OnTriggerTouchChange += TriggerDebugHandler;
        }
    }

    public override void Update()
    {
        // Time.time is fixed within a frame, so a trigger touched this frame stays in touch until
        // the next one, and listeners get touch and touching as two separate changes.
        if (state == TriggerState.touch && Time.time != _triggerTime)
        {
            _prevState = state;
            _state = TriggerState.touching;
            if (OnTriggerTouchChange != null)
                OnTriggerTouchChange(this);
        }
        if (state == TriggerState.touching)
        {
            if (OnTriggerTouching != null)
                OnTriggerTouching(this);
        }
        // Example: resetTime 0.5 and a touch at 3.0 untouch on the first frame at or after 3.5; a
        // new Touch moves that point later.
        if (state == TriggerState.touching && resetTime >= 0 && Time.time - _triggerTime >= resetTime)
        {
            UnTouch();
        }
    }

    /// <summary>
    /// Does not check isActive itself. A call is dropped when it comes sooner than
    /// minTimeBetweenTrigger after the last accepted one, or once maxTriggerCount is used up.
    /// Example: minimum 2 and last touch at 10, so a call at 11 is dropped.
    /// </summary>
    public virtual void Touch()
    {
        if (triggerTime < 0 || Time.time - triggerTime >= minTimeBetweenTrigger)
        {
            if (maxTriggerCount < 0 || triggerCount < maxTriggerCount)
            {
                
                _triggerCount++;
                
                _triggerTime = Time.time;
                
                _prevState = state;
                
                _state = TriggerState.touch;

                if (OnTriggerTouchChange != null)
                {
                    OnTriggerTouchChange(this);
                    
                }
            }

              
        }
        // Also runs for a dropped call; maxTriggerCount 1 deactivates the trigger on its first
        // touch.
        if (maxTriggerCount >= 0 && triggerCount >= maxTriggerCount)
        {
            isActive = false;
        }
    }

    public virtual void UnTouch()
    {
        _prevState = state;
        _state = TriggerState.notTouching;
        if (OnTriggerTouchChange != null)
            OnTriggerTouchChange(this);
    }

    /// <summary>
    /// Returns to the start state without raising OnTriggerTouchChange; putting isActive back can
    /// run OnActiveChange.
    /// </summary>
    public virtual void DoReset()
    {
        _state = TriggerState.notTouching;
        _prevState = TriggerState.notTouching;
        _triggerCount = 0;
        _triggerTime = -1;
        isActive = _def_isActive;

        if (OnReset != null)
            OnReset();
    }

    private void TriggerDebugHandler(Trigger t)
    {
        Debug.Log(this.ToString() + " is now in state " + t.state.ToString());
    }

    /// <summary>
    /// Empty hook for subclasses.
    /// </summary>
    public virtual void OnActiveChange()
    {

    }

    private void ActivatingTriggerHandler(Trigger t)
    {
        if (t.state == TriggerState.touch)
        {
            this.isActive = true;
        }
    }
    private void DeActivatingTriggerHandler(Trigger t)
    {
        if (t.state == TriggerState.touch)
        {
            this.isActive = false;
        }
    }
    private void ResetTriggerHandler(Trigger t)
    {
        if (t.state == TriggerState.touch)
        {
            this.DoReset();
        }
    }

    public override void OnGizmosAll()
    {
        base.OnGizmosAll();
        Gizmos.DrawIcon(transform.position, "TriggerIcon.png");
    }
}
