/*
 * Drives the player's charge visuals. While the player is in the charge state and its active
 * ability is a Charge, Update plays particle stages based on how long the charge has run, and
 * starts a coroutine that jolts the player sideways at shrinking intervals. When the state ends,
 * Update stops every effect and clears the stage flags. It plays the punch effect only if the
 * charge lasted at least one second.
 */
using UnityEngine;
using System.Collections;

public class ChargeEffect : MonoBehaviour {
    private Ability chargeAb;
    private bool isOn;
    private bool isLoaded;
    private float shakeAmount = .4f;
    private float shakeTime = .2f;
    private bool effect2;
    private bool effect3;

    public ParticleSystem charge1Effect, charge2Effect, charge3Effect;
    public ParticleSystem chargePunch, chargeIsCharged;

    /// <summary>
    /// Runs until isOn goes false or chargeAb is null, so leaving the charge state ends it. The
    /// interval falls linearly from 0.55s at the start to 0.10s at full duration, then holds at
    /// 0.05s. The jolt size falls from 0.25 to 0.10, then holds at 0.1. At half duration the
    /// interval is 0.55 - 0.5*0.45 = 0.325s and the size is 0.25 - 0.5*0.15 = 0.175.
    /// </summary>
    IEnumerator struggleShakes() {
        int shakeDir = 1;
        while (isOn && chargeAb != null) {
            //time
            if (Time.time - chargeAb.startTime <= chargeAb.duration)
                shakeTime = 0.55f - (Time.time - chargeAb.startTime) / (chargeAb.duration) * 0.45f;
            else shakeTime = .05f;
            //amount
            if (Time.time - chargeAb.startTime <= chargeAb.duration)
                shakeAmount = 0.25f - (Time.time - chargeAb.startTime) / (chargeAb.duration) * 0.15f;
            else shakeAmount = 0.1f;
            //shake
            LeanTween.moveLocalX(Player.instance.gameObject, shakeAmount * shakeDir, shakeTime)
                .setEase(LeanTweenType.punch);
            yield return new WaitForSeconds(shakeTime);
        }
    }

    void Update() {
        //detect state
        if (Player.instance.currentStateMask == (int)CharState.charge) {
            chargeAb = Player.instance.activeAbility as Charge;
            if (chargeAb != null) {
                // isOn makes the first stage and the shake coroutine start only once per charge,
                // not on every frame spent charging.
                if (!isOn) {
                    isOn = true;
                    charge1Effect.Play();
                    StartCoroutine(struggleShakes());
                }

                //change over time
                float time = Time.time - chargeAb.startTime;
                
                // Stage two replaces stage one at 1.25s and stage three replaces stage two at
                // 2.5s. The effect2 and effect3 flags keep each swap from replaying on later
                // frames.
                if (!effect2 && time >= 1.25f) {
                    charge1Effect.Stop();
                    charge2Effect.Play();
                    effect2 = true;
                }
                if (!effect3 && time >= 2.5f) {
                    charge2Effect.Stop();
                    charge3Effect.Play();
                    effect3 = true;
                }
                if (time >= 3.5f)
                    charge3Effect.Stop();
                // After one second the charge counts as loaded; the flag decides whether the punch
                // effect plays when the state ends.
                if (time >= 1f && !isLoaded) {
                    isLoaded = true;
                    chargeIsCharged.Play();
                }
            }
        }
        else if(isOn) {
            //stop
            chargeIsCharged.Stop();
            charge1Effect.Stop();
            charge2Effect.Stop();
            charge3Effect.Stop();
            isOn = false;
            effect2 = false;
            effect3 = false;
            shakeTime = .4f;
            shakeAmount = .2f;
            //run charge punch effect if charged
            if (isLoaded) {
                //play charge punch anim
                isLoaded = false;
                // Rotating 180 degrees about z mirrors the punch effect so it points the way the
                // player faces.
                if (Player.instance.facing == CharFacing.left)
                    chargePunch.transform.rotation = Quaternion.Euler(0, 0, 180);
                else chargePunch.transform.rotation = Quaternion.Euler(0, 0, 0);
                chargePunch.Play();
            }
        }
    }
}
