/*
 * Records, per KeyEnum value and for the mouse buttons, when a press or release was last seen,
 * from Keys queries made by CheckKeys each time it runs. Arrays are indexed by (int)key, so they
 * line up only if KeyEnum values run from 0 to count minus 1. Mouse times start at -1, meaning
 * none recorded yet.
 */
using UnityEngine;

/// <summary>
/// Press times for every KeyEnum value, indexed by enum value.
/// </summary>
public class KeyTimes
{
    public static float[] down = new float[System.Enum.GetValues(typeof(Keys.KeyEnum)).Length];
    public static float[] up = new float[down.Length];
    public static float[] lastDown = new float[down.Length];

    public static float mouseDownTime = -1;
    public static float mouseUpTime = -1;
    public static float lastMouseDownTime = -1;
    public static float lastMouseUpTime = -1;

    /// <summary>
    /// After this, each down time is later than its up time, which is still 0. As a result, a key's
    /// first down is not recorded until its first up has been.
    /// </summary>
    public static void InitializeKeys()
    {
        for (int index = 0; index < down.Length; ++index)
            down[index] = Time.time;
    }

    public static void CheckKeys()
    {
        if (Keys.KeyDown(Keys.KeyEnum.mouseLeft) || Keys.KeyDown(Keys.KeyEnum.mouseRight))
        {
            lastMouseDownTime = mouseDownTime;
            mouseDownTime = Time.time;
        }
        if (Keys.KeyUp(Keys.KeyEnum.mouseLeft) || Keys.KeyUp(Keys.KeyEnum.mouseRight))
        {
            lastMouseUpTime = mouseUpTime;
            mouseUpTime = Time.time;
        }
        for (int index = 0; index < down.Length; ++index)
        {
            Keys.KeyEnum key = (Keys.KeyEnum)index;
            if (Keys.KeyDown(key))
            {
                // A new down is stored only if the previous down is older than the last up, so
                // repeated down reports without a release in between keep the first time. The
                // replaced time moves to lastDown.
                if (down[index] < up[index])
                {
                    lastDown[index] = down[index];
                    down[index] = Time.time;
                }
            }
            else if (Keys.KeyUp(key))
                up[index] = Time.time;
        }
    }

    public static float GetDownTime(Keys.KeyEnum key)
    {
        return down[(int)key];
    }

    public static float GetUpTime(Keys.KeyEnum key)
    {
        return up[(int)key];
    }

    public static float GetLastDownTime(Keys.KeyEnum key)
    {
        return lastDown[(int)key];
    }
}
