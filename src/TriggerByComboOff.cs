/*
 * Subscribes to the player's combo end once the combo counter exists, then treats a combo that
 * ended unfinished as game over: it sets the level's game-over flag, zeroes the player's health
 * and lives, clears comboStarted and touches.
 */
using UnityEngine;

public class TriggerByComboOff : Trigger
{
    private bool added;
    public float delay;

    // Use this for initialization
    void Start()
    {
        base.OnStart();
    }

    public override void Update()
    {
        base.Update();

        // Polled every frame until the counter appears; added limits it to one subscription.
        if (Player.instance.comboCounter != null && !added)
        {
            Player.instance.comboCounter.OnComboEnd += ComboOff;
            added = true;
        }
    }

    public void ComboOff(ComboCounter sender)
    {
        Debug.Log("name : " + this.name);
        if (Player.instance.comboCounter.comboStarted == true && Player.instance.comboCounter.comboCompleted == false)
        {
            Level.instance.isGameoverByLive = true;
            Player.instance.health = 0;
            Player.instance.lives = 0;
            Player.instance.comboCounter.comboStarted = false;
            Touch();
        }


    }
}
