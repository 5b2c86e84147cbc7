/*
 * Restarts the running level through Level.instance after the base action.
 */
using UnityEngine;

public class RestartLevelButton : GUIButton
{
	
	public override void ApplyAction()
	{
		base.ApplyAction();
        
		Level.instance.Restart();
	}
}
