/*
 * A Trigger that GUIManager sorts by focusOrder and tracks by uuid. It turns Unity's mouse
 * callbacks and outside button calls into OnMouseEvent and OnButtonEvent. Hovering moves focus
 * through GUIManager.SetFocus, and focus changes come back through the hasFocus setter and
 * OnFocusChange.
 */
using UnityEngine;

public class GUIComponent : Trigger
{
    /// <summary>
    /// Set by Init; GUIManager gives each component its index in the sorted list.
    /// </summary>
    protected int _uuid;
    /// <summary>
    /// Inspector-set sort key; lower values come first in focus order.
    /// </summary>
    [SerializeField]
    private int _focusOrder;
    private bool _hasFocus;

    public event FocusEventDel OnFocusChange;

    public event GUIMouseEvent OnMouseEvent;

    public event GUIButtonEvent OnButtonEvent;

    public int uuid
    {
        get { return _uuid; }
    }

    public int focusOrder
    {
        get { return _focusOrder; }
    }

    public bool hasFocus
    {
        get
        {
            return _hasFocus;
        }
        // Raises OnFocusChange on every set, even when the value is unchanged.
        set
        {
            _hasFocus = value;
            if (OnFocusChange != null)
            {
                OnFocusChange(value);
            }
        }
    }

    public virtual void Init(int id)
    {
        _uuid = id;
    }

    /// <summary>
    /// Keeps the Trigger's isActive in step with the GameObject.
    /// </summary>
    public virtual void SetActive(bool val)
    {
        this.gameObject.SetActive(val);
        isActive = val;
    }

    /// <summary>
    /// Focus moves before the event is raised, so handlers see the new focus.
    /// </summary>
    private void OnMouseEnter()
    {
        GUIManager.SetFocus(uuid);
        if (OnMouseEvent != null)
        {
            OnMouseEvent(GUIButtons.none, GUIInputState.enter, Input.mousePosition);
        }
    }

    private void OnMouseExit()
    {
        if (OnMouseEvent != null)
        {
            OnMouseEvent(GUIButtons.none, GUIInputState.exit, Input.mousePosition);
        }
    }

    private void OnMouseOver()
    {
        if (OnMouseEvent != null)
        {
            OnMouseEvent(GUIButtons.none, GUIInputState.over, Input.mousePosition);
        }
    }

    private void OnMouseDown()
    {
        if (OnMouseEvent != null)
        {
            GUIButtons button = GUIButtons.none;
            // Buttons are tested left, right, then middle; the first pressed this frame is
            // reported, or none if no button matches.
            if (Input.GetMouseButtonDown(0))
            {
                button = GUIButtons.mouseLeft;
            }
            else if (Input.GetMouseButtonDown(1))
            {
                button = GUIButtons.mouseRight;
            }
            else if (Input.GetMouseButtonDown(2))
            {
                button = GUIButtons.mouseMiddle;
            }
            OnMouseEvent(button, GUIInputState.down, Input.mousePosition);
        }
    }

    private void OnMouseUp()
    {
        if (OnMouseEvent != null)
        {
            GUIButtons button = GUIButtons.none;
            if (Input.GetMouseButtonUp(0))
            {
                button = GUIButtons.mouseLeft;
            }
            else if (Input.GetMouseButtonUp(1))
            {
                button = GUIButtons.mouseRight;
            }
            else if (Input.GetMouseButtonUp(2))
            {
                button = GUIButtons.mouseMiddle;
            }
            OnMouseEvent(button, GUIInputState.up, Input.mousePosition);
        }
    }

    /// <summary>
    /// Uses GetMouseButton, which is true while held, so every drag frame reports the held button
    /// as pressed.
    /// </summary>
    private void OnMouseDrag()
    {
        if (OnMouseEvent != null)
        {
            GUIButtons button = GUIButtons.none;
            if (Input.GetMouseButton(0))
            {
                button = GUIButtons.mouseLeft;
            }
            else if (Input.GetMouseButton(1))
            {
                button = GUIButtons.mouseRight;
            }
            else if (Input.GetMouseButton(2))
            {
                button = GUIButtons.mouseMiddle;
            }
            OnMouseEvent(button, GUIInputState.pressed, Input.mousePosition);
        }
    }

    /// <summary>
    /// Public entry point that forwards a button press to OnButtonEvent listeners.
    /// </summary>
    public void OnButtonDown(GUIButtons button)
    {
        if (OnButtonEvent != null)
        {
            OnButtonEvent(button, GUIInputState.down);
        }
    }

    public void OnButtonUp(GUIButtons button)
    {
        if (OnButtonEvent != null)
        {
            OnButtonEvent(button, GUIInputState.up);
        }
    }
}
