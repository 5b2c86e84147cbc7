/*
 * Attack callback; HitInfo is passed by ref, so handlers can change the caller's copy.
 */
using UnityEngine;

public delegate void AttackEventHandler(ref HitInfo hit);
