/*
 * Event signature taking no arguments and returning nothing, for sprite modifier events.
 */
using UnityEngine;

public delegate void SpriteModifierEventDel();
