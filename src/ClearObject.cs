/*
 * Goal that clears an obstacle in front of a seeking enemy, by jumping over it or by
 * jump-attacking it. GoalIsValid casts a ray along the facing direction and sets canJump and
 * canBreak, which Start then reads to choose the next ability. This means validity must be checked
 * before Start, and Finish clears both flags.
 */
using UnityEngine;

public class ClearObject : Goal
{
	private float range;
	private int blockingLayers;
	/// <summary>
	/// canJump and canBreak are per-check results; haveJump and haveBreak are the component's fixed
	/// permissions.
	/// </summary>
	private bool canJump;
	private bool canBreak;
	private bool haveJump;
	private bool haveBreak;

	public ClearObject(ClearObjectComponent component, Character newAttacker) : base (component, newAttacker)
	{
		_goalStateMask = (int)GoalState.clearObject;

		blockingLayers = (int)component.layersToCheck;
		range = component.range;
		haveJump = component.canJump;
		haveBreak = component.canBreak;
		canJump = false;
		canBreak = false;
	}

	public override void Start()
	{
		base.Start();

		if (canJump && haveJump)
		{
			attacker.nextAbilStateMask = (int)CharState.jump;
		}
		else if (canBreak && haveBreak)
		{
			attacker.nextAbilStateMask = (int)CharState.jumpAttack;
		}
	}

	public override void Finish()
	{
		base.Finish();
		canJump = false;
		canBreak = false;
	}

	public override bool GoalIsValid()
	{
		if (!Masks.MaskContainsAny(attacker.currentGoalState, (int)GoalState.seekTarget))
		{
			return false;
		}
		SeekTarget activeSeek = attacker.activeGoal as SeekTarget;
		if (activeSeek.target == null)
		{
			return false;
		}

		// The ray points along -X when facing left and +X otherwise.
		Vector3 dir = attacker.facing == CharFacing.left ? Vector3.right * -1.0f : Vector3.right;
		RaycastHit hit;
		if (Physics.Raycast(attackerCenter, dir, out hit, range, blockingLayers))
		{
			// Hitting the target itself does not count as an obstacle.
			if (hit.transform.gameObject == attacker.targetObject.gameObject)
			{
				return false;
			}

			var brk = hit.transform.gameObject.GetComponent<Breakable>();
			// The obstacle is jumpable when its top is no higher than the attacker's centre plus
			// the full collider height. With a centre at y 1 and extents.y 0.5, the top may reach
			// at most y 2.
			canJump = hit.collider.bounds.max.y <= attackerCenter.y + attacker.collider.bounds.extents.y * 2.0f
			    && base.GoalIsValid()
			    && haveJump;
			canBreak = brk != null && base.GoalIsValid() && haveBreak;
			if (canJump || canBreak)
			{
				return true;
			}
		}
		return false;
	}

	public override bool GoalStillValid()
	{
		// Stays valid only while the attacker is in jumpWindup or jumpAttack.
		return base.GoalStillValid() && Masks.MaskContainsAny(attacker.currentStateMask, (int)CharState.jumpWindup | (int)CharState.jumpAttack);
	}
}
