using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Allows Buttonstate to be transitioned by forceful activity 
/// that the I.S. can interact with, usually found on switches.
/// </summary>
[RequireComponent (typeof(BoxCollider))]
public class PhysicsButton : AnimatedButton {

	//If true, the button must be constantly touched via another method in order for the default clip to play, once it finishes playing once.
	public bool							requireConstantTouch;
	public AudioClip					pressSound;
	
	/// <summary>
	/// Controls the minimum and maximum forces required to activate the button.
	/// </summary>
	public float[]						forceRange				= new float[2];
	
	/// <summary>
	/// How much and in what direction this button should move by default. Defaults to "down" = (0, -1, 0).
	/// </summary>
	public Vector3						moveVector				= Vector3.down;

	/// <summary>
	/// The list of hit filters that dictate the behaviour of this script
	/// when interfacing with the I.S. or HandController.
	/// To convert this to type HitFilter[] from List<HitFilter>, use .ToArray().
	/// </summary>
	public List<HitFilter>				filters					= new List<HitFilter>();
	
	/// <summary>
	/// Only collision presses are ignored; hits through TakeHit still apply.
	/// </summary>
	public bool							smashButton				= false;	//Whether this button ignores presses from colliding objects.

	/// <summary>
	/// The behaviour filter map that links targeted behaviours to hit filters.
	/// This is generated at runtime from the values given in filters.
	/// </summary>
	protected Dictionary<Type, HitFilter>	filterMap				= new Dictionary<Type, HitFilter>();

	protected BoxCollider					bColl;
	protected Vector3					initCollCenter;
	protected Vector3					destCollCenter;
	
    public override void OnStart(){
		base.OnStart();
		bColl = GetComponent<BoxCollider>();
		initCollCenter = bColl.center;
		// The collider centre slides by moveVector when pressed, matching the pressed look.
		destCollCenter = bColl.center + moveVector;

		//Map our indices to Behaviour keys to enable quick lookup in trigger/collision handlers:
		for (int i = 0; i < filters.Count; i++){
			filters[i].Init(i);
			foreach (Type bType in filters[i].actorTypeList){
				// A type in several filters maps to the last filter listed.
				if ( !(filterMap.ContainsKey(bType)) ){
					filterMap.Add(bType, filters[i]);
				} else {
					filterMap[bType] = filters[i];
				}
			}
		}
	}
	
	public override void TriggerHandler(Trigger trigger){
		switch(trigger.state){
			case TriggerState.touch:
				if (!incrementedPress){			//Incremented presses will control the y pos of this via their own means.
					bColl.center = destCollCenter;
				}
				break;
			case TriggerState.notTouching:
				// The collider returns up only when a reverse clip exists to show the release.
				if (reverseClip != null){
					bColl.center = initCollCenter;
				}
				break;
		}

		base.TriggerHandler(trigger);
	}
	
	
	
	private void OnCollisionEnter(Collision col){
		if (isActive && !incrementedPress && !smashButton && state == TriggerState.notTouching){
			// A bound below zero means that bound is not checked.
			if ((forceRange[0] < 0 || col.relativeVelocity.magnitude >= forceRange[0]) &&
				(forceRange[1] < 0 || col.relativeVelocity.magnitude <= forceRange[1]))
			{
				Actor actor = (Actor)col.gameObject.GetComponent<Actor>();
				// The exact runtime type must be listed; subclasses of a listed type do not match.
				if (actor != null && filterMap.ContainsKey(actor.GetType())){
					_instigator = col.gameObject;
					Touch();
					AudioManager.PlaySound(pressSound, transform.position);
				} 
			} 
		} 
	}
	
	private void OnCollisionExit(Collision col){
		if (isActive && requireConstantTouch){
			if (state == TriggerState.untouch || state == TriggerState.touching){
				// Release waits until the press animation ends and only counts the object that
				// pressed it.
				if (! spriteAnimator.Playing && col.gameObject == instigator){
					UnTouch();
					Debug.Log("button no longer being touched");
				}
			}
		}
	}

	public override void DoReset(){
		base.DoReset();
		bColl.center = initCollCenter;
	}

	public override void OnGizmosAll(){
		base.OnGizmosAll();
		if ( bColl == null ) bColl = GetComponent<BoxCollider>();
		Gizmos.color = Color.red;
		Gizmos.DrawLine(transform.localToWorldMatrix.MultiplyPoint3x4(bColl.center), transform.localToWorldMatrix.MultiplyPoint3x4(bColl.center + moveVector));
	}
}
