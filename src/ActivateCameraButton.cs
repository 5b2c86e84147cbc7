/*
 * Switches which cameras render when the button is applied. Every camera in deactivatingCameras is
 * disabled and every one in activatingCameras is enabled, either at once or after a 0.1 second
 * horizontal slide driven by LeanTween. Highlight and unhighlight also drive the optional
 * mainMenuButtonAnimation. The isTransit flag links ApplyAction to the transition coroutine, so a
 * second press during a slide starts nothing.
 */
using UnityEngine;
using System.Collections;

public class ActivateCameraButton : GUIButton
{
    public Camera[] activatingCameras;
    public Camera[] deactivatingCameras;
    public bool useTransitionL;
    public bool useTransitionR;
    private bool isTransit;
    public mainMenuButtonAnimation mainButtonAnimation;
    public AudioClip transitionSound;

    public override void SetHighlight()
    {
        base.SetHighlight();
        if (mainButtonAnimation != null)
        {
            mainButtonAnimation.animateActive();
        }
    }

    public override void SetUnhighlight()
    {
        base.SetUnhighlight();
        if (mainButtonAnimation != null)
        {
            mainButtonAnimation.animateDeactive();
        }
    }

	public override void ApplyAction()
	{
        base.ApplyAction();
        // Only the instant path below plays transitionSound; the sliding path does not play it.
        if (useTransitionL || useTransitionR)
        {
            if (!isTransit)
            {
                // Presses made while a slide is running are dropped, not queued.
                StartCoroutine(transition());
            }
        }
        else
        {
            AudioManager.PlaySound(transitionSound, transform.position);
            if (deactivatingCameras != null)
            {
                foreach (Camera check in deactivatingCameras)
                {
                    check.clearFlags = CameraClearFlags.Skybox;
                    check.enabled = false;
                }
            }

            if (activatingCameras != null)
            {
                foreach (Camera check in activatingCameras)
                {
                    check.clearFlags = CameraClearFlags.Skybox;
                    check.enabled = true;
                }
            }
        }
	}

    /// <summary>
    /// useTransitionL wins when both flags are set. With it, outgoing cameras slide to local x 25
    /// while incoming ones start at x -25, z -10 and slide to x 0. The other branch mirrors the
    /// signs.
    /// </summary>
    IEnumerator transition()
    {
        isTransit = true;
        if (useTransitionL)
        {
            if (deactivatingCameras != null)
            {
                foreach (Camera check in deactivatingCameras)
                {
                    check.clearFlags = CameraClearFlags.Skybox;
                    LeanTween.moveLocalX(check.gameObject, 25, 0.1f).setEase(LeanTweenType.easeInQuad);
                }
            }

            if (activatingCameras != null)
            {
                foreach (Camera check in activatingCameras)
                {
                    // Incoming cameras keep CameraClearFlags.Depth after the slide; only the
                    // instant path in ApplyAction sets Skybox on activated cameras.
                    check.clearFlags = CameraClearFlags.Depth;
                    check.gameObject.transform.localPosition = new Vector3(-25f, 0f, -10f);
                    LeanTween.moveLocalX(check.gameObject, 0, 0.1f).setEase(LeanTweenType.easeInQuad);
                }
            }
        }
        else
        {
            if (deactivatingCameras != null)
            {
                foreach (Camera check in deactivatingCameras)
                {
                    check.clearFlags = CameraClearFlags.Skybox;
                    LeanTween.moveLocalX(check.gameObject, -25, 0.1f).setEase(LeanTweenType.easeInQuad);
                }
            }

            if (activatingCameras != null)
            {
                foreach (Camera check in activatingCameras)
                {
                    check.clearFlags = CameraClearFlags.Depth;
                    check.gameObject.transform.localPosition = new Vector3(25f, 0f, -10f);
                    LeanTween.moveLocalX(check.gameObject, 0, 0.1f).setEase(LeanTweenType.easeInQuad);
                }
            }
        }
        // This wait matches the 0.1 second tweens, so cameras are enabled and disabled only once
        // they have reached their targets.
        yield return new WaitForSeconds(0.1f);
        if (deactivatingCameras != null)
        {
            foreach (Camera check in deactivatingCameras)
            {
                check.enabled = false;
            }
        }

        if (activatingCameras != null)
        {
            foreach (Camera check in activatingCameras)
            {
                check.enabled = true;
            }
        }
        // Clearing the flag last lets ApplyAction start a new slide only after the swap is
        // complete.
        isTransit = false;
    }
}
