/*
 * Extends the volume trigger so that a valid actor inside the box touches it only when a key
 * filter is valid. Enter and exit are overridden to record the actor without touching, and Update
 * and OnActiveChange then check keyFilters.
 */
using UnityEngine;

public class TriggerByKeyPressInVolume: TriggerByVolume
{
	public KeyPressFilter[] keyFilters;
	
	public override void Update ()
	{
		if (isActive && actorInVolume)
		{
			bool triggeringKeyPressed = false;
	
			foreach ( KeyPressFilter keyFilter in keyFilters )
			{
				triggeringKeyPressed |= keyFilter.IsValid();
			}
			
			if ( triggeringKeyPressed && state== TriggerState.notTouching )
			{
				Touch();
			}

		}
	
		// The key check runs before base.Update, so with repeatTouch set the base also touches
		// every frame while actorInVolume is true.
		base.Update();
	}
	
	public override void OnActiveChange ()
	{
		if ( isActive && actorInVolume)
		{
			bool triggeringKeyPressed = false;
	
			foreach ( KeyPressFilter keyFilter in keyFilters )
			{
				triggeringKeyPressed |= keyFilter.IsValid();
			}
			
			if ( triggeringKeyPressed && state== TriggerState.notTouching )
			{
				Debug.Log("triggering "+this);
				Touch();
			}
		}
	}
	
	
	public override void OnTriggerEnter(Collider other)
	{
		
		// Unlike the base version, this enter applies no velocity filter and starts no delayed
		// touch.
		trigAct = other.gameObject.GetComponent<Actor>();
		if (trigAct!=null)
		{
			if (validTypes.Contains(trigAct.GetType()))
			{
				_instigator = other.gameObject;
				actorInVolume = true;
			}
		}		
	}
	
	
	public override void OnTriggerExit(Collider other)
	{
		if (actorInVolume)
		{
			// Only the recorded instigator leaving clears actorInVolume; other actors leaving are
			// ignored.
			if (other.gameObject==instigator.gameObject)
			{
				actorInVolume = false;
				
				// Untouching from neverTriggered as well as touching sets a definite state even if
				// no touch ever happened.
				if (state==TriggerState.touching || state==TriggerState.neverTriggered)
				{
					UnTouch();
				}
			}
		}
	}
}
