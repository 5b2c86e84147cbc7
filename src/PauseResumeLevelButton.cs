/*
 * Resume unpauses the level and turns the pause menu off; Pause toggles the level's paused state
 * instead.
 */
using UnityEngine;

public class PauseResumeLevelButton : GUIButton {
	public enum PauseResumeType
	{
		Pause,
		Resume
	}

	public PauseResumeType levelStatus;

	public override void ApplyAction() {
		base.ApplyAction();
		
		if (levelStatus == PauseResumeType.Resume)
		{
			Level.instance.SetPause(false);
			
			if (menuSelection != null) {
				// The movement manager sits on the same object as menuSelection.
				pauseMenuMovementManager pauseMenuMover = menuSelection.GetComponent<pauseMenuMovementManager>() as pauseMenuMovementManager;
				pauseMenuMover.menuOn = false;
				pauseMenuMover.SwitchLevelTitle(false);
			}
		}
		
		if (levelStatus == PauseResumeType.Pause)
		{
			Level.instance.SetPause(!Level.instance.paused);
		}
		
	}
}
