/*
 * Event signature taking no arguments and returning nothing, used by IResetable.OnReset.
 */
using UnityEngine;

public delegate void ResetEventDel();
