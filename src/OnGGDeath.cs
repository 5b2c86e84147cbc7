/*
 * A trigger whose IsDead touches it, so the boss death sequence can fire it like any other
 * trigger.
 */
using UnityEngine;

public class OnGGDeath : Trigger
{
    public void IsDead()
    {
        Touch();
    }
}
