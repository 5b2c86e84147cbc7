/*
 * Static input layer for the game. keyList maps each bindable KeyEnum to the Unity input names
 * bound to it. Every KeyPressed/KeyDown/KeyUp query first passes the CheckActive gate, then
 * CheckCustomKey ORs together the results of all of that key's bindings; the mouse keys read
 * Unity's mouse buttons directly instead. Axis queries add the stick and d-pad axes for the stored
 * controller type to ±1 terms taken from the move keys. Timing queries compare KeyTimes stamps
 * with Time.time, and the press-combo checks use a shared 0.4 s window.
 */
using UnityEngine;
using System.Collections.Generic;

public class Keys {
	
	//Define Keys that are bindable
	public enum KeyEnum
	{
		/// <summary>
		/// The int value of each member indexes the KeyTimes arrays, so inserting a member anywhere
		/// but the end shifts the index of every member after it.
		/// </summary>
		attack,
		smashAttack,
		moveLeft,
		moveRight,
		moveUp,
		moveDown,
		specialMove,
		swipeLeft,
		swipeRight,
		swipeUp,
		swipeDown,
		jump,
		block,
		taunt,
		action,
		start,
		back,
		mouseLeft,
		mouseRight,
		accept,
        dash,
		//ADD NEW KEYS HERE!
	};
	
	//Store bindings of all keys
	public static Dictionary<KeyEnum, List<string> > keyList = new Dictionary<KeyEnum, List<string> >();
	
	// remembers last user action in window
	public static bool lastUserAttackInWindow = false;
	
	// remembers last attack type action in window
	public static bool regAttackInWindow = false;
    public static bool smashAttackInWindow = false;
	
	// remembers last move action in window
	public static int moveDirectionInWindow = 0;
	
	// remembers last swipe action in window
	public static int swipeDirectionInWindow = 0;

    public static bool lastUserAttackWasLauncher = false;

    private const float movementAxisTol = 0.5f;
	
    protected static bool _active = true;

    public static bool active
    {
        get { return _active; }
        set { _active = value; }
    }

	public static bool paused = false;

    /// <summary>
    /// Returns true when the key must be ignored. That happens when input is globally off, when
    /// paused for attack, smashAttack, block and action, during a dialog pause for everything
    /// except accept and back, and for every key while the level countdown runs.
    /// </summary>
    private static bool CheckActive(KeyEnum key)
    {
		return !active || 
			(paused && (key == KeyEnum.attack || key == KeyEnum.smashAttack || key == KeyEnum.block || key == KeyEnum.action)) ||
			(Level.dialogPaused && !(key == KeyEnum.accept || key == KeyEnum.back)) ||
            (Level.instance != null && Level.instance.isCountDown)
		;
    }

