/*
 * Goal that moves a character away from the player along x for a random distance. It becomes valid
 * when nothing blocks it and either its previous state had hit (retreatOnlyWhenHit) or the player
 * is within range on x. It ends on a blocking wall ahead or after travelling travelDistance.
 */
using UnityEngine;

public class Retreat : Goal
{
	private float range;

	private int blockingLayers;

	private bool onlyWhenhit;

	private float minDistance;

	private float maxDistance;

	private float startingPositionX;

	private float travelDistance;

	public Retreat(RetreatComponent component, Character newAttacker)
		: base(component, newAttacker)
	{
		_goalStateMask = (int)GoalState.retreat;
		range = component.startRetreatRange;
		blockingLayers = component.blockingLayers.value;
		onlyWhenhit = component.retreatOnlyWhenHit;
		minDistance = component.minRetreatDistance;
		maxDistance = component.maxRetreatDistance;
	}

	public override void Start()
	{
		base.Start();
		// Faces away from the player: a player to the left gives Right.
		attacker.facing = ((Player.instance.transform.position.x < attacker.transform.position.x) ? CharFacing.Right : CharFacing.Left);
		startingPositionX = attacker.transform.position.x;
		travelDistance = Random.Range(minDistance, maxDistance);
		if (!Masks.MaskContainsAny(attacker.currentStateMask, (CharState)131200))
		{
			attacker.nextAbilStateMask = 1;
			attacker.FinishActiveAbil();
		}
	}

	public override void Update()
	{
		base.Update();
		if (attacker.grounded && !Masks.MaskContainsAny(attacker.currentStateMask, (CharState)180441))
		{
			attacker.nextAbilStateMask = 1;
			attacker.FinishActiveAbil();
		}
	}

	public override bool GoalIsValid()
	{
		// Probes 1 unit behind the current facing; once Start has turned the character away from
		// the player, GoalStillValid probes ahead instead.
		Vector3 direction = ((attacker.facing == CharFacing.Left) ? Vector3.right : Vector3.left);
		if (Physics.Raycast(attackerCenter, direction, 1f, blockingLayers))
		{
			return false;
		}
		bool flag ;
		if (onlyWhenhit)
		{
			flag = Masks.MaskContainsAny(attacker.previousStateMask, CharState.hit);
		}
		else
		{
			// E.g. with the player at x 4 and the character at x 6, the gap of 2 is under the
			// default range of 3.
			float num = Mathf.Abs(Player.instance.transform.position.x - attacker.transform.position.x);
			flag = num < range;
		}
		return base.GoalIsValid() && flag;
	}

	public override bool GoalStillValid()
	{
		Vector3 direction = ((attacker.facing == CharFacing.Left) ? Vector3.left : Vector3.right);
		if (Physics.Raycast(attackerCenter, direction, 1f, blockingLayers))
		{
			return false;
		}
		// Distance is measured on x from where Start ran.
		if (Mathf.Abs(attacker.transform.position.x - startingPositionX) > travelDistance)
		{
			return false;
		}
		return base.GoalStillValid();
	}
}
