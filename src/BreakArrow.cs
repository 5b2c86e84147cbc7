/*
 * Keeps its sprite animation looping and, every frame, places itself 1.5 units above
 * targetComponent.
 */
using UnityEngine;

public class BreakArrow : MonoBehaviour{

	public Breakable targetComponent;
	private tk2dSpriteAnimator spriteAnimator;
	
	
	void Awake() {
		spriteAnimator = this.GetComponent<tk2dSpriteAnimator>();
	}
	
	void Update() {
		if (!spriteAnimator.Playing) {
			spriteAnimator.Play();
		}
		
		this.transform.position = new Vector3(targetComponent.transform.position.x, targetComponent.transform.position.y+1.5f, targetComponent.transform.position.z);
	}
	
}
