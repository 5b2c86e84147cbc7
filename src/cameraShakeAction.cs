/*
 * When triggered, asks the shared camera effects instance to shake the camera with the configured
 * force, rotation and duration.
 */
using UnityEngine;

public class cameraShakeAction : Action
{
    public Vector2 shakeForce;
    public float rotationForce;
    public float shakeTime;
    public override void TakeAction(Trigger t)
    {
        base.TakeAction(t);
        cameraEffectAdditions.Instance.shakeCamera(shakeForce,rotationForce,shakeTime);
    }
}
