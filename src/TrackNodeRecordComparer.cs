/*
 * Orders node records by ascending estimated total cost, so a sort puts the cheapest record first.
 * A null on either side counts as equal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// TrackNodeRecord list object comparer.
/// </summary>
public class TrackNodeRecordComparer : IComparer<TrackNodeRecord> {
    public int Compare(TrackNodeRecord x, TrackNodeRecord y) {
        if (x == null || y == null) {
            return 0;
        }
        if (x.estimatedTotalCost > y.estimatedTotalCost) {
            return 1;
        }
        if (x.estimatedTotalCost < y.estimatedTotalCost) {
            return -1;
        }
        return 0;
    }
}
