/*
 * Touches delay seconds after the Countdown on the same GameObject reports its end.
 */
using UnityEngine;
using System.Collections;

public class TriggerByCountDownEnd : Trigger
{
    public float delay;

    // Use this for initialization
    void Start()
    {
        base.OnStart();
        gameObject.GetComponent<Countdown>().OnCountDownEnd += this.CountDownEndHandler;
    }

    public void CountDownEndHandler()
    {
        // Each end event starts its own delayed touch.
        StartCoroutine(DelayTouched());
    }


    IEnumerator DelayTouched()
    {
        yield return new WaitForSeconds(delay);
        Touch();
    }
}
