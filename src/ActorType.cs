/*
 * Numbers actor kinds from 1 to 20; no member is 0, so a default ActorType matches no name.
 */
using UnityEngine;

public enum ActorType
{
	Actor = 1,
	PhysicsActor = 2,
	Character = 3,
	Enemy = 4,
	Player = 5,
	Breakable = 6,
	PhysicsHazard = 7,
	WreckingBall = 8,
	BreakablePiece = 9,
	DeadReplacement = 10,
	SlidingDoor = 11,
	Throwable = 12,
	TrackClient = 13,
	TrackClientDamageable = 14,
	Crane = 15,
	PhysicsButtonDamageable = 16,
	ComboButton = 17,
	PowerUpBreakable = 18,
	Boss = 19,
	BossP = 20
}
