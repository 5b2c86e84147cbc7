/*
 * Event signature that receives the TrackNode just reached.
 */
using UnityEngine;

public delegate void TrackNodeReachedDel (TrackNode node);
