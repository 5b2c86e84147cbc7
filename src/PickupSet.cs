/*
 * Inspector-editable settings for one pickup type: its prefab, name, includePrefab flag and
 * maxAmount.
 */
using System;
using UnityEngine;

[Serializable]
public class PickupSet
{
    public Pickup prefab;
    public bool includePrefab;
    public string name;
    public int maxAmount;
}
