/*
 * Base for combo perks: StartBuilder turns a perk on and OnComboEnd records when the combo
 * stopped. Update then finishes the perk once afterComboTime seconds have passed since that
 * moment. The shown subclasses call the base first, then apply or undo their effect on the player.
 */
using UnityEngine;

public class ComboBuilder : MonoBehaviour {
	public string perkName = "default";
	public float afterComboTime = 3.0f;
	/// <summary>
	/// -1 means no combo end has been recorded. StartBuilder clears it, so the timer only runs
	/// after the next combo end.
	/// </summary>
	protected float comboEndTime = -1.0f;

	protected bool _isActive;

	public bool isActive {
		get { return _isActive; }
	}

	protected int[] animFrames;

	public void Update(){
		if(isActive && comboEndTime >= 0f && Time.time - comboEndTime > afterComboTime){
			FinishBuilder();
		}
	}

	public virtual void StartBuilder(){
		_isActive = true;
		comboEndTime = -1f;
	}

	public virtual void FinishBuilder(){
		_isActive = false;
	}

	public virtual void OnComboEnd(){
		// Only the first combo end after a start counts; later ends do not push the deadline back.
		if(comboEndTime < 0){
			comboEndTime = Time.time;
		}
	}
}
