/*
 * Counts the level's elapsed time on a text display and turns time left over into coin pickups.
 * Update advances and shows the clock while the level timer runs and no special pause holds, and
 * copies whole seconds to SaveManager.timeLeft. Once activatingTrigger is touched, OnTriggerTouch
 * spreads a coin count over coinDrops and Update keeps spawning from active spawners every frame.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class TimerText : MonoBehaviour, IResetable
{
    public static TimerText instance;

    private TextMeshPro timeText;
    private float time = 0;
    private bool checkTriggered = false;

    public Trigger activatingTrigger;

    public Transform pickSpawnPosition;

    public List<PickupSpawn> coinDrops;
    public bool subtractTime = false;
    public float amountToSubtract = 0.0f;


    #region IResetable

    public event ResetEventDel OnReset;

    public int resetPriority
    {
        get { return 0; }
    }

    #endregion

    void Start()
    {
        timeText = GetComponent<TextMeshPro>();

        instance = this;

        time = 0;

        foreach (PickupSpawn ps in coinDrops)
        {
            ps.actionTransform = pickSpawnPosition;
            ps.Reset();
        }

        if (activatingTrigger != null)
        {
            activatingTrigger.OnTriggerTouchChange += new TriggerEventDel(OnTriggerTouch);
        }

    }

    public void DoReset()
    {
        // Elapsed time is cleared only when Level reports a game over by lives.
        if (Level.instance.isGameoverByLive)
            time = 0;


        foreach (PickupSpawn ps in coinDrops)
        {
            ps.Reset();
        }
    }

    void OnTriggerTouch(Trigger t)
    {

        if (t.state == TriggerState.touch)
        {
            checkTriggered = true;
            int timeBonus = coinDrops.Count * 10;
            int timeLeft = Level.levelTime - (int)time;
            // This reduces to 10 per spawner minus elapsed seconds: 3 spawners and 25 seconds give
            // 30 - 25 = 5, all from the first spawner.
            int actualTimeLeft = (timeBonus + timeLeft) - Level.levelTime;

            // A negative count still grants one coin from the first spawner.
            if (actualTimeLeft < 0)
            {
                coinDrops[0].isActive = true;
                coinDrops[0].numToSpawn = 1;
                coinDrops[0].Reset();
            }

            for (int i = 0; i < coinDrops.Count; i++)
            {
                if (actualTimeLeft < 0)
                {
                    break;
                }

                coinDrops[i].isActive = true;
                // Each spawner takes up to 10: a count of 23 gives 10, 10 and 3.
                coinDrops[i].numToSpawn = actualTimeLeft > 10 ? 10 : actualTimeLeft;
                actualTimeLeft -= 10;
                coinDrops[i].Reset();
            }



        }

    }

    void Update()
    {
        if (!Level.instance.checkSpecialPaused() && Level.instance.timerStarted)
        {
            time += Time.deltaTime;
            int min = (int)(time / 60f);
            // Seconds are zero-padded, so 65.4 seconds shows as 1:05.
            string sec = ((int)(time - min * 60)).ToString();
            if (sec.Length == 1)
            {
                sec = "0" + sec;
            }

            timeText.text = min + ":" + sec;

            SaveManager.timeLeft = (int)time;
        }

        // A one-shot request: the amount comes off once and the flag clears.
        if (subtractTime)
        {
            time -= amountToSubtract;
            subtractTime = false;
        }



        if (checkTriggered)
        {
            foreach (PickupSpawn ps in coinDrops)
            {
                if (ps.isActive)
                {
                    // A negative numToSpawn keeps a spawner spawning every frame; otherwise it
                    // spawns while numLeft is positive, then goes inactive.
                    if (ps.numToSpawn < 0 || ps.numLeft > 0)
                    {
                        ps.SpawnPickup();
                    }
                    else
                    {
                        ps.isActive = false;
                    }
                }
            }



        }


    }

    public void OnGizmos()
    {

        // Display the coin spawn radius
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(pickSpawnPosition.position, coinDrops[0].spawnRadius);
    }


}
