/*
 * Base inspector settings shared by goal types; subclasses override GetGoalObjectCopy to build
 * their own goal for each attacker.
 */
using UnityEngine;

public class GoalComponent : MonoBehaviour 
{
	public int priority;
	public float cooldown;
	public bool on = true;

	public virtual Goal GetGoalObjectCopy(Character attacker)
	{
		return new Goal(this, attacker);
	}
}
