/*
 * Event signature that receives the IDamageable whose health changed.
 */
using UnityEngine;

public delegate void HealthChangedEventDel(IDamageable obj);
