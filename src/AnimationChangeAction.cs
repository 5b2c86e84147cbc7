using UnityEngine;
using System.Collections;

/// <summary>
/// Like AnimationAction, but can play a named clip instead of the default one.
/// </summary>
public class AnimationChangeAction : Action
{
    Animation animation = null;
    public bool playAnimation = false;
    public bool stopAnimation = false;
    public bool resetAnimation = false;
    public string changeToAnim = string.Empty;
	
    void Awake( ) // if it is a child gameobject with an animation instead just change GetComponent to GetComponentInChildren
    {
        animation = GetComponent<Animation>( );
    } // end Awake

    public override void TakeAction(Trigger t)
    {
        base.TakeAction(t);
        if (animation != null) 
        {
            if (!animation.isPlaying && playAnimation) 
            {
				// An empty name falls back to the default clip; a name that matches no clip on the
				// component is passed through to Animation.Play as given.
				if (changeToAnim != string.Empty)
				{
				animation.Play (changeToAnim);
				}
				else
				{	
                animation.Play();
				}
            }
            else if (animation.isPlaying && stopAnimation) 
            {
                animation.Stop();
            }
			if (resetAnimation)
			{
				StartCoroutine( ResetAnimation( ) );
			} // end if
        }
        else {
            Debug.LogError("ERROR! - No animation component exist");
        }
    } // end TakeAction

	IEnumerator ResetAnimation( )
	{
		// The reset always replays the default clip, not changeToAnim.
		DoReset( );
		animation.Stop(); // just in case it is playing
		yield return new WaitForSeconds(0.1f);
		animation.Play( ); // play the animation
		yield return new WaitForSeconds(0.1f);
		animation.Stop(); // just in case it is playing
	} // end ResetAnimation
} // end AnimationChangeAction
