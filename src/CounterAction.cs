/*
 * Reconfigures Counter components when triggered: the instigator's Counter if includeInstigator is
 * set, then every non-null entry of affectedCounters. Each setting applies only when its modify
 * flag is on, and both groups use the same order.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class CounterAction : Action
{
    public List<Counter> affectedCounters = new List<Counter>();
    public bool includeInstigator = false;
    public bool modifyIsActive = false;
    public bool activeState = true;
    /// <summary>
    /// resetCounter calls each counter's own DoReset and does not depend on the modify flags.
    /// </summary>
    public bool resetCounter = false;
    public bool modifyCount = false;
    public int countValue = 0;
    public bool modifyCountMin = false;
    public int countMinValue = 0;
    public bool modifyCountMax = false;
    public int countMaxValue = 100;
    public bool modifyCounterText = false;
    /// <summary>
    /// The same TextMeshPro is assigned to every affected counter when modifyCounterText is set, so
    /// they all point at one display.
    /// </summary>
    public TextMeshPro counterText;
    public bool modifyCounterTextPrefix = false;
    public string counterTextPrefix;
    public bool modifyIncrementValue = false;
    public int incrementValue = 1;
    public bool modifyDecrementValue = false;
    public int decrementValue = -1;
    /// <summary>
    /// Scratch reference to the instigator's Counter, refilled on each trigger.
    /// </summary>
    Counter instC;

    /// <summary>
    /// Logs an error for each null entry when the action starts.
    /// </summary>
    public override void OnStart()
    {
        base.OnStart();
        foreach(Counter c in affectedCounters)
        {
            if (c == null)
            { 
                Debug.LogError(this + " has a null affected counter");

                continue;
            }
        }
    }
    public override void TakeAction(Trigger t)
    {
        base.TakeAction(t);
        // Without a Counter on the instigator that group is skipped with no message.
        if (includeInstigator && instigator != null)
        {
            instC = instigator.GetComponent<Counter>();
            if (instC != null)
            {
                // DoReset runs before any setting, so whatever it restores is then overwritten by
                // the flagged values; count is written last, after the new limits and active state
                // are in place.
                if (resetCounter)
                {
                    instC.DoReset();
                }

                if (modifyCountMin)
                {
                    instC.countMin = countMinValue;
                }

                if (modifyCountMax)
                {
                    instC.countMax = countMaxValue;
                }

                if (modifyCounterText)
                {
                    instC.counterText = counterText;
                }

                if (modifyCounterTextPrefix)
                {
                    instC.counterTextPrefix = counterTextPrefix;
                }

                if (modifyIncrementValue)
                {
                    instC.incrementValue = incrementValue;
                }

                if (modifyDecrementValue)
                {
                    instC.decrementValue = decrementValue;
                }

                if (modifyIsActive)
                {
                    instC.isActive = activeState;
                }

                if (modifyCount)
                {
                    instC.count = countValue;
                }
            }
        }
        // Null entries are reported at start; here they are skipped.
        foreach (Counter c in affectedCounters)
        {
            if (c == null)
            {
                continue;
            }

            if (resetCounter)
            {
                c.DoReset();
            }

            if (modifyCountMin)
            {
                c.countMin = countMinValue;
            }

            if (modifyCountMax)
            {
                c.countMax = countMaxValue;
            }

            if (modifyCounterText)
            {
                c.counterText = counterText;
            }
            if (modifyCounterTextPrefix)
            {
                c.counterTextPrefix = counterTextPrefix;
            }

            if (modifyIncrementValue)
            {
                c.incrementValue = incrementValue;
            }

            if (modifyDecrementValue)
            {
                c.decrementValue = decrementValue;
            }

            if (modifyIsActive)
            {
                c.isActive = activeState;
            }

            if (modifyCount)
            {
                c.count = countValue;
            }
        }
    } // end TakeAction
}
