/*
 * Opens a sub menu: it disables the colliders of every button in the current camera's menu
 * selections, swaps the two cameras and activates subMenu. BackAction reverses each step.
 */
using UnityEngine;

public class CameraSubMenuButton : GUIButton
{
	public Camera activatingCameras;
	public Camera deactivatingCameras;
	public GameObject subMenu;

	public override void ApplyAction()
	{
		base.ApplyAction();
		foreach(MenuSelection select in deactivatingCameras.GetComponent<MenuSelectionControl>().MenuSelections){
			foreach(GUIButton button in select.menuButtons){
				button.GetComponent<BoxCollider>().enabled = false;
			}
		}
		deactivatingCameras.enabled = false;
		activatingCameras.enabled = true;
		subMenu.SetActive(true);
		// subMenu is activated first because GetComponentsInChildren skips inactive objects by
		// default. Each child then reruns OnStart and records this button as its super menu, which
		// GUIButton.OnSuperMenuBack uses to call BackAction.
		foreach(GUIButton button in subMenu.GetComponentsInChildren<GUIButton>()){
			button.OnSuperMenuStart(this);
		}
	}

	public void BackAction()
	{
		foreach(MenuSelection select in deactivatingCameras.GetComponent<MenuSelectionControl>().MenuSelections){
			foreach(GUIButton button in select.menuButtons){
				button.GetComponent<BoxCollider>().enabled = true;
			}
		}
		deactivatingCameras.enabled = true;
		activatingCameras.enabled = false;
		subMenu.SetActive(false);
	}
}
