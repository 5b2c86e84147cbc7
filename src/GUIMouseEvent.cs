/*
 * Mouse event signature carrying button, input state and a Vector3 location.
 */
using UnityEngine;

public delegate void GUIMouseEvent(GUIButtons button, GUIInputState state, Vector3 loc);