	/// <summary>
	/// Each binding string is split on '_' and its second segment picks the read. "Axis" compares
	/// the named axis to ±0.6, using the negative side for moveDown and moveLeft. "Key" passes the
	/// third segment to the Input.GetKey family. Anything else is treated as a Unity button name. A
	/// binding with no '_' throws at the split.
	/// </summary>
	private static bool CheckCustomKey(KeyPressFilter.KeyState keyState, KeyEnum key) {

		bool returnValue = false;

        if (Keys.keyList.ContainsKey(key))
		{
            foreach (string ik in Keys.keyList[key]) {

                string inputType = ik.Split('_')[1];

                if (inputType == "Axis") {

                    bool b = key == KeyEnum.moveDown || key == KeyEnum.moveLeft ? (Input.GetAxis(ik) < -0.6f) : ( Input.GetAxis(ik) > 0.6f);

                    // For an axis binding, up means the axis is not past the threshold, so it
                    // stays true on every frame the stick rests, not only on the release frame.
                    // Results are ORed, so any single binding that matches makes the key report
                    // true.
                    returnValue |= keyState == KeyPressFilter.KeyState.up ? !b : b;

                } else if (inputType == "Key") {

                    string keyString = ik.Split('_')[2];

                    if (keyState == KeyPressFilter.KeyState.pressed) {
                        returnValue |= Input.GetKey(keyString); 
                    }
                    else if (keyState == KeyPressFilter.KeyState.down) {
					    returnValue |= Input.GetKeyDown(keyString);
				    }
				    else if (keyState == KeyPressFilter.KeyState.up) {
					    returnValue |= Input.GetKeyUp(keyString);
                    }

                } else {

                    if (keyState == KeyPressFilter.KeyState.pressed) {
                        returnValue |= Input.GetButton(ik); 
                    }
                    else if (keyState == KeyPressFilter.KeyState.down) {
					    returnValue |= Input.GetButtonDown(ik);
				    }
				    else if (keyState == KeyPressFilter.KeyState.up) {
					    returnValue |= Input.GetButtonUp(ik);
                    }
                }
            }
		}

		return returnValue;
	}
    /// <summary>
    /// Reads ControllerType from SteamPlayerPrefs, defaulting to "Xbox", and adds the left stick to
    /// the d-pad. That sum can reach ±2. XboxArcade pairs the Arcade vertical stick with the Xbox
    /// d-pad. An unrecognised type leaves both values at 0.
    /// </summary>
    private static float getAxisType(bool vertical, bool axisraw)
    {
        float horiz = 0;
	    float vert = 0;
        string con = SteamPlayerPrefs.GetString("ControllerType", "Xbox");
        if (!axisraw)
        {
            #region Not Raw Axis Input
            if (con == "Xbox")
            {
                horiz = Input.GetAxis("Xbox_Axis_LAHorizontal") + Input.GetAxis("Xbox_Axis_DPHorizontal");
                vert = Input.GetAxis("Xbox_Axis_LAVertical") + Input.GetAxis("Xbox_Axis_DPVertical");
            }
            else if (con == "PS4")
            {
                horiz = Input.GetAxis("PS4_Axis_LAHorizontal") + Input.GetAxis("PS4_Axis_DPHorizontal");
                vert = Input.GetAxis("PS4_Axis_LAVertical") + Input.GetAxis("PS4_Axis_DPVertical");
            }
            else if (con == "XboxArcade")
            {
                horiz = Input.GetAxis("Xbox_Axis_LAHorizontal") + Input.GetAxis("Xbox_Axis_DPHorizontal");
                vert = Input.GetAxis("Arcade_Axis_LAVertical") + Input.GetAxis("Xbox_Axis_DPVertical");
            }
            #endregion
        }
        else
        {
            #region Raw Axis Input
            if (con == "Xbox")
            {
                horiz = Input.GetAxisRaw("Xbox_Axis_LAHorizontal") + Input.GetAxisRaw("Xbox_Axis_DPHorizontal");
                vert = Input.GetAxisRaw("Xbox_Axis_LAVertical") + Input.GetAxisRaw("Xbox_Axis_DPVertical");
            }
            else if (con == "PS4")
            {
                horiz = Input.GetAxisRaw("PS4_Axis_LAHorizontal") + Input.GetAxisRaw("PS4_Axis_DPHorizontal");
                vert = Input.GetAxisRaw("PS4_Axis_LAVertical") + Input.GetAxisRaw("PS4_Axis_DPVertical");
            }
            else if (con == "XboxArcade")
            {
                horiz = Input.GetAxisRaw("Xbox_Axis_LAHorizontal") + Input.GetAxisRaw("Xbox_Axis_DPHorizontal");
                vert = Input.GetAxisRaw("Arcade_Axis_LAVertical") + Input.GetAxisRaw("Xbox_Axis_DPVertical");
            }
            #endregion
        }

        return vertical ? vert : horiz;
    }

	//Return -1, 0, 1 I.E. old GetAxis style api
	public static float GetAxis(string virtualKey) {
	
		// The controller part is not passed through CheckActive, so it is still read while input
		// is blocked; only the key terms fall to 0. KeyDown adds ±1 only on the frame the key goes
		// down. For example, a stick at 0.8 plus a fresh moveUp press gives 1.8.
		if (virtualKey == "Vertical") {
			return 
				getAxisType(true,false)
				+ (KeyDown(KeyEnum.moveDown) ? -1 : 0)
				+ (KeyDown(KeyEnum.moveUp) ? 1 : 0);
		}
		else if (virtualKey == "Horizontal") {
			return 
				getAxisType(false,false)
				+ (KeyDown(KeyEnum.moveLeft) ? -1 : 0)
				+ (KeyDown(KeyEnum.moveRight) ? 1 : 0);
		}
		// Any name other than "Vertical" or "Horizontal" returns 0.
		return 0.0f;
	}
	
	/// <summary>
	/// Same as GetAxis, but the controller part uses unsmoothed raw axes.
	/// </summary>
	public static float GetAxisRaw(string virtualKey) {
		if (virtualKey == "Vertical") {
			return 
				getAxisType(true, true)
				+ (KeyDown(KeyEnum.moveDown) ? -1 : 0)
				+ (KeyDown(KeyEnum.moveUp) ? 1 : 0);
		}
		else if (virtualKey == "Horizontal") {
			return 
				getAxisType(false,true)
				+ (KeyDown(KeyEnum.moveLeft) ? -1 : 0)
				+ (KeyDown(KeyEnum.moveRight) ? 1 : 0);
		}
		return 0.0f;
	}
	
