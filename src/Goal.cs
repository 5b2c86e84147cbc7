using UnityEngine;

/// <summary>
/// Runtime goal state for one attacker, built from a GoalComponent; attacker is null when the
/// character is not an Enemy.
/// </summary>
public class Goal 
{
	protected Enemy attacker;
	protected int _goalStateMask;
	private float cooldown;
	protected float startTime;
	protected float finishTime;
	public bool on = true;

	public Goal (GoalComponent component, Character newAttacker)
	{
		attacker = newAttacker as Enemy;
		on = component.on;
		cooldown = component.cooldown;
		startTime = -1.0f;
		// With finishTime at -1 the cooldown counts from -1. Example: cooldown 3 allows the first
		// start at time 2.
		finishTime = -1.0f;
	}

	protected Vector3 attackerCenter
	{
		get
		{
			return attacker.collider.bounds.center;
		}
	}

	public int goalStateMask{ get {return _goalStateMask;} }

	//called the first time goal is activated
	public virtual void Start ()
	{
		startTime = Time.time;
	}

	//called each frame while goal runs
	public virtual void Update() 
	{
	}

	//called when goal is no longer run
	public virtual void Finish ()
	{
		finishTime = Time.time;
	}

	//returns if goal is valid to start
	public virtual bool GoalIsValid()
	{
		return !Masks.MaskContainsAny(attacker.currentStateMask, (int)CharState.hardLockState) && //if attacker not in lock state
			Time.time - finishTime >= cooldown && //and goal cooldown has expired
			attacker.grounded && !Level.dialogPaused && !AutoFade.Fading; //and character is grounded
	}

	//returns if current goal is valid to continue this frame
	public virtual bool GoalStillValid()
	{
		return !Masks.MaskContainsAny(attacker.currentStateMask, (int)CharState.hardLockState); //if attacker not in lock state
	}
}
