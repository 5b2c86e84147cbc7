/*
 * A prev or next arrow that steps the scene's SelectionList; its press does not call
 * base.ApplyAction.
 */
using UnityEngine;

public class SelectionButton : GUIButton {
	public enum directionType
	{
		prev,
		next
	}

	public directionType buttonType;

	private SelectionList selectionList;

	public override void OnStart () {
		base.OnStart ();
		// Needs a scene object named SelectionList that carries this component.
		selectionList = GameObject.Find ("SelectionList").GetComponent<SelectionList> ();
	}

	public override void ApplyAction() {
		if (buttonType == directionType.next) {			
			selectionList.Next ();
		} else {
			selectionList.Prev ();
		}
	}
}
