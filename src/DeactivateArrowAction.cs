/*
 * Disables the affected HintArrow component when triggered.
 */
using UnityEngine;

class DeactivateArrowAction : Action {

	public HintArrow affected;

	public override void TakeAction(Trigger t){
		affected.enabled = false;
	}
}
