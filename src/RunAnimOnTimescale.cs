/*
 * While Time.timeScale is below 1, pushes anim's default clip forward 0.05 seconds on every second
 * Update, using a private clock stepped by fixedDeltaTime.
 */
using UnityEngine;

public class RunAnimOnTimescale : MonoBehaviour {

	public Animation anim;
	float	nextForwardTime;
	float fakeTime;
	
	void  Update (){
		
		if(Time.timeScale < 1)
		{
			fakeTime += Time.fixedDeltaTime;
			if (nextForwardTime < fakeTime) {
				nextForwardTime = fakeTime + Time.fixedDeltaTime;
				if(anim!=null) {
					anim[anim.clip.name].time += 0.05f;
				}
			}
		}
	}
}
