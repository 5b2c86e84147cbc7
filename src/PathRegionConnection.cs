/*
 * Directed link between two path regions, which AreRegionsConnected follows while it is active.
 * Init records the owning region, the starting active flag that Reset restores, and the offset
 * between region positions, then subscribes to triggers. Entering an activating trigger sets
 * active, and entering a deactivating one clears it.
 */
using System;
using UnityEngine;

[Serializable]
public class PathRegionConnection
{
	protected bool def_active;

	[NonSerialized]
	public PathRegion fromRegion;

	public PathRegion toRegion;

	protected Vector3 _dirFromTo;

	public Trigger[] activatingTriggers;

	public Trigger[] deActivatingTriggers;

	public bool active = true;

	public Vector3 dirFromTo => _dirFromTo;

	public void Init(PathRegion inFromRegion)
	{
		fromRegion = inFromRegion;
		def_active = active;
		// toRegion must be assigned before Init, since the offset reads its position.
		_dirFromTo = toRegion.transform.position - fromRegion.transform.position;
		if (activatingTriggers != null)
		{
			Trigger[] array = activatingTriggers;
			foreach (Trigger trigger in array)
			{
				trigger.OnTriggerTouchChange += ActivatingTriggerHandler;
			}
		}
		if (deActivatingTriggers != null)
		{
			Trigger[] array = deActivatingTriggers;
			foreach (Trigger trigger2 in array)
			{
				trigger2.OnTriggerTouchChange += DeActivatingTriggerHandler;
			}
		}
	}

	public void Reset()
	{
		active = def_active;
	}

	private void ActivatingTriggerHandler(Trigger t)
	{
		if (t.state == TriggerState.Enter)
		{
			active = true;
		}
	}

	private void DeActivatingTriggerHandler(Trigger t)
	{
		if (t.state == TriggerState.Enter)
		{
			active = false;
		}
	}
}
