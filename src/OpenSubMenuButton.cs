/*
 * Opens one sub-menu and closes others, keeping menuSelection's button list in step with which
 * sub-menus are active. OnStart finds a camera under the parent, and Update closes the sub-menu on
 * every frame while that camera is disabled.
 */
using UnityEngine;

public class OpenSubMenuButton : GUIButton
{
	public GameObject activateSubMenu;
	public GameObject[] deactivateSubMenu;

	private Camera camera;

	public override void OnStart()
	{
		base.OnStart();
		camera = transform.parent.GetComponentInChildren<Camera>();
	}

	public override void Update()
	{
		if (!camera.enabled)
		{
			GUIButton[] toRemove = activateSubMenu.GetComponentsInChildren<GUIButton>();
			menuSelection.removeButtons(toRemove);
			activateSubMenu.SetActive(false);
		}
	}

	public override void ApplyAction()
	{
		base.ApplyAction();
		GUIButton[] removeArray;
		for (int i = 0; i < deactivateSubMenu.Length; i++)
		{
			if (deactivateSubMenu[i].activeInHierarchy)
			{
				removeArray = deactivateSubMenu[i].GetComponentsInChildren<GUIButton>();
				menuSelection.removeButtons(removeArray);
				deactivateSubMenu[i].SetActive(false);
			}
		}
		if (!activateSubMenu.activeInHierarchy)
		{
			// The sub-menu is activated before its buttons are collected, because
			// GetComponentsInChildren skips inactive objects by default.
			activateSubMenu.SetActive(true);
			removeArray = activateSubMenu.GetComponentsInChildren<GUIButton>();
			for(int i = 0; i < removeArray.Length; i++) {
				// Each button is initialised before it joins the selection.
				removeArray[i].OnStart();
			}
			menuSelection.addButtons(removeArray);
		}
	}
}
