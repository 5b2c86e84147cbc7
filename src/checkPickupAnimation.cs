/*
 * Runs a pickup animation only once: the first TakeAction starts the coroutine, and later calls do
 * nothing. It also does not call the base TakeAction.
 */
using UnityEngine;
using System.Collections;

public class checkPickupAnimation : Action {
    public tk2dSprite checkSprite;
    private bool done = false;
    public ParticleSystem hitEffectPart;
    public ParticleSystem explosionEffect;
    public AudioClip swooshSound;
    public AudioClip hitSound;
    public override void TakeAction(Trigger t){
        if(!done){
            done = true;
            StartCoroutine(anim());
        }
        
    }
    
    /// <summary>
    /// Plays the explosion and swoosh, then gives a small shake. The sprite flies to a random spot
    /// in front of the camera, rises for 0.2 s and drops for 0.3 s. On landing there is a strong
    /// shake, a hit effect and a sound. The sprite then falls away for 1 s and its renderer is
    /// turned off.
    /// </summary>
    IEnumerator anim(){
        explosionEffect.Play();
        AudioManager.PlaySound(swooshSound,this.transform.position);
        cameraEffectAdditions.Instance.shakeCamera(0.3f);
        // Once parented to the main camera, the local tween targets below are relative to the
        // camera, so the sprite follows the view.
        checkSprite.transform.parent = Camera.main.transform;
        Vector3 pos = new Vector3(Random.Range(-2.8f,2.8f),Random.Range(1.0f,1.6f),4.67f);
        LeanTween.moveLocalX(checkSprite.gameObject,pos.x,0.5f);
        LeanTween.moveLocalZ(checkSprite.gameObject,pos.z,0.5f);
        // The target Z angle is between 320 and 400 degrees.
        LeanTween.rotateZ(checkSprite.gameObject,Random.Range(360f-40f,360+40),0.5f);
        LeanTween.moveLocalY(checkSprite.gameObject,pos.y,0.2f).setEase(LeanTweenType.easeOutCubic);
        // Each wait matches the length of the tween before it, so the vertical moves run one after
        // another.
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocalY(checkSprite.gameObject,Random.Range(-0.5f,-1.6f),0.3f).setEase(LeanTweenType.easeInCubic);
        yield return new WaitForSeconds(0.3f);
        cameraEffectAdditions.Instance.shakeCamera(1f);
        // The hit effect is reparented to the camera so it plays where the sprite lands in view.
        hitEffectPart.transform.parent = Camera.main.transform;
        hitEffectPart.Play();
        AudioManager.PlaySound(hitSound,this.transform.position);
        yield return new WaitForSeconds(0.3f);
        LeanTween.moveLocalY(checkSprite.gameObject,-10f,1.0f).setEase(LeanTweenType.easeInExpo);
        yield return new WaitForSeconds(1f);
        checkSprite.CachedRenderer.enabled = false;
    }
}
