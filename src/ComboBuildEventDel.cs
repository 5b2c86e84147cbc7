/*
 * Event signature that receives an int while a combo builds.
 */
using UnityEngine;

public delegate void ComboBuildEventDel(int num);
