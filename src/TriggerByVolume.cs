/*
 * Touches when an actor of an allowed type enters the box collider and untouches when it leaves.
 * OnStart maps validActorTypes through Actor.actorTypeMap into validTypes, which enter, stay and
 * exit use to filter actors by their exact runtime type. Enter records the instigator and starts a
 * touch after delay. actorInVolume lets activation changes and repeatTouch act on an actor already
 * inside.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[RequireComponent (typeof (BoxCollider))]

public class TriggerByVolume: Trigger
{
	public ActorType[] validActorTypes;

	protected Actor trigAct;
	
	public bool repeatTouch;
	
	public bool debugTriggers;
	
	protected bool actorInVolume;
	
	public float delay;
	
	protected List<System.Type> validTypes = new List<System.Type>();
	
	protected Actor _actorInstigator;
	
	public float minVelocity=-1;
	
	public Actor actorInstigator {
		get {return _actorInstigator;}
	}
	
	public override void OnStart()
	{
		base.OnStart();
		
		if (validActorTypes!=null)
		{
			int idx=0;
			foreach (ActorType At in validActorTypes)
			{
				// idx walks the same elements as the loop, so each enum value is mapped in order.
				validTypes.Add(Actor.actorTypeMap[validActorTypes[idx]]);
				idx++;
			}
		}

	}
	
	public override void Update ()
	{
		base.Update();
		if (isActive && repeatTouch)
		{
			if (actorInVolume)
			{
				Touch();
			}
		}
	}
	
	IEnumerator delayedTouch(float time)
	{
		// With a zero or negative delay, the coroutine touches in the same frame it starts.
		if (time>0)
		{
			yield return new WaitForSeconds(time);
		}
		triggerTouched = true;
		Touch();
	}
	
	
	public virtual void OnTriggerEnter(Collider other)
	{
		// A negative minVelocity disables this check, and objects without a Rigidbody always pass;
		// minVelocity 2 rejects a body moving at 1.5.
		if (minVelocity>=0)
		{
			Rigidbody rb = other.GetComponent<Rigidbody>();
			if (rb!=null)
			{
				if (rb.velocity.magnitude<minVelocity)
				{
					return;
				}
			}
		}
		
		
		trigAct = other.gameObject.GetComponent<Actor>();
		if (trigAct!=null)
		{
			// Contains compares exact types, so a subclass of a listed type matches only if it is
			// listed too.
			if (validTypes.Contains(trigAct.GetType()))
			{
				if (debugTriggers)
				{
					Debug.LogError(other.gameObject.ToString()+" touched "+this.ToString());
				}
				_instigator = other.gameObject;
				_actorInstigator = trigAct;
				
				// While inactive, enter still records the instigator and actorInVolume, so
				// OnActiveChange can touch later.
				if (isActive)
				{
					StartCoroutine(delayedTouch(delay));
				}
				actorInVolume = true;
			}
		}
	}
	
	public virtual void OnTriggerStay(Collider other)
	{
		trigAct = other.gameObject.GetComponent<Actor>();
		if (trigAct!=null)
		{
			if (validTypes.Contains(trigAct.GetType()))
			{
				if (debugTriggers)
				{
					Debug.LogError(other.gameObject.ToString()+" is still touching "+this.ToString());
				}
				// Stay hands the instigator over to any other valid actor still inside.
				if (other.gameObject!=instigator)
				{
					_instigator = other.gameObject;
					_actorInstigator = trigAct;
					actorInVolume = true;
				}
				
			}
		}
	}
	
	public virtual void OnTriggerExit(Collider other)
	{
		trigAct = other.gameObject.GetComponent<Actor>();
		if (trigAct!=null)
		{
			if (validTypes.Contains(trigAct.GetType()))
			{
				if (debugTriggers)
				{
					Debug.LogError(other.gameObject.ToString()+" no longer touching "+this.ToString());
				}
				// Only the instigator's exit clears actorInVolume, but any valid actor's exit
				// untouches and becomes the instigator.
				if (other.gameObject==instigator){
					actorInVolume = false;
				}
				_instigator = other.gameObject;
				_actorInstigator = trigAct;
				if (isActive)
				{
					UnTouch();
				}
			}
		}
	}
	
	public override void DoReset()
	{
		actorInVolume = false;
		base.DoReset();
	}
	
	public override void OnActiveChange()
	{		
		// Reactivating with an actor inside touches again after delay; deactivating untouches.
		if (isActive && actorInVolume)
		{
			StartCoroutine(delayedTouch(delay));
		}

		if (!isActive && actorInVolume)
		{
			UnTouch();
		}
	}	
	
	public override void OnGizmosAll()
	{
		base.OnGizmosAll();
		Gizmos.DrawWireCube(GetComponent<Collider>().bounds.center,GetComponent<Collider>().bounds.size);
	}

}
