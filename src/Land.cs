using UnityEngine;

/// <summary>
/// Landing: triggers on touching ground from a fall or jump when the distance from the fall start
/// is within range.
/// </summary>
public class Land : Ability
{
	private Fall fallAbil;

	private float[] fallDistanceRange = new float[2];

	public Land(LandComponent component, Character attacker, tk2dSpriteAnimator animator)
		: base(component, attacker, animator)
	{
		_charStates = (int)CharState.land;
		fallDistanceRange[0] = component.fallDistanceRange[0];
		fallDistanceRange[1] = component.fallDistanceRange[1];
		// Looked up once in the constructor, so the Fall ability must already exist on the
		// character.
		fallAbil = attacker.GetAbility<Fall>(CharState.fall);
	}

	public override bool CheckAbilIsValid()
	{
		// Straight-line distance, so horizontal travel counts along with the drop. The fall or jump
		// has already finished when the next ability is picked, so its state is the previous one.
		float magnitude = (fallAbil.startLoc - attacker.transform.position).magnitude;
		return Masks.MaskContainsAny(attacker.currentStateMask | attacker.previousStateMask, CharState.fall | CharState.jump) && !attacker.isHeld && attacker.grounded && magnitude >= fallDistanceRange[0] && magnitude <= fallDistanceRange[1];
	}
}
