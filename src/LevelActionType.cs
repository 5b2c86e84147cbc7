/*
 * Level actions such as pause, resume, load and restart, with none as the default.
 */
using UnityEngine;

public enum LevelActionType
{
	none,
	pauseLevel,
	resumeLevel,
	loadLevel,
	restartLevel,
	loadCutScene
}
