/*
 * Records an incoming attack: its time, the attacking Actor and the Attack used.
 */
using UnityEngine;

public struct IncomingAttack
{
	public float time;
	public Actor attacker;
	public Attack ability;
}
