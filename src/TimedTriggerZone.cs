/*
 * A trigger that fires itself after the player has stayed inside its collider for timeToShow
 * seconds, and fires hideTrigger when the player leaves after that. Start and DoReset restore the
 * full countdown; the enter and exit handlers start and stop counting, and Update counts down and
 * fires.
 */
using UnityEngine;

public class TimedTriggerZone : Trigger {
    private bool started = false;
    private bool show = false;
    private float timeLeft = 0;

    public Trigger hideTrigger;
    public float timeToShow = 20;

    void Start()
    {
        DoReset();
    }

    public override void DoReset()
    {
        base.DoReset();

        started = false;
        show = false;
        timeLeft = timeToShow;
    }

    void OnTriggerEnter(Collider other)
    {

        Player p = other.gameObject.GetComponent<Player>();

        if (!show && p != null)
        {
            started = true;
        }

    }

    void OnTriggerExit(Collider other)
    {
        Player p = other.gameObject.GetComponent<Player>();

        if (p != null)
        {
            if (show)
            {
                hideTrigger.Touch();
                started = false;
            }
            else
            {
                // Leaving early resets the countdown and stops counting
                // while outside.
                timeLeft = timeToShow;
                started = false;
            }
        }
    }

    public override void Update()
    {
        if (started && !show)
        {
            timeLeft -= Time.deltaTime;
        }

        // Once fired, show blocks further counting and firing until DoReset; a timeToShow of 0 or
        // less fires on the first Update without any entry.
        if (timeLeft <= 0 && !show)
        {
            Touch();
            show = true;
        }
    }
}