	/// <summary>
	/// Uses KeyPressed, so a held move key keeps adding its ±1 on every frame rather than only on
	/// the press frame.
	/// </summary>
	public static float GetAxisPressed(string virtualKey) {
		if(virtualKey == "Vertical") {
			return
				getAxisType(true,false)
				+ (KeyPressed(KeyEnum.moveDown) ? -1 : 0)
				+ (KeyPressed(KeyEnum.moveUp) ? 1 : 0);
		}
		else if (virtualKey == "Horizontal") {
			return 
				getAxisType(false,false)
				+ (KeyPressed(KeyEnum.moveLeft) ? -1 : 0)
				+ (KeyPressed(KeyEnum.moveRight) ? 1 : 0);
		}
		return 0.0f;
	}
	
	/// <summary>
	/// For the mouse keys the switch returns Unity's button state directly (0 left, 1 right), and
	/// the binding result is dropped.
	/// </summary>
	public static bool KeyPressed(KeyEnum key) {

		if(CheckActive(key)) { return false; }

		bool returnValue = false;

		returnValue |= Keys.CheckCustomKey(KeyPressFilter.KeyState.pressed, key);

        switch (key) 
		{
			// game keys
			case KeyEnum.mouseLeft:
                return Input.GetMouseButton(0);
				
			case KeyEnum.mouseRight:
                return Input.GetMouseButton(1);

		}

		return returnValue;
	}
	/// <summary>
	/// Same flow as KeyPressed, but reports only the release frame.
	/// </summary>
	public static bool KeyUp(KeyEnum key) {
        if (CheckActive(key)) { return false; }

		bool returnValue = false;

		returnValue |= Keys.CheckCustomKey(KeyPressFilter.KeyState.up, key);

        switch (key) 
		{	
			// game keys
			case KeyEnum.mouseLeft:
                return Input.GetMouseButtonUp(0);
				
			case KeyEnum.mouseRight:
                return Input.GetMouseButtonUp(1);
        }

		return returnValue;
	}
	/// <summary>
	/// Same flow as KeyPressed, but reports only the press frame.
	/// </summary>
	public static bool KeyDown(KeyEnum key) {

        if (CheckActive(key)) { return false; }

		bool returnValue = false;

		returnValue |= Keys.CheckCustomKey(KeyPressFilter.KeyState.down, key);

        switch (key) 
		{
			// game keys
			case KeyEnum.mouseLeft:
                return Input.GetMouseButtonDown(0);
			case KeyEnum.mouseRight:
                return Input.GetMouseButtonDown(1);
        }

		return returnValue;
	}

	/// <summary>
	/// Shared 0.4 second window used by all the double and special press checks.
	/// </summary>
	private static float doubleTime = 400f / 1000f;
	/// <summary>
	/// Repeats only part of the CheckActive gate here; the KeyDown call then applies the full gate.
	/// It is true on a press frame when the previous press came at most 0.4 s earlier.
	/// </summary>
	public static bool KeyDoublePress (KeyEnum key) {
		if (!active) return false;
		if (paused && (key == KeyEnum.attack || key == KeyEnum.smashAttack || key == KeyEnum.block || key == KeyEnum.action))
			return false;
		// KeyTimes arrays are indexed by the enum's int value. A double press means the gap between
		// the two recorded down times is at most 0.4 s.
		if (KeyDown(key) && (KeyTimes.down[(int)key] - KeyTimes.lastDown[(int)key]) <= doubleTime)
			return true;

		return false;
	}
	
