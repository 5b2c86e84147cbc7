/*
 * When triggered, sets modifySprings on each listed pressure plate, and on the instigator's
 * PressurePlate if includeInstigator is set. Nothing changes unless modifyModifySprings is on.
 */
using UnityEngine;
using System.Collections.Generic;

public class PressurePlateAction : Action {

	public bool					includeInstigator;
	public List<PressurePlate>	affectedPressurePlates		= new List<PressurePlate>();
	public bool					modifyModifySprings;
	public bool					modifySprings				= true;

	public override void TakeAction(Trigger t)
	{
		base.TakeAction(t);

		if(includeInstigator && instigator != null)
		{
			// Instigators without a PressurePlate are skipped.
			PressurePlate springJoint	= instigator.GetComponent<PressurePlate>();
			
			if(springJoint != null)
			{
				if (modifyModifySprings)
					springJoint.modifySprings				= modifySprings;
			}
		}

		foreach(PressurePlate pp in affectedPressurePlates)
		{
				if (modifyModifySprings)
				pp.modifySprings					= modifySprings;
		}
	}
}
