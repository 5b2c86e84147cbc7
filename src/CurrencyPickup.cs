/*
 * A pickup that credits its currency value to the player's total and to the level's coin tally
 * when collected, plus a comparer that orders such pickups by that value.
 */
using System.Collections.Generic;
using UnityEngine;

public class CurrencyPikcupComparer : IComparer<CurrencyPickup>
{
    public int Compare(CurrencyPickup x, CurrencyPickup y)
    {
        if (x == null || y == null)
            return 0;

        // The reversed comparison sorts the largest value first; a null on either side counts as
        // equal.
        if (x.currency < y.currency)
            return 1;
        else if (x.currency > y.currency)
            return -1;
        else
            return 0;
    }
}

public class CurrencyPickup : Pickup
{
    public int currency = 5;
    public override void Init()
    {
        base.Init();

        OnPickedUp += PickedUpHandler;
    }

    void PickedUpHandler()
    {
        Player.currency += currency;
        SaveManager.levelCoins += currency;
    }

}
