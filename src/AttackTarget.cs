using UnityEngine;
using System.Collections.Generic;

public class AttackTarget : Goal
{
	private float farRange;
	private float closeRange;
	private int charStates;
	private List<Actor> defTarget;
	private List<Actor> target;
	private bool resetTarget;

	public AttackTarget(AttackTargetComponent component, Character newAttacker) : base (component, newAttacker)
	{
		_goalStateMask = (int)GoalState.attackTarget;

		// Targets are copied so dropping inactive ones never changes the component's array; the
		// single target goes last.
		target = new List<Actor>(component.targets);
		if (component.target != null)
		{
			target.Add(component.target);
		}
		resetTarget = component.resetTargetToStruggle;
		farRange = component.farRange;
		closeRange = component.closeRange;

		charStates = 0;
		if (component.charStates != null)
		{
			foreach (CharState state in component.charStates)
			{
				charStates |= (int)state;
			}
		}
	}

	/// <summary>
	/// An inactive first target is dropped only while another remains, one per call. With no
	/// targets, or the last one inactive and resetTarget set, the player is returned.
	/// </summary>
	PhysicsActor CheckTarget()
	{
		if (target.Count > 0)
		{
			if (!target[0].gameObject.activeInHierarchy && target.Count > 1)
			{
				target.RemoveAt(0);
			}

			if (!target[0].gameObject.activeInHierarchy && target.Count == 1 && resetTarget)
			{
				return Player.instance;
			}

			return target[0] as PhysicsActor;
		}
		else
		{
			return Player.instance;
		}
	}

	public override void Start()
	{
		base.Start();

		// An attack already in windup, attack or recovery is left running instead of being cut
		// short by FinishActiveAbil.
		if (!Masks.MaskContainsAny(attacker.currentStateMask, (int)(CharState.attackWindup | CharState.attack | CharState.attackRecovery)))
		{
			attacker.facing = attacker.dirToTargetObject.x < 0.0f ? CharFacing.left : CharFacing.right;
			attacker.nextAbilStateMask = charStates;
			attacker.FinishActiveAbil();
		}
	}

	public override bool GoalIsValid()
	{
		bool stunned = false;
		Player p = Player.instance;
		if (p != null)
			stunned = p.stunKD;
		// Assigned on every check, before the range tests below read dirToTargetObject.
		attacker.targetObject = CheckTarget();

		if (Masks.MaskContainsAny(attacker.currentGoalState, (int)GoalState.attackTarget))
		{
			attacker.facing = attacker.dirToTargetObject.x < 0.0f ? CharFacing.left : CharFacing.right;
		}

		// Valid only between the two ranges. Example: closeRange 1, farRange 4: distance 2.5
		// passes, 0.5 is too close.
		float dist = attacker.dirToTargetObject.magnitude;
		return base.GoalIsValid() &&
			(!stunned || Masks.MaskContainsAny(attacker.currentStateMask, (int)CharState.taunt)) && //and attacker is not trying to attack a stunned player OR we started an attack spam so finish the spam... whatever
			!Masks.MaskContainsAny(attacker.currentGoalState, (int)GoalState.jumpBack) && //and attacker isn't in mid-jumpBack
			Masks.MaskContainsAny(attacker.abilValidMask, (int)charStates) && //and validMask contains attacks
			dist <= farRange && //and distance is within farRange
			dist >= closeRange && !attacker.isSpawningPutties; //and distance is within closeRange
	}

	public override bool GoalStillValid()
	{
		float dist = attacker.dirToTargetObject.magnitude;
		bool stunned = false;
		// Stun is read only when the current target is the player, while GoalIsValid reads
		// Player.instance whatever the target.
		Player p = attacker.targetObject as Player;
		if (p)
			stunned = p.stunKD;
		
		// The first term requires one of charStates to be active; that also satisfies the last
		// clause, so distance never ends a running attack.
		return Masks.MaskContainsAny(attacker.currentStateMask, (int)charStates) && //continue if we are still doing the intended thing
			base.GoalStillValid() &&
			(!stunned || Masks.MaskContainsAny(attacker.currentStateMask, (int)CharState.taunt)) && //and attacker is not trying to attack a stunned player OR we started an attack spam so finish the spam... whatever
			!Masks.MaskContainsAny(attacker.currentGoalState, (int)GoalState.jumpBack) && //and attacker isn't in mid-jumpBack
			(dist >= closeRange && dist <= farRange || Masks.MaskContainsAny(attacker.currentStateMask, (int)charStates)); //and distance is within this goals ranges or we started some mega attack that is to finish
	}
}

public class AttackTargetComponent : GoalComponent
{
	public Actor target;
	public Actor[] targets;
	public bool resetTargetToStruggle;
	public float farRange;
	public float closeRange;
	public CharState[] charStates;

	public override Goal GetGoalObjectCopy(Character attacker)
	{
		return new AttackTarget(this, attacker);
	}

	public void OnDrawGizmosSelected()
	{
		if (on)
		{
			Gizmos.color = Color.red;
			// Red marks closeRange and magenta farRange around the component.
			Gizmos.DrawWireSphere(this.transform.position, closeRange);
			Gizmos.color = Color.magenta;
			Gizmos.DrawWireSphere(this.transform.position, farRange);
		}
	}
}
