/*
 * Event signature that receives the ComboCounter whose combo ended.
 */
using UnityEngine;

public delegate void ComboEndEventDel(ComboCounter sender);
