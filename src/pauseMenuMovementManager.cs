/*
 * Opens and closes the pause menu and moves its highlight between buttons. Each button carries a
 * menuFlowDirection naming its neighbours. Update toggles the pause on start or back and, while
 * the game is paused, follows those links on strong stick input with a 0.3 s real-time cooldown
 * between moves. On unpause the highlight returns to defaultFlow's button.
 */
using UnityEngine;
using System.Collections.Generic;

public class menuFlowDirection : MonoBehaviour {
    public GUIButton upOption;
    public GUIButton downOption;
    public GUIButton leftOption;
    public GUIButton rightOption;
}

public class pauseMenuMovementManager : MonoBehaviour
{
    public menuFlowDirection curFlow;

    public menuFlowDirection defaultFlow;

    public MenuSelection pauseSelection;

    public Camera pauseMenuCamera;

    public List<GUIComponent> guiComponents = new List<GUIComponent>();
	public GameObject levelTitle;

	bool isOn = false;

	[HideInInspector]
	public bool menuOn;

	float MovementCooldown;

    /// <summary>
    /// Each GUI component is started here and then hidden, so the pause UI stays off until it is
    /// opened.
    /// </summary>
    private void Awake() {

        
        foreach (GUIComponent guiComp in guiComponents) {
            guiComp.OnStart();
        }

        SwitchGUIComponent(false);
	}

	private void Update()
	{
		if (AutoFade.Fading)
		{
			return;
		}
		// Start toggles the menu either way; back only closes it.
		if (this.pauseSelection.enabled && (Keys.KeyDown(Keys.KeyEnum.start) || (this.menuOn && Keys.KeyDown(Keys.KeyEnum.back))))
		{
			this.menuOn = !this.menuOn;
			if (this.menuOn)
			{
				Level.instance.SetPause(true);
			    this.SwitchGUIComponent(true);
				SwitchLevelTitle(true);
			}
			else
			{
				Level.instance.SetPause(false);
                this.SwitchGUIComponent(false);
				SwitchLevelTitle(false);
			}
		}
		if (this.pauseSelection.enabled && Time.timeScale == 0f)
		{
			if (!this.isOn)
			{
				this.isOn = true;
			}
				// Real time is used because timeScale is 0 while paused, which would stop scaled
				// timers.
				if (Time.realtimeSinceStartup - this.MovementCooldown >= 0.3f)
				{
					// The checks run in sequence against the updated curFlow, so up and left in
					// the same frame move twice. Each linked button must carry a
					// menuFlowDirection, since curFlow is read from it.
					if (this.curFlow.upOption != null && Keys.GetAxisPressed("Vertical") > 0.8f)
					{
						this.MovementCooldown = Time.realtimeSinceStartup;
						this.pauseSelection.UnhighlightExceptForButtonAndAnimate(this.curFlow.upOption);
						this.curFlow = this.curFlow.upOption.GetComponent<menuFlowDirection>();
					}
					if (this.curFlow.downOption != null && Keys.GetAxisPressed("Vertical") < -0.8f)
					{
						this.MovementCooldown = Time.realtimeSinceStartup;
						this.pauseSelection.UnhighlightExceptForButtonAndAnimate(this.curFlow.downOption);
						this.curFlow = this.curFlow.downOption.GetComponent<menuFlowDirection>();
					}
					if (this.curFlow.leftOption != null && Keys.GetAxisPressed("Horizontal") < -0.8f)
					{
						this.MovementCooldown = Time.realtimeSinceStartup;
						this.pauseSelection.UnhighlightExceptForButtonAndAnimate(this.curFlow.leftOption);
						this.curFlow = this.curFlow.leftOption.GetComponent<menuFlowDirection>();
					}
					if (this.curFlow.rightOption != null && Keys.GetAxisPressed("Horizontal") > 0.8f)
					{
						this.MovementCooldown = Time.realtimeSinceStartup;
						this.pauseSelection.UnhighlightExceptForButtonAndAnimate(this.curFlow.rightOption);
						this.curFlow = this.curFlow.rightOption.GetComponent<menuFlowDirection>();
					}
				}
		}
		else if (this.isOn)
		{
			this.curFlow = this.defaultFlow;
			this.pauseSelection.UnhighlightExceptForButtonAndAnimate(this.defaultFlow.GetComponent<GUIButton>());
			this.isOn = false;
		}
	}

    private void SwitchGUIComponent(bool newStatus) {
        foreach (GUIComponent guiComp in guiComponents) {
            guiComp.SetActive(newStatus);
        }
    }

	public void SwitchLevelTitle(bool newStatus)
	{
		if (levelTitle != null)
		{
			this.levelTitle.SetActive(newStatus);
			if (newStatus)
			{
				// The title is placed at this fixed local position each time it is shown.
				this.levelTitle.transform.localPosition = new Vector3(-3.5f, 2f, 0f);
			}
		}
	}
}
