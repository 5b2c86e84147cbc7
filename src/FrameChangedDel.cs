/*
 * Event signature that receives the new frame number as an int.
 */
using UnityEngine;

public delegate void FrameChangedDel(int frame);
