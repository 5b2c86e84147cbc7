/*
 * Serializable record pairing a brick GameObject with a target position, toPos.
 */
using System;
using UnityEngine;

[Serializable]
public class brickAnimation
{
  public GameObject brick;
  public Vector3 toPos;
}
