using UnityEngine;

using TMPro;

/// <summary>
/// Shows a timed sprite or localized text announcement when the player's level crosses a configured
/// trigger.
/// </summary>
public class Announcer : MonoBehaviour, IResetable
{
    #region INSPECTOR_VARIABLES

    public tk2dSprite sprite;

    public TextMeshPro textMeshPro;
    public TextMeshPro textMeshProBG;

    public AnnouncerType type;

    public Announcement[] announcements;

    #endregion INSPECTOR_VARIABLES

    #region CLASS_VARIABLES

    /// <summary>
    /// How long an announcement has been active.
    /// </summary>
    protected float durationElapsed = 0;

    /// <summary>
    /// Whether or not the active announcement's sprite or text should be blinking.
    /// </summary>
    protected bool enableBlink = false;

    /// <summary>
    /// The currently active announcement, -1 if none.
    /// </summary>
    protected int activeAnnouncement = -1;

    /// <summary>
    /// All announcements played on a level last for 2 seconds.
    /// </summary>
    protected float displayDuration = 2f;

    /// <summary>
    /// The time after which the active announcement starts blinking.
    /// </summary>
    protected float blinkStartTime = 1f;

    /// <summary>
    /// How frequently announcements blink for.
    /// </summary>
    protected float blinkFreq = 0.1f;

    /// <summary>
    /// Timestamp of when the last blink occurred.
    /// </summary>
    protected float lastBlinkTime = -1f;

    /// <summary>
    /// The level of the last announcment.
    /// </summary>
    protected float lastAnnounceLevel = -1f;

    #endregion CLASS_VARIABLES

    #region INTERFACE_PROPERTIES

    public int resetPriority
    {
        get { return 0; }
    }

    #endregion INTERFACE_PROPERTIES

    #region INTERFACE_VARIABLES

    public event ResetEventDel OnReset;

    #endregion INTERFACE_VARIABLES

    #region UNITY_FUNCTIONS

    /// <summary>
    /// Use this for initialization.
    /// </summary>
    public void Awake()
    {
        // deactivate the sprites and stuff
        sprite.gameObject.SetActive(false);
        textMeshPro.gameObject.SetActive(false);

        lastAnnounceLevel = -1;
        durationElapsed = 0;
        enableBlink = false;
    }

    /// <summary>
    /// Subscribe to the player's update announcements event.
    /// </summary>
    public void Start()
    {
        // Player.instance must exist by Start; the handler is never removed.
        Player.instance.UpdateAnnouncements += CheckAnnouncements;
    }

    /// <summary>
    /// Update is called once per frame.
    /// </summary>
    public void Update()
    {
        // Each announcement lasts displayDuration (2 s) and starts blinking after blinkStartTime
        // (1 s), toggling every 0.1 s.
        if (activeAnnouncement >= 0 && durationElapsed < displayDuration)
        {
            if (enableBlink)
            {
                if (lastBlinkTime < 0f || Time.time - lastBlinkTime >= blinkFreq)
                {
                    // English uses sprite art; other languages use localized text, so blinking
                    // toggles whichever one is shown.
                    if (I2.Loc.LocalizationManager.CurrentLanguage == "English")
                    {
                        sprite.gameObject.SetActive(!sprite.gameObject.activeSelf);
                    }
                    else
                    {
                        textMeshPro.gameObject.SetActive(!textMeshPro.gameObject.activeSelf);
                    }

                    lastBlinkTime = Time.time;
                }
            }

            if (durationElapsed >= blinkStartTime)
            {
                enableBlink = true;
            }

            durationElapsed += Time.deltaTime;
        }
        else
        {
            StopAnnouncement();
        }
    }

    #endregion UNITY_FUNCTIONS

    #region CLASS_FUNCTIONS

    /// <summary>
    /// Checks to see if we should play an announcement for the given level.
    /// </summary>
    public void CheckAnnouncements(int newLevel)
    {
        // reset on a new play/same play
        if (newLevel == -1)
        {
            Clear();
        }

        switch (type)
        {
            case AnnouncerType.comboHits:
                // Plays only the first threshold that newLevel has reached and the last
                // announcement had not yet reached. E.g. with triggers 5 and 10, lastAnnounceLevel
                // 3 and newLevel 12, only index 0 plays, and lastAnnounceLevel becomes 12, which
                // also passes index 1.
                for (int i = 0; i < announcements.Length; ++i)
                {
                    if (newLevel >= announcements[i].triggerLevel &&
                           lastAnnounceLevel < announcements[i].triggerLevel)
                    {
                        PlayAnnouncement(i);
                        lastAnnounceLevel = newLevel;
                        break;
                    }
                }
                break;

            case AnnouncerType.multiplierType:
                for (int i = 0; i < announcements.Length; ++i)
                {
                    // Multiplier announcements need an exact match and do not update
                    // lastAnnounceLevel, so the same level plays again each time it is reported.
                    if (newLevel == announcements[i].triggerLevel)
                    {
                        PlayAnnouncement(i);
                        break;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Plays an announcement on the screen.
    /// </summary>
    /// <param name="index">The index of the announcement to play.</param>
    public bool PlayAnnouncement(int index)
    {
        // Returns false for a missing array or an index out of range and leaves the current
        // announcement as it is.
        if (announcements == null || index < 0 || index >= announcements.Length)
        {
            return false;
        }

        StopAnnouncement();
        activeAnnouncement = index;

        Announcement announcement = announcements[index];

        // display the sprite or text
        if (I2.Loc.LocalizationManager.CurrentLanguage == "English")
        {
            sprite.SetSprite(announcement.spriteName);
            sprite.gameObject.SetActive(true);
        }
        else
        {
            textMeshPro.text = I2.Loc.ScriptLocalization.Get(announcement.localizeName);
            // The background text is filled with the same string but is not activated or
            // deactivated here.
            textMeshProBG.text = I2.Loc.ScriptLocalization.Get(announcement.localizeName);
            textMeshPro.gameObject.SetActive(true);
        }

        // play the announcement sound
        AudioManager.PlaySound(announcement.soundClip, 2f, transform);

        // Cleared after StopAnnouncement so the new announcement gets its full duration and no
        // blinking.
        durationElapsed = 0;
        enableBlink = false;
        return true;
    }

    /// <summary>
    /// Stops the currently playing announcement.
    /// </summary>
    public void StopAnnouncement()
    {
        if (activeAnnouncement >= 0)
        {
            sprite.gameObject.SetActive(false);
            // textMeshProBG is not hidden here.
            textMeshPro.gameObject.SetActive(false);

            activeAnnouncement = -1;
            durationElapsed = 0;
            enableBlink = false;
        }
    }

    #endregion CLASS_FUNCTIONS

    #region INTERFACE_FUNCTIONS

    public void DoReset()
    {
        Clear();
    }

    public void Clear()
    {
        // clear the display
        StopAnnouncement();
        lastAnnounceLevel = -1f;
    }

    #endregion INTERFACE_FUNCTIONS

    #region NESTED_TYPES

    [System.Serializable]
    public class Announcement
    {
        public string localizeName;
        public string spriteName;
        public AudioClip soundClip;
        public int triggerLevel;
    }

    #endregion NESTED_TYPES
}
