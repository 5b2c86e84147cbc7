using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Handles breaking content and interaction with content that has been broken.
/// </summary>
public class BreakablePlatform : Actor, IResetable {

    #region Members

    /// <summary>
    /// The default isActive value
    /// </summary>
    protected bool _def_isActive = false;

    /// <summary>
    /// The priority value for resetting until this object.
    /// </summary>
    [SerializeField]
    protected int _resetPriority = 0;

    protected int _sheetIndex;
    protected int _spriteIndex;

    /// <summary>
    /// Whether or not this object is active.
    /// </summary>
    public bool isActive = true;
    public List<Trigger> disableTriggers = new List<Trigger>();
    public List<Trigger> layerChangeTriggers = new List<Trigger>();
    public string standardLayer;
    /// <summary>
    /// Despite the name, this holds a layer index from NameToLayer that is written straight to
    /// gameObject.layer. The layer names must exist.
    /// </summary>
    protected int standardLayerMask;
    public string inActiveLayer;
    protected int inActiveLayerMask;

    /// <summary>
    /// Time this platform will stick around before it starts to blink for timeToFade amount of time.
    /// </summary>
    public float timeToFade = 10f;

    /// <summary>
    /// The time to blink before this platform is deactivated.
    /// </summary>
    public float fadeTime = 1f;

    /// <summary>
    /// The time between blink interval when the platform is starting to fade.
    /// </summary>
	public float fadeFreq = .2f;

    protected Vector3 initPos;
    protected Vector3 initScale;
    protected Quaternion initRot;
    protected Transform initParent;

    /// <summary>
    /// The last time this platform blinked.
    /// </summary>
    protected float lastBlinkTime = -1;

    /// <summary>
    /// The time this object deactivated.
    /// </summary>
	protected float deActivateTime = -1;

    /// <summary>
    /// The number of seconds thus far this object has been fading.
    /// </summary>
	protected float fadeElapsed = -1;

    #endregion

    #region Events

    /// <summary>
    /// On resetting this object.
    /// </summary>
    public event ResetEventDel OnReset;

    /// <summary>
    /// When the object has been broken.
    /// </summary>
    public event BreakEventDel OnBreak;

    #endregion

    #region Properties

    /// <summary>
    /// Gets the reset priority of this object.
    /// </summary>
    public int resetPriority
    {
        get { return _resetPriority; }
    }

    /// <summary>
    /// Gets the sprite sheet index.
    /// </summary>
    public int sheetIndex
    {
        get { return _sheetIndex; }
    }

    public int spriteIndex
    {
        get { return _spriteIndex; }
    }

    #endregion

    #region Methods

    public override void OnStart()
    {
        base.OnStart();

        // Requires a SpriteComponent, whose sheet and sprite indices drive all visibility calls.
        SpriteComponent sprite = GetComponent<SpriteComponent>();
        _sheetIndex = sprite.sheetIndex;
        _spriteIndex = sprite.spriteIndex;

        //Get default is active
        _def_isActive = isActive;

        standardLayerMask = LayerMask.NameToLayer(standardLayer);
        inActiveLayerMask = LayerMask.NameToLayer(inActiveLayer);

        // Position and rotation are kept in world space and restored in world space after
        // reparenting in DoReset.
        initPos = transform.position;
        initScale = transform.localScale;
        initRot = transform.rotation;
        initParent = transform.parent;

        foreach (Trigger trigger in disableTriggers)
            trigger.OnTriggerTouchChange += DisableTriggerHandler;

        foreach (Trigger trigger in layerChangeTriggers)
            trigger.OnTriggerTouchChange += LayerChangeTriggerHandler;
    }


    /// <summary>
    /// On late start, activate the platform.
    /// </summary>
    public override void OnLateStart()
    {

        SetActive(true);

    }

    public override void Update()
    {

        //Once the platform has been deactivated long enough, start fading
        if (deActivateTime >= 0 && Time.time - deActivateTime >= timeToFade)
        {
            fadeElapsed = 0;
            // Clearing the countdown makes the fade start only once per DeActivate.
            deActivateTime = -1;
        }

        //If in fade mode
        if (fadeElapsed >= 0)
        {
            if (fadeElapsed <= fadeTime)
            {
                // A negative lastBlinkTime makes the first fade frame toggle immediately.
                if (lastBlinkTime < 0 || Time.time - lastBlinkTime >= fadeFreq)
                {
                    SpriteManager.SetSpriteActiveAndVisible(sheetIndex, spriteIndex, !SpriteManager.GetSpriteVisibility(sheetIndex, spriteIndex));
                    lastBlinkTime = Time.time;
                }
                fadeElapsed += Time.deltaTime;
            }
            else
            {
                SetActive(false);
                fadeElapsed = -1;
            }
        }
    }

    /// <summary>
    /// Activates/Deactivates this level object.
    /// </summary>
    /// <param name="val"></param>
    public void SetActive(bool val)
    {
        isActive = val;
        gameObject.SetActive(val);
        // The sprite is shown through SpriteManager, so its visibility is set along with the
        // GameObject.
        SpriteManager.SetSpriteActiveAndVisible(sheetIndex, spriteIndex, val);

        if (val)
        {
            // Reactivating cancels a pending countdown. fadeElapsed is left alone here and is
            // cleared by DoReset.
            lastBlinkTime = -1;
            deActivateTime = -1;
        }
    }

    public void DoReset()
    {
        SetActive(_def_isActive);
        fadeElapsed = -1;
        //Reset the layer
        gameObject.layer = standardLayerMask;
        //Reset position
        transform.parent = initParent;
        transform.position = initPos;
        transform.localScale = initScale;
        transform.rotation = initRot;

            if (OnReset != null)
        {
            OnReset();
        }
    }

    public virtual void DeActivate()
    {
        // isActive stays true until the fade ends, so further trigger enters call this again and
        // restart the countdown.
        gameObject.layer = inActiveLayerMask;
        deActivateTime = Time.time;

        if (OnBreak != null)
            OnBreak();
    }

    private void DisableTriggerHandler(Trigger t)
    {
        if (isActive && t.state == TriggerState.Enter)
        {
            gameObject.layer = inActiveLayerMask;
            DeActivate();
        }

    }

    private void LayerChangeTriggerHandler(Trigger t)
    {
        if (isActive && t.state == TriggerState.Enter)
        {
            // Only the layer changes here, and no fade countdown starts.
            gameObject.layer = inActiveLayerMask;
        }
    }

    #endregion
}
