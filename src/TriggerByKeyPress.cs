/*
 * Each LateUpdate, while active and not fading, it touches when any filter key reports down and
 * untouches once none do. With a player instance the check also requires player health above zero;
 * without one it runs without that check.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerByKeyPress: Trigger
{
	// Toggle touching when keyboard or gamepad buttons are pressed.
	public List<KeyPressFilter> keyFilters = new List<KeyPressFilter>();
	
	public override void LateUpdate ()
	{
		base.LateUpdate();
		
		if (Player.instance != null)
		{
			
			if ( isActive && Player.instance.health > 0 && !AutoFade.Fading)
			{
				bool triggeringKeyPressed = false;
	
				foreach ( KeyPressFilter keyFilter in keyFilters )
				{
					triggeringKeyPressed |= Keys.KeyDown( keyFilter.key );
				}
			
				
				// The state checks make Touch and UnTouch fire only on a change, not on every
				// frame.
				if ( triggeringKeyPressed && state== TriggerState.notTouching )
				{
					Touch();
				}
				else if (!triggeringKeyPressed && state==TriggerState.touching)
				{
					UnTouch();
				}		
			}
		}
		else
		{
			if ( isActive && !AutoFade.Fading)
			{
				bool triggeringKeyPressed = false;
	
				foreach ( KeyPressFilter keyFilter in keyFilters )
				{
					triggeringKeyPressed |= Keys.KeyDown( keyFilter.key );
				}
			
				
				if ( triggeringKeyPressed && state== TriggerState.notTouching )
				{
					Touch();
				}
				else if (!triggeringKeyPressed && state==TriggerState.touching)
				{
					UnTouch();
				}		
			}
		
			
		}
			
	}

}
