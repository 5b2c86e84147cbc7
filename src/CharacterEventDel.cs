/*
 * Event signature that receives the Character the event concerns.
 */
using UnityEngine;

public delegate void CharacterEventDel(Character c);
