/*
 * Serializable test of one input condition, chosen by pressType and answered by the matching Keys
 * query, so other components can configure a trigger in data.
 */
using UnityEngine;

[System.Serializable]
public class KeyPressFilter 
{
	public enum KeyState
	{
		down,
		pressed,
		up,
        doublePressed,
        combination
	}

	public KeyState pressType;
	public Keys.KeyEnum key;
    public Keys.KeyEnum key2;


    public bool IsValid()
    {

        bool isValid = false;
        switch(pressType)
        {
            case KeyState.down:
                isValid = Keys.KeyDown(key);
                break;
            case KeyState.pressed:
                isValid = Keys.KeyPressed(key);
                break;
            case KeyState.up:
                isValid = Keys.KeyUp(key);
                break;
            case KeyState.doublePressed:
                isValid = Keys.KeyDoublePress(key);
                break;
            // Passes only when key satisfies KeyPressed and key2 satisfies KeyDown in the same
            // call; key2 is read in no other case.
            case KeyState.combination:
                isValid = Keys.KeyPressed(key);
                isValid = isValid && Keys.KeyDown(key2);
                break;
        }
    return isValid;
    }
}
