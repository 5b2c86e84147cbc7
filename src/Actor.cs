/*
 * Actor is the base scene component: subclasses override its empty virtual hooks, and a static map
 * links each ActorType value to a runtime type. InitTypeMap fills that map and ClearTypeMap
 * empties it. Start calls OnStart only when the actor is both discoverable and operateIndependant;
 * otherwise Start leaves OnStart to other callers. OnLateStart is never called here. Editor gizmo
 * drawing is routed to the overridable OnGizmosAll.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
public class Actor : MonoBehaviour
{
	/// <summary>
	/// Shared by every actor. ActorArea.Start reads it to turn its ActorType list into types, so it
	/// must be filled before those areas start.
	/// </summary>
	public static System.Collections.Generic.Dictionary<ActorType, System.Type> actorTypeMap = new Dictionary<ActorType, System.Type>();

	public bool operateIndependant;
	public bool canBreakEnvironment;

	public bool discoverable = true;

	public bool canBeJumpedOver = true;

	public bool doGroundingRotation = true;

	/// <summary>
	/// Uses Add, so a second call without ClearTypeMap in between throws ArgumentException on the
	/// first duplicate key.
	/// </summary>
	public static void InitTypeMap()
	{
		actorTypeMap.Add(ActorType.Actor, typeof(Actor));
		actorTypeMap.Add(ActorType.Character, typeof(Character));
		actorTypeMap.Add(ActorType.Enemy, typeof(Enemy));
		actorTypeMap.Add(ActorType.PhysicsActor, typeof(PhysicsActor));
		actorTypeMap.Add(ActorType.Player, typeof(Player));
		actorTypeMap.Add(ActorType.Breakable, typeof(Breakable));
		actorTypeMap.Add(ActorType.PhysicsHazard, typeof(PhysicsHazard));
		actorTypeMap.Add(ActorType.WreckingBall, typeof(WreckingBall));
		actorTypeMap.Add(ActorType.BreakablePiece, typeof(BreakablePiece));
		actorTypeMap.Add(ActorType.DeadReplacement, typeof(DeadReplacement));
		actorTypeMap.Add(ActorType.SlidingDoor, typeof(SlidingDoor));
		actorTypeMap.Add(ActorType.Throwable, typeof(Throwable));
		actorTypeMap.Add(ActorType.TrackClient, typeof(TrackClient));
		actorTypeMap.Add(ActorType.TrackClientDamageable, typeof(TrackClientDamageable));
		actorTypeMap.Add(ActorType.Crane, typeof(Crane));
		actorTypeMap.Add(ActorType.PhysicsButtonDamageable, typeof(PhysicsButtonDamageable));
		actorTypeMap.Add(ActorType.ComboButton, typeof(ComboButton));
		actorTypeMap.Add(ActorType.PowerUpBreakable, typeof(PowerUpBreakable));
		// The two boss entries map to types whose names differ from their enum names.
		actorTypeMap.Add(ActorType.Boss, typeof(GGNewBehaviour));
		actorTypeMap.Add(ActorType.BossP, typeof(BossPBehaviour));
	}

	public static void ClearTypeMap()
	{
		actorTypeMap.Clear();
	}

	public virtual void Awake()
	{

	}

	void Start()
	{
		// Both flags must be true; with either one false, OnStart is not run from here.
		if(discoverable && operateIndependant)
		{
			OnStart();
		}
	}

	public virtual void OnStart()
	{

	}

	public virtual void OnLateStart()
	{

	}

	public virtual void Update()
	{

	}

	public virtual void FixedUpdate()
	{

	}

	public virtual void LateUpdate()
	{

	}

	void OnDrawGizmos()
	{
		OnGizmosAll();
	}

	public virtual void OnGizmosAll()
	{

	}
}

/// <summary>
/// Values start at 1, so default(ActorType), which is 0, has no name and no entry in actorTypeMap.
/// </summary>
public enum ActorType
{
	Actor = 1,
	Character = 2,
	Enemy = 3,
	PhysicsActor = 4,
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
    ComboButton =17,
    PowerUpBreakable = 18,
    Boss = 19,
    BossP = 20
}
