/*
 * Plays the named clip on the assigned Animation, stopping all others.
 */
using UnityEngine;

public class ATAnimatorPlayer : MonoBehaviour {

    public Animation _animator;
	
    public void PlayAnimationOnAnimator(string _animation)
    {
        _animator.Play (_animation, PlayMode.StopAll);
    }
}
