/*
 * A pickup that heals the player and records a collected fruit and a grub count in the save data,
 * plus a comparer that sorts such pickups by health, largest first.
 */
using System.Collections.Generic;
using UnityEngine;

public class HealthPickupComparer : IComparer<HealthPickup>
{
    public int Compare(HealthPickup x, HealthPickup y)
    {
        if (x == null || y == null)
            return 0;

        if (x.health < y.health)
            return 1;
        else if (x.health > y.health)
            return -1;
        else
            return 0;
    }
}

public class HealthPickup : Pickup
{
    public int fruitNumber;
    public int health = 10;
    public override void Init()
    {
        base.Init();

        OnPickedUp += PickedUpHandler;
    }

    void PickedUpHandler()
    {
        // The default health of 10 restores 50.
        Player.instance.health += health * 5; // health pickup gives 5x its health value

        SaveManager.grub++;
        SaveManager.addFruits(fruitNumber);
    }

}
