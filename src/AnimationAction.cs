using UnityEngine;
using System.Collections;

/// <summary>
/// Plays, stops or restarts the Animation component on this same GameObject when a trigger fires.
/// </summary>
public class AnimationAction : Action
{
    Animation animation = null;
    public bool playAnimation = false;
    public bool stopAnimation = false;
    public bool resetAnimation = false;

    void Awake( ) // if it is a child gameobject with an animation instead just change GetComponent to GetComponentInChildren
    {
        animation = GetComponent<Animation>( );
    } // end Awake

    public override void TakeAction(Trigger t)
    {
        base.TakeAction(t);
        if (animation != null) 
        {
            // Play only starts when nothing is playing and stop only when something is, so repeat
            // triggers never restart a running clip.
            if (!animation.isPlaying && playAnimation) 
            {
                animation.Play();
            }
            else if (animation.isPlaying && stopAnimation) 
            {
                animation.Stop();
            }
			// The reset coroutine runs independently of the play/stop branch, so with both flags
			// set it stops and replays whatever that branch did.
			if (resetAnimation)
			{
				StartCoroutine( ResetAnimation( ) );
			} // end if
        }
        else {
			Debug.LogError("ERROR! " + name + " No animation component exist");
        }
    } // end TakeAction

	IEnumerator ResetAnimation( )
	{
		// Stop, wait 0.1s, play for 0.1s, then stop again, which leaves the animation posed just
		// past its start.
		DoReset( );
		animation.Stop(); // just in case it is playing
		yield return new WaitForSeconds(0.1f);
		animation.Play( ); // play the animation
		yield return new WaitForSeconds(0.1f);
		animation.Stop(); // just in case it is playing
	} // end ResetAnimation
} // end AnimationAction
