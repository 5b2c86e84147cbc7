/*
 * Touches once when the player's combo level exactly equals numberOfCombo while active; DoReset
 * does not clear the triggered latch, so this object fires at most once.
 */
using UnityEngine;

public class TriggerByCombo : Trigger
{

    public int numberOfCombo;

    private bool triggered;
    // Use this for initialization
    void Start()
    {
        base.OnStart();

        triggered = false;

    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();

        if (Player.instance.comboCounter != null && triggered == false)
        {
            if (isActive && Player.instance.comboCounter.comboLevel == numberOfCombo)
            {
                Touch();
                triggered = true;
            }
        }
    }
}
