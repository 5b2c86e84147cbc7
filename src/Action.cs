using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base level action. Each trigger list responds only when the trigger's state equals the
/// triggerState on its link.
/// </summary>
public class Action : MonoBehaviour, IResetable {

	[SerializeField]
	protected bool _isActive = true;//IF this action is currently able to be activated. if this is false, triggers will not activate anything.
	protected bool _def_isActive;
	
	//TRIGGERING
	public List<TriggerLink> triggers = new List<TriggerLink>(); //Triggers that activate this action
	protected Dictionary<Trigger, TriggerLink> triggerLinkMap = new Dictionary<Trigger, TriggerLink>();

	public float delay;// time after trigger is activated to take action
	//These following only used if delay >0
	protected float triggerTime = -1;//used for delayed triggering
	private Trigger triggerWaiting;//the trigger we (may) be using to take action
	
	protected int actionsTaken;//how many actions have we taken?

	public int maxActions = -1;//max actions allowed. -1 is infinite

	//ACTIVATION/DEACTIVATION TRIGGERS
	public List<TriggerLink> activatingTriggers = new List<TriggerLink>(); //Triggers that activate this action
	protected Dictionary<Trigger, TriggerLink> activatingTriggerMap = new Dictionary<Trigger, TriggerLink>();
	public List<TriggerLink> deActivatingTriggers = new List<TriggerLink>(); //Triggers that deactivate this action
	protected Dictionary<Trigger, TriggerLink> deActivatingTriggerMap = new Dictionary<Trigger, TriggerLink>();

	//Who activated the trigger
	protected GameObject instigator = null;

	public event ResetEventDel OnReset;

	public bool isActive {
		get { return _isActive; }
		// OnActiveChange runs on every set, even when the value is unchanged.
		set { 
			_isActive = value;
			OnActiveChange();
		}
	}

	public int resetPriority {
		get {
			//Action resets default at priority 0
			return 0;
		}
	}

	public virtual void TakeAction(Trigger t) {
		actionsTaken++;
	}

	private void Start() {
		OnStart();

		//Add Activation Triggers
		foreach (TriggerLink tl in activatingTriggers) {
			if (tl.trigger == null) {
				Debug.LogError(this + " has a null activating trigger"); 
				continue;
			}
			tl.trigger.OnTriggerTouchChange += ActivateTriggerHandler;
			activatingTriggerMap.Add(tl.trigger, tl);
		}
		//Add De-Activation Triggers
		foreach (TriggerLink tl in deActivatingTriggers) {
			if (tl.trigger == null) {
				Debug.LogError(this + " has a null de-activating trigger"); 
				continue;
			}
			tl.trigger.OnTriggerTouchChange += DeActivateTriggerHandler;
			deActivatingTriggerMap.Add(tl.trigger, tl);
		}

		//Add Action Triggers
		foreach (TriggerLink tl in triggers) {
			if (tl.trigger == null) {
				Debug.LogError(this + " has a null trigger"); 
				continue;
			}
			tl.trigger.OnTriggerTouchChange += TriggerEventHandler;
			triggerLinkMap.Add(tl.trigger, tl);
		}

		// Captured after OnStart, so changes made there become the value DoReset restores.
		_def_isActive = isActive;
	}
	
	public virtual void OnStart() {
	}

	private void Update() {
		OnUpdate();
	}
	
	public virtual void OnUpdate() {
		//check for triggerTime
		if (isActive && triggerTime >= 0) {
			float diff = Time.time - triggerTime;
			if (diff >= delay) {
				TakeAction(triggerWaiting);
				triggerTime = -1;

				// -1 means unlimited. maxActions 2 deactivates right after the second action.
				if (maxActions >= 0 && actionsTaken >= maxActions)
					isActive = false;
			}
		}
	}

	private void TriggerEventHandler(Trigger t) {
		if (isActive && triggerLinkMap[t].triggerState == t.state) {
			instigator = t.instigator;
			//Trigger Action
			if (delay <= 0) {
				TakeAction(t);
				triggerTime = -1;

				if (maxActions >= 0 && actionsTaken >= maxActions)
					isActive = false;
			}
			else {
				// A matching trigger during a pending delay restarts the timer and replaces the
				// waiting trigger.
				triggerTime = Time.time;
				triggerWaiting = t;
			}
		}
	}
	private void ActivateTriggerHandler(Trigger t) {
		if (activatingTriggerMap[t].triggerState == t.state) {
			isActive = true;
		}
	}
	private void DeActivateTriggerHandler(Trigger t) {
		if (deActivatingTriggerMap[t].triggerState == t.state) {
			isActive = false;
			triggerTime = -1;
		}
	}

	public virtual void OnActiveChange() {

	}

	public virtual void DoReset() {
		triggerTime = -1;
		actionsTaken = 0;
		isActive = _def_isActive;

		if (OnReset != null) OnReset();
	}

	private void OnDrawGizmos() {
		OnGizmos();
	}

	public virtual void OnGizmos() {
		Gizmos.DrawIcon(this.transform.position, "ActionIcon.png");
	}
}
