/*
 * Event signature taking no arguments and returning nothing, used when an animation ends.
 */
using UnityEngine;

public delegate void AnimationEndDel();
