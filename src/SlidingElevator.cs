/*
 * A sliding door that parents touching objects so they ride along, and unparents them on exit.
 */
using UnityEngine;

public class SlidingElevator : SlidingDoor
{

    void OnCollisionEnter(Collision collision)
    {
        collision.transform.parent = transform;
    }

    void OnCollisionExit(Collision collision)
    {
        collision.transform.parent = null;
    }
}