	/// <summary>
	/// True on the frame specialMove goes down if key's latest press is at most 0.4 s older. For
	/// example, key at 10.0 and specialMove at 10.3 give 0.3, so it returns true.
	/// </summary>
	public static bool KeySpecialPress (KeyEnum key) {
		if (!active) return false;
		if (paused && (key == KeyEnum.attack || key == KeyEnum.smashAttack))
			return false;
		if (KeyDown(KeyEnum.specialMove) && KeyTimes.GetDownTime(KeyEnum.specialMove) - KeyTimes.GetDownTime(key) <= doubleTime)
			return true;
		return false;
	}
	/// <summary>
	/// Adds one condition to KeySpecialPress: key's last two presses must also be at most 0.4 s
	/// apart.
	/// </summary>
	public static bool KeySpecialDoublePress (KeyEnum key) {
		if (!active) return false;
		if (paused && (key == KeyEnum.attack || key == KeyEnum.smashAttack))
			return false;
		if (KeyDown(KeyEnum.specialMove) && KeyTimes.GetDownTime(KeyEnum.specialMove) - KeyTimes.GetDownTime(key) <= doubleTime && KeyTimes.GetDownTime(key) - KeyTimes.GetLastDownTime(key) <= doubleTime) 
			return true;
		return false;
	}
	/// <summary>
	/// Needs key, then key2, then specialMove in that order. key2 may not come before key, and each
	/// gap must be at most 0.4 s. For example, key at 5.0, key2 at 5.2 and specialMove at 5.5 give
	/// gaps of 0.2 and 0.3, so it returns true.
	/// </summary>
	public static bool KeySpecialPress (KeyEnum key, KeyEnum key2) {
		if (!active) return false;
		if (paused && (key == KeyEnum.attack || key == KeyEnum.smashAttack))
			return false;
		if (KeyDown(KeyEnum.specialMove) && KeyTimes.GetDownTime(KeyEnum.specialMove) - KeyTimes.GetDownTime(key2) <= doubleTime && KeyTimes.GetDownTime(key2) - KeyTimes.GetDownTime(key) <= doubleTime && KeyTimes.GetDownTime(key2) - KeyTimes.GetDownTime(key) >= 0)
			return true;
		return false;
	}
	
	/// <summary>
	/// True while the key is held and its last release is later than its previous press, meaning it
	/// was let go and pressed again.
	/// </summary>
	public static bool KeyRePress (KeyEnum key) {
		if (!active) return false;
		if (paused && (key == KeyEnum.attack || key == KeyEnum.smashAttack || key == KeyEnum.block || key == KeyEnum.action))
			return false;
		if (Level.dialogPaused && key != KeyEnum.jump)
			return false;
		if (Level.instance != null && Level.instance.isCountDown)
			return false;
		if (!KeyPressed(key))
			return false;
		if (KeyTimes.up[(int)key] > KeyTimes.lastDown[(int)key])
			return true;
		return false;
	}
	
	/// <summary>
	/// Checks only the global active flag, not pause or dialog state. It is true when the latest
	/// press is at most t seconds old.
	/// </summary>
	public static bool KeyDownInTime (KeyEnum key, float t) {
		if (!active) return false;
		float stamp = KeyTimes.GetDownTime(key);
		return Time.time - stamp <= t;
	}
	/// <summary>
	/// A negative stamp is taken to mean never pressed and returns false.
	/// </summary>
	public static bool KeyDownPastTime (KeyEnum key, float t) {
		if (!active) return false;
		float stamp = KeyTimes.GetDownTime(key);
		if (stamp < 0)
			return false;
		return Time.time - stamp >= t;
	}
	/// <summary>
	/// Both bounds are exclusive.
	/// </summary>
	public static bool KeyDownInTimeRange (KeyEnum key, float lowT, float highT) {
		if (!active) return false;
		float stamp = KeyTimes.GetDownTime(key);
		if (stamp < 0)
			return false;
		float diffTime = Time.time - stamp;
		return diffTime > lowT && diffTime < highT;
	}
	
	/// <summary>
	/// Same checks as the down versions, but they read the release stamp.
	/// </summary>
	public static bool KeyUpInTime (KeyEnum key, float t) {
		if (!active) return false;
		float stamp = KeyTimes.GetUpTime(key);
		if (stamp < 0)
			return false;
		return Time.time - stamp <= t;
	}
	public static bool KeyUpPastTime (KeyEnum key, float t) {
		if (!active) return false;
		float stamp = KeyTimes.GetUpTime(key);
		if (stamp < 0)
			return false;
		return Time.time - stamp >= t;
	}
	public static bool KeyUpInTimeRange (KeyEnum key, float lowT, float highT) {
		if (!active) return false;
		float stamp = KeyTimes.GetUpTime(key);
		if (stamp < 0) return false;
		float diffTime = Time.time - stamp;
		return diffTime > lowT && diffTime < highT;
	}
	
	/// <summary>
	/// Values are distinct powers of two, so directions can be combined as bit flags.
	/// </summary>
	public enum InputDir
	{
		none = 0,
		right = 1,
		left = 2, 
		up = 4,
		down = 8,
	};
}
