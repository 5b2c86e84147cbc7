/*
 * Event signature carrying a single bool for a focus change.
 */
using UnityEngine;

public delegate void FocusEventDel(bool val);
