/*
 * When triggered, overwrites spring strength, damper and distance limits on the listed spring
 * joints and, with includeInstigator, on the instigator's SpringJoint. Each value changes only if
 * its own modify flag is set; the others keep their values.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpringAction : Action {
	public bool 			includeInstigator;
	public bool				modifySpring;
	public float 			springValue;
	public bool				modifyDamper;
	public float			damper;
	public bool 			modifyMinDistance;
	public float			minDistance;
	public bool 			modifyMaxDistance;
	public float			maxDistance;

	public List<SpringJoint>	affectedSprings		= new List<SpringJoint>();

	public override void TakeAction(Trigger t)
	{
		base.TakeAction(t);

		if(includeInstigator && instigator != null)
		{
			// Instigators without a SpringJoint are skipped.
			SpringJoint springJoint	= instigator.GetComponent<SpringJoint>();

			if(springJoint != null)
			{
				if (modifySpring)
					springJoint.spring	= springValue;
				if (modifyDamper)
					springJoint.damper	= damper;
				if (modifyMinDistance)
					springJoint.minDistance	= minDistance;
				if (modifyMaxDistance)
					springJoint.maxDistance	= maxDistance;
			}
		}

		foreach(SpringJoint sj in affectedSprings)
		{
			if (modifySpring)
				sj.spring				= springValue;
			if (modifyDamper)
				sj.damper				= damper;
			if (modifyMinDistance)
				sj.minDistance			= minDistance;
			if (modifyMaxDistance)
				sj.maxDistance			= maxDistance;
		}
	}
}
