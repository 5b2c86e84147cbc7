/*
 * Trigger area that keeps a list of actors of chosen types that are currently inside its collider.
 * Start turns validActorTypes into runtime types through Actor.actorTypeMap. Trigger enter and
 * exit then add actors to actorsInArea and remove them. DoReset empties the list and raises
 * OnReset.
 */
using System.Collections.Generic;

using UnityEngine;
public class ActorArea : MonoBehaviour, IResetable
{
	public List<ActorType> validActorTypes = new List<ActorType>();
	protected List<System.Type> validTypes = new List<System.Type>();

	[System.NonSerialized]
	public List<Actor> actorsInArea = new List<Actor>();

	Actor currentActor;

	[SerializeField]
	protected int _resetPriority;

	public int resetPriority
	{
		get
		{
			return _resetPriority;
		}
	}
	
	public event ResetEventDel OnReset;

	void Start()
	{
		foreach(ActorType type in validActorTypes)
		{
			// The indexer throws KeyNotFoundException if the map has not been filled or lacks this
			// type.
			validTypes.Add(Actor.actorTypeMap[type]);
		}
	}

	public void DoReset()
	{
		actorsInArea.Clear();

		if (OnReset != null)
		{
			OnReset();
		}
	}

	void OnTriggerEnter(Collider other)
	{
		currentActor = other.GetComponent<Actor>();

		// Uses an exact GetType match, so a subclass of a listed type is ignored unless it is
		// listed too. The Contains check keeps each actor in the list only once.
		if(currentActor != null && validTypes.Contains(currentActor.GetType()) && !actorsInArea.Contains(currentActor))
		{
			actorsInArea.Add(currentActor);
		}
	}

	void OnTriggerExit(Collider other)
	{
		Actor exitingActor = other.GetComponent<Actor>();

		if(exitingActor != null && actorsInArea.Contains(exitingActor))
		{
			actorsInArea.Remove(exitingActor);
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.grey;

		Gizmos.DrawCube(transform.position, Vector3.one * 0.3f);
		// Needs a Collider on the same object to draw the area bounds.
		Gizmos.DrawWireCube(GetComponent<Collider>().bounds.center, GetComponent<Collider>().bounds.size);
	}
}
