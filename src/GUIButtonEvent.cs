/*
 * Button event signature carrying which GUI button and its input state.
 */
using UnityEngine;

public delegate void GUIButtonEvent(GUIButtons button, GUIInputState state);
