/*
 * Runs level flow when triggered. A task-complete action first grants achievements for certain
 * level numbers, then the action pauses, resumes, restarts, loads a level or loads a cut scene. A
 * task-complete load happens in two steps: TakeAction saves progress and starts a three-second
 * overlay timer, and Update loads the task-complete scene once that timer runs out.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelAction : Action 
{
	public LevelActionType		action;
	public int					loadLevelID;
	public bool					loadLevelAsync;
	public bool					loadingScreen;
	public bool					taskComplete;
	private bool				taskCompleteOverlayShown;
	private float				startTime;
	public int 					nextLevelNumber;	
	public string 				loadCutSceneName;
	private string				TASKCOMPLETE_LEVEL	= "TaskComplete_Web";

	private void Update()
	{
		// The base per-frame hook runs before the overlay timer is checked.
		base.OnUpdate();

		if(taskCompleteOverlayShown && Time.time >= (startTime + 3f))
		{
			// The flag is cleared before loading, so the scene switch is requested once.
			taskCompleteOverlayShown	= false;

			SteamPlayerPrefs.SetInt("levelToLoad", loadLevelID);
			AutoFade.LoadLevel(TASKCOMPLETE_LEVEL, true);
		}
	}
	
	public override void TakeAction(Trigger t)
	{
		base.TakeAction(t);
		
		if(taskComplete)
		{

			if(Player.instance.healthPercent >= 1f &&
					Level.currentLevelNum >= 11)
			{
				SteamManager.StatsAndAchievements.UnlockAchievement("ACH_PERFECT_RUN");
			}

			if(Level.currentLevelNum == 11)
			{
				SteamManager.StatsAndAchievements.UnlockAchievement("ACH_GET_HIRED");
			}

			if(Level.currentLevelNum == 27)
			{
				SteamManager.StatsAndAchievements.UnlockAchievement("ACH_COMPLETE_GAME");
			}

		}

		switch(action)
		{
			case LevelActionType.pauseLevel:
				Level.instance.SetPause(true);

				break;

			case LevelActionType.resumeLevel:
				Level.instance.SetPause(false);
				
				break;
			
			case LevelActionType.loadLevel:			
				AudioManager.FadeOutMusic();				
			
				// A second trigger while the overlay timer runs matches neither branch, so nothing
				// is loaded twice.
				if(taskComplete && taskCompleteOverlayShown == false)
				{
					// Progress only moves forward. With a saved level of 5 and nextLevelNumber 6
					// it becomes 6, while a saved 8 stays 8.
					if(SaveManager.getLevel() <= nextLevelNumber)
					{
						Debug.Log("GetLEVEL = " + SaveManager.getLevel() + " " + nextLevelNumber);

						SaveManager.setLevel(nextLevelNumber);
					}

					taskCompleteOverlayShown	= true;
					startTime					= Time.time;				
				}
				else if(taskComplete == false)
				{
					if(loadLevelAsync)
					{
						SceneManager.LoadSceneAsync(loadLevelID);
					}
					else if(loadingScreen)
					{
						SteamPlayerPrefs.SetInt("levelToLoad", loadLevelID);
						AutoFade.LoadLevel("Loading_Web", true);
					}
					else
					{
						AutoFade.LoadLevel(loadLevelID, false);
					}
				}

				break;
			
			case LevelActionType.restartLevel:
				Level.instance.Restart();	
				break;

			case LevelActionType.loadCutScene:
			{					
				if(Level.currentLevelNum == 11)
				{
					// The save system is initialised on demand before the level 11 gold trophy is
					// written.
					if(!SaveManager.initialized)
					{
						SaveManager.init();
					}
					
					SaveManager.setTrophy(11, SaveManager.Trophies.Gold);
				}

				AudioManager.FadeOutMusic();					
				SteamPlayerPrefs.SetInt("levelToLoad", loadLevelID);
				AutoFade.LoadLevel(loadCutSceneName, false);

				break;
			}				
		}
	}
}
