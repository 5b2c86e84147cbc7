/*
 * Integer counter held between countMin and countMax and shown as localized prefix text plus the
 * number. Trigger handlers raise it by incrementValue or lower it by decrementValue when a linked
 * trigger reaches its required state. With decrementOverTime set, the count drifts by
 * decrementValue per second, times decerementSpeed, once timeToDecrementStart has passed since the
 * last increment. OnStart registers the handlers and snapshots the configured values. DoReset
 * restores that snapshot. Every write through count clamps the value, refreshes the text and
 * raises OnCountChange.
 */
using System.Collections.Generic;

using UnityEngine;
public class Counter : MonoBehaviour, IResetable
{
	/// <summary>
	/// The _def_ fields are filled only at the end of OnStart, and DoReset copies them back.
	/// </summary>
	protected bool _def_isActive;
	[SerializeField]
	protected bool _isActive = true;

	[SerializeField]
	protected int _count;
	protected int _def_count;

	public int countMin;
	protected int _def_countMin;
	public int countMax = 100;
	protected int _def_countMax;

	public TMPro.TextMeshPro counterText;
	protected TMPro.TextMeshPro _def_counterText;
	public string counterTextPrefix;
	protected string _def_counterTextPrefix;

	public int incrementValue = 1;
	protected int _def_incrementValue;
	public List<TriggerLink> incrementTriggers = new List<TriggerLink>();
	/// <summary>
	/// Lets a handler look up the trigger state its link requires. Add throws if the same trigger
	/// appears twice in one list.
	/// </summary>
	protected Dictionary<Trigger, TriggerLink> incrementTriggerMap = new Dictionary<Trigger, TriggerLink>();

	public int decrementValue = -1;
	protected int _def_decrementValue;
	public List<TriggerLink> decrementTriggers = new List<TriggerLink>();
	protected Dictionary<Trigger, TriggerLink> decrementTriggerMap = new Dictionary<Trigger, TriggerLink>();

	public bool decrementOverTime;
	protected bool _def_decrementOverTime;
	public float timeToDecrementStart;
	protected float _def_timeToDecrementStart;
	public float decerementSpeed = 1f;
	protected float _def_decrementSpeed;
	/// <summary>
	/// A float accumulator lets fractional decay build up across fixed steps. A lastIncrementTime
	/// of -1 means decay is idle.
	/// </summary>
	protected float valueToDecrement;
	protected float lastIncrementTime = -1f;

	public bool isActive
	{
		get
		{
			return _isActive;
		}
		set
		{
			_isActive = value;
			OnActiveChange();
		}
	}

	public int count
	{
		get
		{
			return _count;
		}
		set
		{
			// Clamped on every write. With min 0 and max 100, writing 105 stores 100.
			_count = Mathf.Clamp(value, countMin, countMax);
			UpdateCounterText();

			if(OnCountChange != null)
			{
				OnCountChange(this);
			}
		}
	}

	[SerializeField]
	protected int _resetPriority;

	public int resetPriority
	{
		get
		{
			return _resetPriority;
		}
	}

	public event CounterCountChangeDel OnCountChange;
	public event ResetEventDel OnReset;


	void Start()
	{
		OnStart();
	}

	protected virtual void OnStart()
	{
		foreach (TriggerLink incrementTrigger in incrementTriggers)
		{
			if(incrementTrigger.trigger == null)
			{
				Debug.LogError(this + " has a null increment trigger");
				continue;
			}
			incrementTriggerMap.Add(incrementTrigger.trigger, incrementTrigger);
			incrementTrigger.trigger.OnTriggerTouchChange += IncrementTriggerHandler;
		}

		foreach (TriggerLink decrementTrigger in decrementTriggers)
		{
			if(decrementTrigger.trigger == null)
			{
				Debug.LogError(this + " has a null decrement trigger");
				continue;
			}
			decrementTriggerMap.Add(decrementTrigger.trigger, decrementTrigger);
			decrementTrigger.trigger.OnTriggerTouchChange += DecrementTriggerHandler;
		}

        // The snapshot is taken after registration. The count assignment below clamps the
        // serialized value, updates the text and fires OnCountChange once.
        _def_isActive = isActive;
        _def_count = _count;
        _def_countMin = countMin;
        _def_countMax = countMax;
        _def_counterTextPrefix = counterTextPrefix;
        _def_counterText = counterText;
        _def_incrementValue = incrementValue;
        _def_decrementValue = decrementValue;
        _def_decrementOverTime = decrementOverTime;
        _def_timeToDecrementStart = timeToDecrementStart;
        _def_decrementSpeed = decerementSpeed;
        count = _count;
	}

	void FixedUpdate()
	{
		OnFixedUpdate();
	}

	public virtual void OnFixedUpdate()
	{
		if(decrementOverTime)
		{
			// Decay starts only after an increment has set lastIncrementTime and the start delay
			// has passed.
			if(lastIncrementTime >= 0f && Time.fixedTime - lastIncrementTime >= timeToDecrementStart)
			{
				// decrementValue defaults to -1, so adding it lowers valueToDecrement; at speed
				// 1 and a 0.02 s step, it changes by 0.02 per step.
				valueToDecrement += decrementValue * decerementSpeed * Time.fixedDeltaTime;
				// For example, starting from 5 at speed 1, after 0.5 s the accumulator is 4.5.
				// Mathf.Round rounds halves to even, so count becomes 4.
				count = (int)Mathf.Round(valueToDecrement);

				if(count <= countMin)
				{
					// Decay stops once the clamped count reaches countMin. It starts again on the
					// next increment.
					lastIncrementTime = -1f;
				}
			}
		}
	}

	protected virtual void OnActiveChange()
	{

	}

	public virtual void DoReset()
	{
		countMin = _def_countMin;
		countMax = _def_countMax;
		incrementValue = _def_incrementValue;
		decrementValue = _def_decrementValue;
		counterTextPrefix = _def_counterTextPrefix;
		counterText = _def_counterText;
		decrementOverTime = _def_decrementOverTime;
		timeToDecrementStart = _def_timeToDecrementStart;
		decerementSpeed = _def_decrementSpeed;
		lastIncrementTime = -1f;
		// The isActive setter calls OnActiveChange. count is written last, so the refreshed text
		// uses the restored prefix.
		isActive = _def_isActive;
		count = _def_count;
	}

	void IncrementTriggerHandler(Trigger t)
	{
		// Acts only when the trigger's new state equals the state its link requires, so one touch
		// change can be set to count either on press or on release.
		if(isActive && t.state == incrementTriggerMap[t].triggerState)
		{
			count += incrementValue;
			lastIncrementTime = Time.fixedTime;
			// Resyncs the decay accumulator to the clamped count, so decay continues from the
			// shown value.
			valueToDecrement = count;
		}
	}

	void DecrementTriggerHandler(Trigger t)
	{
		if(isActive && t.state == decrementTriggerMap[t].triggerState)
		{
			// With the default of -1, adding decrementValue subtracts 1.
			count += decrementValue;
		}
	}

	protected virtual void UpdateCounterText()
	{
		if(counterText != null)
		{
			// The prefix is used as a localization key, and the translated text is followed by a
			// space and the count.
			counterText.text = I2.Loc.ScriptLocalization.Get(counterTextPrefix) + " " + _count;
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(transform.position, 0.2f);
	}
}
