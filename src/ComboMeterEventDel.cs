/*
 * Event signature that receives the ComboButton meter raising the event.
 */
using UnityEngine;

public delegate void ComboMeterEventDel(ComboButton meter);
