/*
 * Base menu button built on GUIComponent. It shows one of eight tk2d sprite frames, chosen by
 * input state (standard, over, down, up) and by toggleState, and runs ApplyAction when a
 * configured input arrives. OnStart must run first, since it resolves frame names to IDs, fetches
 * the sprite and subscribes the three event handlers. Mouse events drive the highlight visuals and
 * can trigger the action, while button events also need focus. An active button's ApplyAction ends
 * in OnSuperMenuBack, which returns to the CameraSubMenuButton or SelectionList that opened this
 * button's menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIButton : GUIComponent
{
#region Variables
    public string standardFrame;
    public string overFrame;
    public string downFrame;
    public string upFrame;

    public string standardFrameToggled;
    public string overFrameToggled;
    public string downFrameToggled;
    public string upFrameToggled;
    
    protected int standardFrameID;
    protected int overFrameID;
    protected int downFrameID;
    protected int upFrameID;

    protected int standardFrameToggledID;
    protected int overFrameToggledID;
    protected int downFrameToggledID;
    protected int upFrameToggledID;
    
    protected tk2dBaseSprite sprite;
    protected tk2dSpriteAnimator spriteAnimator;

    public bool isToggle;
    /// <summary>
    /// When true, the Toggled frame set is used. ApplyAction flips it only when isToggle is set.
    /// </summary>
    public bool toggleState;
    public bool startHidden;
    public bool punchOnHighlight;
    public bool ignoreSuperback;

    public AudioClip hoverSound;
    public AudioClip clickSound;

    public GameObject arrow;
    public GameObject pressTipSprite;

    public MenuSelection menuSelection;

    /// <summary>
    /// Set by OnSuperMenuStart; it stays null for buttons not started by a sub menu, and then
    /// OnSuperMenuBack does nothing.
    /// </summary>
    protected GUIButton superMenu;

    public bool punchOverlayAlpha;
    public tk2dSprite spriteForOverlayPunch;
    public float timeForFade = 0.23f;

    /// <summary>
    /// Recorded in OnStart so SetUnhighlight can undo the punch tween's offset.
    /// </summary>
    private Vector3 startLocalPos;

    /// <summary>
    /// Inputs that may trigger ApplyAction; the mouse handler also accepts MouseClick when it is
    /// not in this list.
    /// </summary>
    public List<GUIButtons> triggeringButtons = new List<GUIButtons>();
    /// <summary>
    /// Input states on which ApplyAction fires, checked after the input itself matches.
    /// </summary>
    public List<GUIInputState> triggeringEvents = new List<GUIInputState>();
#endregion Variables

#region Callbacks & HelperFunctions
    public void OnSuperMenuStart(GUIButton button)
    {
        // Restarting resolves the frame IDs again and resets the sprite before this button is tied
        // to its opener.
        OnStart();
        superMenu = button;
    }

    public void OnSuperMenuBack()
    {
        // Disabled buttons, and those with ignoreSuperback set, stay in their menu.
        if (!enabled || ignoreSuperback) return;

        if (superMenu != null)
        {
            if(superMenu is CameraSubMenuButton || superMenu is SelectionList)
            {
                if(superMenu is CameraSubMenuButton)
                {
                    (superMenu as CameraSubMenuButton).BackAction();
                }

                if(superMenu is SelectionList)
                {
                    (superMenu as SelectionList).BackAction();
                }

                // Clearing started makes both input handlers ignore this menu's events until it is
                // set again. menuSelection must be assigned for this line.
                menuSelection.started = false;
            }
        }
    }

    public override void OnStart()
    {
        base.OnStart();
        startLocalPos = transform.localPosition;
        // Each OnStart call adds the handlers again, so repeated starts can call ApplyAction
        // more than once per event.
        OnButtonEvent += ButtonEventHandler;
        OnMouseEvent += MouseEventHandler;
        OnFocusChange += FocusChangeHandler;
        sprite = GetComponent<tk2dBaseSprite>();
        spriteAnimator = this.GetComponent<tk2dSpriteAnimator>();

        if (pressTipSprite != null)
        {
            pressTipSprite.SetActive(false);
        }

        // Each name is looked up in the sprite's collection; the toggled names are resolved even
        // when isToggle is false.
        standardFrameID     = sprite.GetSpriteIdByName(standardFrame);
        overFrameID         = sprite.GetSpriteIdByName(overFrame);
        downFrameID         = sprite.GetSpriteIdByName(downFrame);
        upFrameID           = sprite.GetSpriteIdByName(upFrame);
        standardFrameToggledID      = sprite.GetSpriteIdByName(standardFrameToggled);
        overFrameToggledID          = sprite.GetSpriteIdByName(overFrameToggled);
        downFrameToggledID          = sprite.GetSpriteIdByName(downFrameToggled);
        upFrameToggledID            = sprite.GetSpriteIdByName(upFrameToggled);

        sprite.spriteId  = toggleState ? standardFrameToggledID :  standardFrameID;

        SetActive(!startHidden);
        
        if (arrow != null)
        {
            arrow.SetActive(false);
        }
    }

	public virtual void ApplyAction()
	{
        // An inactive button skips everything here, including the sound and the toggle.
        if (isActive)
        {
            Touch();
            if (isToggle)
            {
                toggleState = !toggleState;
            }
            AudioManager.PlaySound(this.clickSound, transform.position);
            OnSuperMenuBack();
        }
	}

	public virtual void SetClick()
	{
        sprite.spriteId = toggleState ? upFrameToggledID  : upFrameID;
	}

    /// <summary>
    /// Highlights without the hover sound: hoverSound is cleared for one call, so SetHighlight
    /// passes null to AudioManager.PlaySound, and then the clip is restored.
    /// </summary>
    public void SetFirstHighlight()
    {
        AudioClip hover = hoverSound;
        hoverSound = null;
        SetHighlight();
        hoverSound = hover;
    }

    public virtual void SetHighlight()
    {
        AudioManager.PlaySound(this.hoverSound, transform.position);
        if (punchOnHighlight)
        {
            // The punch ease shakes the button toward local position (0.4, 0, 0) over 0.25
            // seconds; SetUnhighlight cancels it and restores startLocalPos.
            LeanTween.moveLocal(gameObject, new Vector3(0.4f, 0f, 0f), 0.25f).setEase(LeanTweenType.punch);
        }
        if (punchOverlayAlpha)
        {
            // The overlay is made fully opaque and then faded to alpha 0 over timeForFade seconds,
            // 0.23 by default.
            spriteForOverlayPunch.color = new Color(1f, 1f, 1f, 1f);
            LeanTweenExtension.setSprite(LeanTween.alpha(spriteForOverlayPunch.gameObject, 0f, timeForFade), spriteForOverlayPunch);
        }


        // An animator, if present, provides the hover look; otherwise the over frame is shown. The
        // sprite is fetched again here because it is still null if OnStart has not run.
        if (spriteAnimator != null)
        {
            spriteAnimator.Play();
        }
        else
        {
            if (sprite == null)
            {
                sprite = GetComponent<tk2dSprite>();
            }

            sprite.spriteId = toggleState ? overFrameToggledID : overFrameID;
        }


        if (pressTipSprite != null)
        {
            pressTipSprite.SetActive(true);
        }
        if (arrow != null)
        {
            arrow.SetActive(true);
        }
    }

	public virtual void SetUnhighlight()
	{
        if (spriteAnimator != null)
        {
            // The hover animation is stopped before the standard frame is set, so it does not
            // overwrite that frame.
            spriteAnimator.StopAndResetFrame();
        }

        if (sprite == null)
        {
            sprite = GetComponent<tk2dSprite>();
        }

        sprite.spriteId = toggleState ? standardFrameToggledID : standardFrameID;

        if (pressTipSprite != null)
        {
            pressTipSprite.SetActive(false);
        }

        // Only punching buttons cancel tweens here; LeanTween.cancel stops every tween on this
        // object, not just the punch.
        if(punchOnHighlight)
        {
            LeanTween.cancel(gameObject);
            transform.localPosition = startLocalPos;
        }

        if (arrow != null)
        {
            arrow.SetActive(false);
        }
        

	}

    /// <summary>
    /// Mouse enter highlights this button and has its MenuSelection unhighlight the others, so only
    /// one looks selected.
    /// </summary>
    protected virtual void GUIInputStateEnter()
    {
        SetHighlight();

        if (menuSelection != null)
        {
            menuSelection.UnhighlightExceptForButton(this);
        }
    }

    protected virtual void GUIInputStateDown()
    {
        sprite.spriteId = toggleState ? downFrameToggledID : downFrameID;

        if (menuSelection != null)
        {
            menuSelection.UnhighlightExceptForButton(this);
        }
    }

    protected virtual void GUIInputStateUp()
    {
        SetClick();
        
        
    }

    protected virtual void GUIInputStateExit()
    {
        SetUnhighlight();
    }

    protected virtual void MouseEventHandler(GUIButtons button, GUIInputState state, Vector3 loc)
    {
        // Events are ignored while the object is inactive in the hierarchy, while its menu has not
        // started and while AutoFade is fading; menuSelection must be set.
        if (gameObject.activeInHierarchy && menuSelection.started && !AutoFade.Fading)
        {
            switch (state)
            {
            case GUIInputState.enter:
                GUIInputStateEnter();
                break;
            case GUIInputState.down:
                GUIInputStateDown();
                break;
            case GUIInputState.up:
                GUIInputStateUp();
                break;
            case GUIInputState.exit:
                GUIInputStateExit();
                break;
            }
            
            // Visual changes run on every mouse event, but the action runs only when both the
            // input and the state match, e.g. a MouseClick on up with up listed in
            // triggeringEvents.
            if (triggeringButtons.Contains(button) || button == GUIButtons.MouseClick)
            {
                if (triggeringEvents.Contains(state))
                {
                    ApplyAction();
                }
            }
        }
    }

    public override void DoReset()
    {
        base.DoReset();
        // A focused button keeps its over frame through a reset.
        if (!hasFocus)
        {
            sprite.spriteId = toggleState ? standardFrameToggledID : standardFrameID;
        }
    }

    /// <summary>
    /// Points all four untoggled frame names at one sprite, so the button shows that sprite in
    /// every state. The toggled IDs are resolved again from their unchanged names.
    /// </summary>
    public void changeSprite(string _spriteName)
    {
        if (sprite == null)
        {
            sprite = GetComponent<tk2dSprite>();
        }

        standardFrame = _spriteName;
        overFrame = _spriteName;
        downFrame = _spriteName;
        upFrame = _spriteName;

        standardFrameID     = sprite.GetSpriteIdByName(_spriteName);
        overFrameID         = sprite.GetSpriteIdByName(_spriteName);
        downFrameID         = sprite.GetSpriteIdByName(_spriteName);
        upFrameID           = sprite.GetSpriteIdByName(_spriteName);
        standardFrameToggledID      = sprite.GetSpriteIdByName(standardFrameToggled);
        overFrameToggledID          = sprite.GetSpriteIdByName(overFrameToggled);
        downFrameToggledID          = sprite.GetSpriteIdByName(downFrameToggled);
        upFrameToggledID            = sprite.GetSpriteIdByName(upFrameToggled);

        sprite.spriteId = toggleState ? standardFrameToggledID : standardFrameID;
    }

    protected void ButtonEventHandler(GUIButtons button, GUIInputState state)
    {
        // Unlike mouse input, button input needs focus and must appear in triggeringButtons; only
        // down and up change the frame.
        if (gameObject.activeInHierarchy && hasFocus && triggeringButtons.Contains(button) && menuSelection.started && !AutoFade.Fading)
        {
            switch(state)
            {
            case GUIInputState.down:
                sprite.spriteId = toggleState ? downFrameToggledID : downFrameID;
                break;
            case GUIInputState.up:
                sprite.spriteId = toggleState ? upFrameToggledID : upFrameID;
                break;
            }

            if(triggeringEvents.Contains(state))
            {
                ApplyAction();
            }
        }
    }

    /// <summary>
    /// Gaining focus shows the over frame and losing it shows the standard frame, each taken from
    /// the set that toggleState selects.
    /// </summary>
    protected virtual void FocusChangeHandler(bool val)
    {
        if (val)
        {
            sprite.spriteId = toggleState ? overFrameToggledID : overFrameID;
        }
        else
        {
            sprite.spriteId = toggleState ? standardFrameToggledID : standardFrameID;
        }
    }
#endregion Callbacks
}
