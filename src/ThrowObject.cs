/*
 * Throws the object the character is carrying. The constructor maps each actor type to a hit
 * filter. On the throw frame, the carried actor's runtime type selects its filter, which gives the
 * force, damage and effects. The carry is released and the actor is either hit as an IDamageable
 * or simply pushed, and the attack event is raised in either case. The ability is valid only while
 * carrying an actor whose exact type has a filter.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThrowObjectComponent : AbilityComponent
{
	public int throwFrame;
	public List<HitFilter> filters = new List<HitFilter>();

	public ThrowObjectComponent()
	{
	}

	public override Ability GetAbilObject( Character attacker, tk2dSpriteAnimator animator)
	{
		return new ThrowObject( this, attacker, animator);
	}
}

public class ThrowObject : Ability
{
	Dictionary<System.Type, HitFilter> filterMap;
	int throwFrame;

	public ThrowObject( ThrowObjectComponent component, Character attacker, tk2dSpriteAnimator animator)
		: base( component, attacker, animator)
	{
		_charStates = (int)CharState.throwObject;

		filterMap = new Dictionary<System.Type, HitFilter>();
		for (int i = 0; i < component.filters.Count; i++)
		{
			// Each filter is initialised with its list index. Its actor types then map to it; a
			// type listed twice makes Dictionary.Add throw.
			component.filters[i].Init(i);
			foreach( System.Type type in component.filters[i].actorTypeList)
			{
				filterMap.Add(type, component.filters[i]);
			}
		}

		throwFrame = component.throwFrame;
	}

	public override int ChangedFrameHandler( int frame )
	{
		if (frame == throwFrame)
		{
			// The carried actor is read into a local before RemoveCarry below.
			PhysicsActor carryActor = attacker.carryActor;
			
			// Should never be null
			HitFilter hit = filterMap[carryActor.GetType()];
			
			// Vector3 is a struct, so scaling this copy leaves the filter's vector unchanged.
			// Example: x 4, facing -1, mass 2 gives x -8.
			Vector3 forceVect = hit.forceVector;
			forceVect.x *= attacker.GetFacingDir() * attacker.carryInitMass;
			
			attacker.RemoveCarry();

			if (carryActor is IDamageable)
			{
				HitInfo info = new HitInfo();

				info.attacker = attacker;
				info.attackAbil = null;
				info.buildsCombo = hit.buildsCombo;
				info.damage = hit.damage;
				info.forceMode = hit.forceMode;
				info.forceVect = forceVect;
				info.hitEffectMask = hit.hitEffectMask;
				info.hitPoint = carryActor.collider.bounds.center;
				info.jumpOffHit = false;
				info.targetEffectMask = hit.hitOtherEffectMask;
				info.time = Time.time;
				info.victim = carryActor;

				(carryActor as IDamageable).TakeHit(info);
				// The same HitInfo is passed by ref to the attack event after the victim handles
				// it.
				attacker.AttackEvent( ref info);
			}
			else
			{
				carryActor.AddForce( hit.forceMode, forceVect, carryActor.collider.bounds.center);
				attacker.AttackEvent();
			}
		}

		return 1;
	}

	public override bool CheckAbilIntent()
	{
		// A carry joint that is gone also triggers the throw.
		return (Keys.KeyDown (Keys.KeyEnum.attack) || attacker.carryJoint == null);
	}

	public override bool CheckAbilIsValid()
	{
		return attacker.isCarrying && !attacker.isHeld && 
				filterMap.ContainsKey( attacker.carryActor.GetType());
	}
}
