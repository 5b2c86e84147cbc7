/*
 * Event signature that receives the PathNode touched or untouched.
 */
using UnityEngine;

public delegate void NodeTouchDelegate (PathNode node);
