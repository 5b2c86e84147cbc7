/*
 * Two throw attack modes, where Hammer is 0 and therefore the default.
 */
using UnityEngine;

public enum ThrowAttackMode
{
	Hammer,
	Fireball
}
