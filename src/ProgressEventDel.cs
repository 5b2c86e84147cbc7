/*
 * Event signature carrying a single float progress value.
 */
using UnityEngine;

public delegate void ProgressEventDel (float value);
