/*
 * Event signature that receives the Trigger raising the event.
 */
using UnityEngine;

public delegate void TriggerEventDel (Trigger trigger);
