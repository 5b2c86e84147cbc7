/*
 * Counts how many listed combo buttons have their meter inside triggeringMeterRange, touches once
 * enough of them do and untouches when the count falls back, unless doNotUntrigger is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerByComboButton : Trigger
{

    public List<ComboButton> triggeringComboButtons = new List<ComboButton>();
    public int numComboButtonsRequired;
    public bool doNotUntrigger = false;
    /// <summary>
    /// Index 0 is the lower bound and index 1 the upper, both inclusive; a negative bound is open.
    /// Example [0.5, -1]: 0.7 counts and 0.3 does not.
    /// </summary>
    public float[] triggeringMeterRange = new float[2];
    protected Dictionary<ComboButton, bool> comboButtonsTriggered = new Dictionary<ComboButton, bool>();

    private int count = 0;

    public override void OnStart()
    {
        base.OnStart();
        foreach (ComboButton cb in triggeringComboButtons)
        {
            cb.OnMeterValueChange += this.ComboButtonMeterChangeHandler;
            // A button listed twice makes Dictionary.Add throw.
            comboButtonsTriggered.Add(cb, false);
        }
    }

    private void ComboButtonMeterChangeHandler(ComboButton cb)
    {
        if ((triggeringMeterRange[0] < 0 || cb.meterValue >= triggeringMeterRange[0]) &&
            (triggeringMeterRange[1] < 0 || cb.meterValue <= triggeringMeterRange[1]))
        {
            comboButtonsTriggered[cb] = true;
        }
        else
        {
            comboButtonsTriggered[cb] = false;
        }

        count = 0;
        foreach (ComboButton xcb in triggeringComboButtons)
        {
            if (comboButtonsTriggered[xcb])
            {
                count++;
            }
        }
        // The state checks make this act on edges only; a trigger still in touch this frame is
        // neither touched nor untouched again.
        if (count >= numComboButtonsRequired && this.state == TriggerState.notTouching)
        {
            Touch();
        }
        else if (count < numComboButtonsRequired && this.state == TriggerState.touching && !doNotUntrigger)
        {
            UnTouch();
        }
    }

    public override void DoReset()
    {
        base.DoReset();
        foreach (ComboButton cb in triggeringComboButtons)
        {
            comboButtonsTriggered[cb] = false;
        }
    }
}
