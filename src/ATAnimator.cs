/*
 * Plays a named animation on the tk2dSpriteAnimator that Start fetches from the same object.
 */
using UnityEngine;

public class ATAnimator : MonoBehaviour {

    private tk2dSpriteAnimator animatedSprite;
	
	void Start () {
        animatedSprite = GetComponent<tk2dSpriteAnimator>();
	}

    public void PlayAnimation(string _animationName)
    {
      animatedSprite.Play(_animationName);
    }
}
