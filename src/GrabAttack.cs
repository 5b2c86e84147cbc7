/*
 * Extends Grab so that, on an attack frame, the carried actor is released and struck. The
 * HitFilter is looked up by the actor's runtime type. Damageable actors get a full HitInfo through
 * TakeHit; other actors just receive the force.
 */
using System;
using UnityEngine;

public class GrabAttack : Grab
{

	public GrabAttack(GrabAttackComponent component, Character attacker, tk2dSpriteAnimator animator) :
		base (component, attacker, animator)
		{
			_charStates = (int)CharState.grabAttack;
		}

	public override void FixedUpdate()
	{
	}
	
	public override void Finish()
	{
		base.Finish();
		if(attacker.isCarrying)
			attacker.RemoveCarry();
		attacker.locked = false;
	}
	
	public override int ChangedFrameHandler(int frame)
	{
		base.ChangedFrameHandler(frame);
		if(attacker.carryActor != null && attackFrames.Contains(frame))
		{
			PhysicsActor grabbedActor = attacker.carryActor;
			HitFilter hitFilter = filterMap[grabbedActor.GetType()];
			Vector3 finalForceVect = hitFilter.forceVector;
			// Example: forceVector.x 4, facing -1 and carryInitMass 2 give an x force of -8.
			finalForceVect.x *= attacker.GetFacingDir() * attacker.carryInitMass;
			attacker.RemoveCarry();
			// Clears the inherited grab reference now that the carry has been removed.
			this.grabbedActor = null;
			if(grabbedActor is IDamageable)
			{
				HitInfo hInfo = new HitInfo();
				hInfo.attacker = attacker;
				// No ability is recorded on the hit, and it does not build a combo.
				hInfo.attackAbil = null;
				hInfo.buildsCombo = false;
				hInfo.damage = hitFilter.damage;
				hInfo.forceMode = hitFilter.forceMode;
				hInfo.forceVect = finalForceVect;
				hInfo.hitEffectMask = hitFilter.hitEffectMask;
				hInfo.hitPoint = grabbedActor.collider.bounds.center;
				hInfo.jumpOffHit = false;
				hInfo.targetEffectMask = hitFilter.hitOtherEffectMask;
				hInfo.time = Time.time;
				hInfo.victim = grabbedActor;
				((IDamageable)grabbedActor).TakeHit(hInfo);
				attacker.AttackEvent(ref hInfo);
			}
			else
			{
				grabbedActor.AddForce(hitFilter.forceMode, finalForceVect, grabbedActor.collider.bounds.center);
				attacker.AttackEvent();
			}
		}
		return 0;
	}
}
