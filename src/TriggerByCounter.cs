/*
 * Touches the active trigger while a linked counter is inside countRange and untouches a touching
 * trigger when a counter leaves it; the changing counter becomes the instigator.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerByCounter : Trigger
{
    public List<Counter> triggeringCounters = new List<Counter>();
    /// <summary>
    /// Inclusive bounds: with 0 and 100, counts 0 and 100 both touch.
    /// </summary>
    public int[] countRange = new int[] { 0, 100 };
    public bool setDirModFromCount;
    public Vector3 dirModTickPerCount = Vector3.zero;

    public override void OnStart()
    {
        base.OnStart();
        foreach (Counter cntr in triggeringCounters)
        {
            if (cntr == null)
            {
                Debug.LogError(this + " has a null trigger counter");
            }
            else
            {
                cntr.OnCountChange += CountChangeHandler;
            }
        }
    }

    private void CountChangeHandler(Counter counter)
    {
        if (isActive && counter.count >= countRange[0] && counter.count <= countRange[1])
        {
            _instigator = counter.gameObject;
            if (setDirModFromCount)
            {
                // Example: tick (0, 1, 0) and count 3 give dirMod (0, 3, 0).
                dirMod = dirModTickPerCount * counter.count;
            }
            // Every in-range change calls Touch again, which the base limits may drop.
            Touch();
        }
        else if (isActive && state == TriggerState.touching)
        {
            if (counter.count < countRange[0] || counter.count > countRange[1])
            {
                _instigator = counter.gameObject;
                UnTouch();
            }
        }
    }
}
