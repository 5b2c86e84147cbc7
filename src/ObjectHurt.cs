/*
 * Hazard that damages an actor only when its rigidbody is moving fast enough and toward the
 * contact; forceVector.x is the minimum speed, and 0 or less skips the direction test.
 */
using UnityEngine;

public class ObjectHurt : PhysicsHazard
{
    public override void OnStart()
    {
        base.OnStart();
    }

    public override bool ApplyHitTo(Actor a, HitFilter hf, Vector3 contactNormal, Vector3 contactPoint)
    {
        float x = hf.forceVector.x;
        // A dot of -0.25 or less means velocity points into the contact normal, roughly over 104
        // degrees from it.
        if (x <= 0f || Vector3.Dot(GetComponent<Rigidbody>().velocity.normalized, contactNormal) <= -0.25f)
        {
            if (GetComponent<Rigidbody>().velocity.magnitude >= x)
            {
                Debug.Log("Hit");
                return base.ApplyHitTo(a, hf, contactNormal, contactPoint);
            }
            return false;
        }
        return false;
    }
}
