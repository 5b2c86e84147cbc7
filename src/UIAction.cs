/*
 * On each TakeAction, shows the OnUI objects after delayForOn seconds and hides the OffUI objects
 * after delayForOff seconds. The two coroutines run independently. If an object is in both arrays,
 * the one with the longer delay decides its final state.
 */
using UnityEngine;
using System.Collections;

public class UIAction : Action {
    public GameObject[] OnUI;
    public GameObject[] OffUI;
    public float delayForOn;
    public float delayForOff;
    public override void OnStart() {
        base.OnStart();
    }
    public override void TakeAction(Trigger t){
        base.TakeAction(t);
        // Each call starts new coroutines. Firing the action again before the delays pass queues
        // another show and hide.
        StartCoroutine(TurnOnUI(delayForOn));
        StartCoroutine(TurnOffUI(delayForOff));
    }
    
    public override void DoReset(){
        base.DoReset();
    }
    
    IEnumerator TurnOnUI(float delayForOn){
        yield return new WaitForSeconds(delayForOn);
        for(int i = 0; i < OnUI.Length; i++){
            OnUI[i].SetActive(true);
        }
    }
    IEnumerator TurnOffUI(float delayForOff){
        yield return new WaitForSeconds(delayForOff);
        for(int i = 0; i < OffUI.Length; i++){
            OffUI[i].SetActive(false);
        }
    }
}    
