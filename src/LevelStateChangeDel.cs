/*
 * Event signature that receives the LevelState just entered.
 */
using UnityEngine;

public delegate void LevelStateChangeDel(LevelState newState);
