/*
 * Goal that finds a target and turns the character to face it. GoalIsValid first takes the first
 * active, unobstructed entry of the configured targets list. Failing that, it takes the collider
 * on targetsLayers within seekRange that is nearest on x and in line of sight; with activePatrol
 * the goal may run with no target. GoalStillValid ends the goal on contact with the target, the
 * target's deactivation, a random idle timeout, or a wall ahead, where the character turns around.
 */
using System.Collections.Generic;
using UnityEngine;

public class SeekTarget : Goal
{
	public PhysicsActor target;

	private List<PhysicsActor> targets;

	private float seekRange;

	private int targetsLayers;

	private int blockingLayers;

	private bool activePatrol;

	private bool randomIdle;

	private float randomIdleMinTime;

	private float randomIdleMaxTime;

	private float randomIdleTime;

	/// <summary>
	/// Limits wall turns to one per 0.5 seconds.
	/// </summary>
	private float lastTurnTime;

	public SeekTarget(SeekTargetComponent component, Character newAttacker)
		: base(component, newAttacker)
	{
		_goalStateMask = (int)GoalState.seekTarget;
		target = null;
		targets = component.targets;
		seekRange = component.startSeekingRange;
		targetsLayers = component.defaultSeekLayers.value;
		blockingLayers = component.blockingLayers.value;
		activePatrol = component.activePatrol;
		randomIdle = component.randomIdle;
		randomIdleMinTime = component.randomIdleMinTime;
		randomIdleMaxTime = component.randomIdleMaxTime;
		lastTurnTime = Time.time;
	}

	public override void Start()
	{
		base.Start();
		// Drawn per Start; the defaults give 15 to 30 seconds.
		randomIdleTime = Random.Range(randomIdleMinTime, randomIdleMaxTime);
		if (!Masks.MaskContainsAny(attacker.currentStateMask, (CharState)131200))
		{
			attacker.nextAbilStateMask = 1;
			attacker.FinishActiveAbil();
		}
	}

	public override void Update()
	{
		base.Update();
		if (target != null)
		{
			attacker.facing = ((target.transform.position.x < attacker.transform.position.x) ? CharFacing.Left : CharFacing.Right);
		}
		else
		{
			Transform transform = null;
			// With no target, every Update rescans.
			Collider[] array = Physics.OverlapSphere(attackerCenter, seekRange, targetsLayers);
			foreach (Collider collider in array)
			{
				bool flag = Physics.Linecast(attackerCenter, collider.bounds.center, blockingLayers);
				// Skips colliders more than 5 units below: with the character at y 10 and a
				// collider at y 4, 4 plus 5 gives 9, which is under 10. GoalIsValid's scan has no
				// such limit.
				if (!flag && collider.transform.position.y + 5f > attacker.transform.position.y)
				{
					if (transform == null)
					{
						transform = collider.transform;
					}
					else if (Mathf.Abs(collider.transform.position.x - attacker.transform.position.x) < Mathf.Abs(transform.position.x - attacker.transform.position.x))
					{
						transform = collider.transform;
					}
				}
			}
			if (transform != null)
			{
				target = transform.GetComponent<PhysicsActor>();
			}
		}
		if (attacker.grounded && !Masks.MaskContainsAny(attacker.currentStateMask, (CharState)180441))
		{
			attacker.nextAbilStateMask = 1;
			attacker.FinishActiveAbil();
		}
	}

	public override bool GoalIsValid()
	{
		if (Masks.MaskContainsAny(attacker.currentStateMask, (CharState)4243464) || Level.dialogPaused)
		{
			return false;
		}
		// Listed targets win in list order, ignoring seekRange and distance.
		foreach (PhysicsActor item in targets)
		{
			if (item.gameObject.activeInHierarchy)
			{
				bool flag = Physics.Linecast(attackerCenter, item.collider.bounds.center, blockingLayers);
				if (!flag)
				{
					target = item;
					return true;
				}
			}
		}
		Transform transform = null;
		Collider[] array = Physics.OverlapSphere(attackerCenter, seekRange, targetsLayers);
		foreach (Collider collider in array)
		{
			bool flag2 = Physics.Linecast(attackerCenter, collider.bounds.center, blockingLayers);
			if (!flag2)
			{
				if (transform == null)
				{
					transform = collider.transform;
				}
				else if (Mathf.Abs(collider.transform.position.x - attacker.transform.position.x) < Mathf.Abs(transform.position.x - attacker.transform.position.x))
				{
					transform = collider.transform;
				}
			}
		}
		// activePatrol lets the goal start with no target, unless the level is in its special
		// pause.
		if (transform == null && activePatrol)
		{
			return base.GoalIsValid() && !Level.instance.specialPaused;
		}
		if (transform != null)
		{
			target = transform.GetComponent<PhysicsActor>();
			attacker.facing = ((target.transform.position.x < attacker.transform.position.x) ? CharFacing.Left : CharFacing.Right);
			// Already touching: with half widths of 0.5 and 0.4, an x gap of 1.0 or less rejects
			// the goal.
			if (Mathf.Abs(target.transform.position.x - attacker.transform.position.x) <= target.collider.bounds.extents.x + attacker.collider.bounds.extents.x + 0.1f)
			{
				return false;
			}
			return true;
		}
		return false;
	}

	public override bool GoalStillValid()
	{
		if (!base.GoalStillValid() || Level.dialogPaused)
		{
			return false;
		}
		if (target != null && !target.gameObject.activeInHierarchy)
		{
			return false;
		}
		if (target != null && Mathf.Abs(target.transform.position.x - attacker.transform.position.x) <= target.collider.bounds.extents.x + attacker.collider.bounds.extents.x + 0.1f)
		{
			return false;
		}
		// Ends once randomIdleTime seconds have passed since startTime.
		if (randomIdle && Time.time - startTime > randomIdleTime)
		{
			return false;
		}
		if (Time.time - lastTurnTime > 0.5f)
		{
			Vector3 direction = ((attacker.facing == CharFacing.Left) ? Vector3.left : Vector3.right);
			if (Physics.Raycast(attackerCenter, direction, 1f, blockingLayers))
			{
				// Dropping the target makes Update rescan.
				target = null;
				attacker.facing = ((attacker.facing == CharFacing.Left) ? CharFacing.Right : CharFacing.Left);
				lastTurnTime = Time.time;
				// Without activePatrol, a wall ends the goal after the turn.
				if (!activePatrol)
				{
					return false;
				}
			}
		}
		return true;
	}
}
