/*
 * On the first TakeAction only, plays the pickup particle effect. Later calls do nothing, and the
 * base TakeAction is not called.
 */
using UnityEngine;

public class makeItRainAnimations : Action {
    public ParticleSystem pickupEffect;
    private bool done = false;
    public override void TakeAction(Trigger t){
        if(!done){
            done = true;
            pickupEffect.Play();
        }
    }
}
